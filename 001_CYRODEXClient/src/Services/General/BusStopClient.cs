/*
 * Reads single bus stops or the full list from the general API and posts a new or edited stop,
 * parsing the reply body into a Response. The GETs throw HttpRequestException on status codes that
 * are not success codes, while the submit deserializes the body whatever the status.
 */
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.General;

public class BusStopClient(HttpClient httpClient) : IBusStopClient
{
    public async Task<DtoForBusStop?> BusStopAsync(short Id)
    {
        return await httpClient.GetFromJsonAsync<DtoForBusStop>($"/general/api/1/BusStop/getbusstop?Id={Id}").ConfigureAwait(false);
    }

    public async Task<List<DtoForBusStop>> BusStopsAsync()
    {
        return await httpClient.GetFromJsonAsync<List<DtoForBusStop>>("/general/api/1/BusStop/busstops").ConfigureAwait(false);
    }

    public async Task<Response?> SubmitBusStopAsync(DtoForBusStop busStop)
    {
        var response = await httpClient.PostAsJsonAsync("/general/api/1/BusStop/submitbusstop", busStop).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }
}
