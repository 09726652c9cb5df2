/*
 * Calls the bus route stop endpoints of the general API. GETs read all stops, the stops of one
 * office, the stops of one route, or a single stop. POST, PUT and DELETE calls send changes and
 * parse the reply into a Response. Every write reads the body as a string and deserializes it with
 * case-insensitive names without checking the status code first, so the Response holds whatever
 * JSON the server sent back. Only the by-route lookup turns a 404 into an empty list; the other
 * reads let HttpRequestException propagate.
 */
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.General;

public class BusRouteStopClient(HttpClient httpClient) : IBusRouteStopClient
{
    public async Task<Response?> SubmitBusRouteStopAsync(List<DtoForBusRouteStop> routeStops)
    {
        var response = await httpClient.PostAsJsonAsync("/general/api/1/BusRouteStop/submitbusroutestop", routeStops).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }

    /// <summary>
    /// This is the bulk form: it sends the whole list in one PUT to the plural endpoint, while the
    /// single-stop overload below uses the singular endpoint.
    /// </summary>
    public async Task<Response?> UpdatePickupAndDropOffAsync(List<DtoForBusRouteStop> routeStops)
    {
        var response = await httpClient.PutAsJsonAsync("/general/api/1/BusRouteStop/updatedpickupanddroptimes", routeStops).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }
    public async Task<Response?> UpdatePickupAndDropOffAsync(DtoForBusRouteStop routeStops)
    {
        var response = await httpClient.PutAsJsonAsync("/general/api/1/BusRouteStop/updatedpickupanddroptime", routeStops).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }

    public async Task<List<DtoForBusRouteStop>> BusRouteStopsAsync()
    {
        return await httpClient.GetFromJsonAsync<List<DtoForBusRouteStop>>("/general/api/1/BusRouteStop/busroutestops").ConfigureAwait(false);
    }

    public async Task<List<DtoForBusRouteStop>> BusRouteStopsAsync(short officeId)
    {
        return await httpClient.GetFromJsonAsync<List<DtoForBusRouteStop>>($"/general/api/1/BusRouteStop/busroutestopsbyoffice?officeId={officeId}").ConfigureAwait(false);
    }

    public async Task<DtoForBusRouteStop?> BusRouteStopAsync(short Id)
    {
        return await httpClient.GetFromJsonAsync<DtoForBusRouteStop>($"/general/api/1/BusRouteStop/getbusroutestop?Id={Id}").ConfigureAwait(false);
    }
    /// <summary>
    /// This uses the same query name, Id, as BusRouteStopAsync, but here the value is a bus stop id
    /// sent to the by-bus-stop endpoint.
    /// </summary>
    public async Task<DtoForBusRouteStop?> BusRouteStopByBusStopAsync(short Id)
    {
        return await httpClient.GetFromJsonAsync<DtoForBusRouteStop>($"/general/api/1/BusRouteStop/getbusroutestopbybusstop?Id={Id}").ConfigureAwait(false);
    }
    public async Task<List<DtoForBusRouteStop>?> BusStopsByRouteAsync(short routeId)
    {
        // The list starts empty so that a 404 returns an empty list rather than null. A successful
        // call whose body is JSON null still replaces it with null.
        var response = new List<DtoForBusRouteStop>();
        try
        {
            response = await httpClient.GetFromJsonAsync<List<DtoForBusRouteStop>>($"/general/api/1/BusRouteStop/busstopsbyroute?routeId={routeId}").ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.NotFound)
        {
            return response;
        }
        return response;
    }
    public async Task<Response?> DeleteBusRouteStopAsync(short id)
    {
        var response = await httpClient.DeleteAsync($"/general/api/1/BusRouteStop/deletebusroutestop?id={id}").ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }
}
