/*
 * Reads one house by Id or the full list of houses from the general API, and posts a house,
 * parsing the reply body into a Response with case-insensitive property names. The reads throw
 * HttpRequestException on status codes that are not success codes; the submit does not check the
 * status before deserializing.
 */
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.General;

public class HouseClient(HttpClient httpClient) : IHouseClient
{
    public async Task<DtoForHouse?> GetHouseAsync(short Id)
    {
        return await httpClient.GetFromJsonAsync<DtoForHouse>($"/general/api/1/Houses/gethouse?Id={Id}").ConfigureAwait(false);
    }

    public async Task<List<DtoForHouse>> GetHousesAsync()
    {
        return await httpClient.GetFromJsonAsync<List<DtoForHouse>>("/general/api/1/Houses/gethouses").ConfigureAwait(false);
    }

    public async Task<Response?> SubmitHouseAsync(DtoForHouse house)
    {
        var response = await httpClient.PostAsJsonAsync("/general/api/1/Houses/submithouse", house).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }
}
