/*
 * Reads one relation or all relations and submits a relation through the injected HttpClient. The
 * submit turns the response body into Response with case-insensitive property matching.
 */
using CYRODEX.Client.Interface;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Diagnostics.Metrics;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.General
{
    public class RelationClient : IRelationClient
    {
        private readonly HttpClient httpClient;

        public RelationClient(HttpClient httpClient, ITenantService tenantService)
        {
            this.httpClient = httpClient;
        }

        public async Task<DtoForRelation> GetRelationAsync(short Id)
        {
            // GetFromJsonAsync throws HttpRequestException for a non-success status, so an error
            // status reaches the caller as an exception rather than a null result. Only a body of
            // JSON null gives null.
            return await httpClient.GetFromJsonAsync<DtoForRelation>($"/general/api/1/Relations/getrelation?Id={Id}").ConfigureAwait(false);
        }
        public async Task<List<DtoForRelation>> GetRelationsAsync()
        {
            return await httpClient.GetFromJsonAsync<List<DtoForRelation>>($"/general/api/1/Relations/getrelations").ConfigureAwait(false);
        }

        public async Task<Response> SubmitRelationAsync(DtoForRelation relation)
        {
            var response = await httpClient.PostAsJsonAsync<DtoForRelation>($"/general/api/1/Relations/submitrelation", relation).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions() { PropertyNameCaseInsensitive = true });
        }
    }
}
