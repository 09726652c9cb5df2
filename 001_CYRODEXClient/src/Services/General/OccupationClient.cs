/*
 * Wraps the server's occupation endpoints in typed calls over one injected HttpClient: fetching
 * one occupation or all of them, submitting one, and deleting one. The reads go through
 * GetFromJsonAsync, which throws HttpRequestException when the server answers with a non-success
 * status. The submit and the delete instead read the body as text whatever the status, then
 * deserialize it into Response.
 */
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;
using CYRODEX.Shared.Dtos.Response;
using System.Text.Json;

namespace CYRODEX.Client.Services.General
{
    public class OccupationClient : IOccupationClient
    {
        private readonly HttpClient httpClient;

        public OccupationClient(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        public async Task<DtoForOccupation> GetOccupationAsync(short Id)
        {
            // Id is a short, so the query value is plain digits and needs no escaping; for
            // example, Id=12 produces getoccupation?Id=12.
            return await httpClient.GetFromJsonAsync<DtoForOccupation>($"/general/api/1/Occupations/getoccupation?Id={Id}").ConfigureAwait(false);
        }

        public async Task<List<DtoForOccupation>> GetOccupationsAsync()
        {
            return await httpClient.GetFromJsonAsync<List<DtoForOccupation>>($"/general/api/1/Occupations/getoccupations").ConfigureAwait(false);
        }

        public async Task<Response> SubmitOccupationAsync(DtoForOccupation occupation)
        {
            var response=await httpClient.PostAsJsonAsync<DtoForOccupation>($"/general/api/1/Occupations/submitoccupation", occupation).ConfigureAwait(false);
            var context= await response.Content.ReadAsStringAsync();
            // Case-insensitive matching lets camelCase names in the body bind to Response's
            // properties. An empty or non-JSON body makes JsonSerializer throw JsonException.
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions() { PropertyNameCaseInsensitive = true });
        }

        public async Task<Response> DeleteOccupationAsync(short id)
        {
            var response = await httpClient.DeleteAsync($"/general/api/1/Occupations/deleteoccupation?id={id}").ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions() { PropertyNameCaseInsensitive = true });
        }
    }
}
