/*
 * Reads one nationality or all of them, and submits a nationality, through the general API using
 * the injected HttpClient. Reads use the standard GetFromJsonAsync with no catch, so a non-success
 * status throws HttpRequestException; the submit posts JSON and deserializes any reply body into a
 * Response.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using CYRODEX.Client.Interface;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.General;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Services.General
{
    public class NationalityClient : INationalityClient
    {
        private readonly HttpClient httpClient;

        public NationalityClient(HttpClient httpClient, ITenantService tenantService)
        {
            this.httpClient = httpClient;
        }
        public async Task<DtoForNationality> GetNationalityAsync(short Id)
        {
            return await httpClient.GetFromJsonAsync<DtoForNationality>($"general/api/1/Nationality/getnationality?Id={Id}").ConfigureAwait(false);
        }

        public async Task<List<DtoForNationality>> NationalitiesAsync()
        {
            return await httpClient.GetFromJsonAsync<List<DtoForNationality>>("/general/api/1/Nationality/getnationalities").ConfigureAwait(false);
        }

        public async Task<Response> SubmitNationalityAsync(DtoForNationality nationality)
        {
            // No status check follows the post; an empty or non-JSON body makes Deserialize throw
            // JsonException, while a JSON null body yields a null Response.
            var response = await httpClient.PostAsJsonAsync("/general/api/1/Nationality/submitnationality", nationality).ConfigureAwait(false);
            var responseContext = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(responseContext, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }
    }
}
