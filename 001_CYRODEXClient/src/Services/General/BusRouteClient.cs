/*
 * Wraps the bus route endpoints of the general API over an injected HttpClient. Two GETs read one
 * route or a list of routes. A POST submits a route and turns the reply body into a Response.
 * Failures on the GETs surface as HttpRequestException from GetFromJsonAsync.
 */
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.General;

public class BusRouteClient(HttpClient httpClient) : IBusRouteClient
{
    public async Task<DtoForBusRoute?> GetBusRouteAsync(short routeId)
    {
        return await httpClient.GetFromJsonAsync<DtoForBusRoute>($"/general/api/1/BusRoute/getbusroute?Id={routeId}").ConfigureAwait(false);
    }
    /// <summary>
    /// The default officeId of 0 is still sent, as officeId=0, rather than being left out of the
    /// query string.
    /// </summary>
    public async Task<List<DtoForBusRoute>> GetBusRoutesAsync(short officeId=0)
    {
        return await httpClient.GetFromJsonAsync<List<DtoForBusRoute>>($"/general/api/1/BusRoute/getbusroutes?officeId={officeId}").ConfigureAwait(false);
    }
    public async Task<Response?> SubmitBusRouteAsync(DtoForBusRoute busRoute)
    {
        var response = await httpClient.PostAsJsonAsync("/general/api/1/BusRoute/submitbusroute", busRoute).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }
}
