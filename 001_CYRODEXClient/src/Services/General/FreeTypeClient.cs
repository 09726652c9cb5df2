/*
 * Lists all free types, reads one, and submits one through the general API. The submit reads the
 * reply body as a string and deserializes it into a Response regardless of the HTTP status.
 */
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.General;

public class FreeTypeClient(HttpClient httpClient) : IFreeTypeClient
{
    public async Task<List<DtoForFreeTypes>> GetAllFreeTypes()
    {
        return await httpClient.GetFromJsonAsync<List<DtoForFreeTypes>>("general/api/1/FreeTypes/getfreetypes").ConfigureAwait(false);
    }

    /// <summary>
    /// The free type value is sent under the query name freeId, so the endpoint's parameter and
    /// this method's argument have different names.
    /// </summary>
    public async Task<DtoForFreeTypes?> GetFreeTypeAsync(short freeType)
    {
        return await httpClient.GetFromJsonAsync<DtoForFreeTypes>($"general/api/1/FreeTypes/getfreetype?freeId={freeType}").ConfigureAwait(false);
    }

    public async Task<Response?> SubmitFreeTypeAsync(DtoForFreeTypes freeTypes)
    {
        var response = await httpClient.PostAsJsonAsync("/general/api/1/FreeTypes/submitfreetype", freeTypes).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }
}
