/*
 * Reads one religion or the list of religions and submits a religion over the injected HttpClient.
 * The submit's body is deserialized case-insensitively into Response.
 */
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.General
{
    public class ReligionClient : IReligionClient
    {
        private readonly HttpClient httpClient;

        public ReligionClient(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        public async Task<DtoForReligion> GetReligionAsync(short Id)
        {
            // The two reads use a path without a leading slash, while the submit uses one. They
            // therefore resolve against BaseAddress differently, and they reach the same base only
            // when BaseAddress has no path after the host.
            return await httpClient.GetFromJsonAsync<DtoForReligion>
                ($"general/api/1/Religions/getreligion?Id={Id}").ConfigureAwait(false);
        }

        public async Task<List<DtoForReligion>> GetReligionsAsync()
        {
            return await httpClient.GetFromJsonAsync<List<DtoForReligion>>
                ($"general/api/1/Religions/getreligions").ConfigureAwait(false);
        }

        public async Task<Response> SubmitReligionAsync(DtoForReligion religion)
        {
            var response = await httpClient.PostAsJsonAsync<DtoForReligion>($"/general/api/1/Religions/submitreligion", religion).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions() { PropertyNameCaseInsensitive = true });
        }
    }
}
