/*
 * Lists hobbies, reads one by id, and submits one through the general API. Only the single read
 * shields callers from failures: it returns null on any exception, while the list read and the
 * submit let errors propagate.
 */
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.General;

public class HobbiesClient(HttpClient httpClient) : IHobbiesClient
{
    public async Task<List<DtoForHobbies>> GetAllHobbiesAsync()
    {
        return await httpClient.GetFromJsonAsync<List<DtoForHobbies>>("general/api/1/Hobbies/gethobbies").ConfigureAwait(false);
    }

    public async Task<DtoForHobbies?> GetHobbyAsync(int hobbyId)
    {
        try
        {
            return await httpClient.GetFromJsonAsync<DtoForHobbies>($"general/api/1/Hobbies/gethobby?hobbyId={hobbyId}").ConfigureAwait(false);
        }
        catch(Exception ex)
        {
            ex.Message.ToString();
        }
        return null!;
    }

    public async Task<Response?> SubmitHobbyAsync(DtoForHobbies hobby)
    {
        var response = await httpClient.PostAsJsonAsync("/general/api/1/Hobbies/submithobby", hobby).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }
}
