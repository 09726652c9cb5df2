/*
 * Posts a tenant estimate to the authorization API and returns the estimate parsed from the
 * server's reply. Unlike the other clients, the constructor takes only an HttpClient and calls no
 * header helper, so any authorization header must already be on the injected client.
 */
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Tenant;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.Auth
{
    public class TenantEstimateClient : ITenantEstimateClient
    {
        private readonly HttpClient httpClient;

        public TenantEstimateClient(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        public async Task<DtoForTenantEstimate> GenerateEstimateAsync(DtoForTenantEstimate estimate)
        {
            // A non-success status throws. The response body is deserialized into the estimate DTO, and
            // the result echoes the request type.
            var response =
               await httpClient.PostAsJsonAsync("authorization/api/1/Estimate/generateestimate", estimate)
                   .ConfigureAwait(false);

            response.EnsureSuccessStatusCode();

            var responseContext = await response.Content.ReadAsStringAsync();

            // Returns a new DTO built from the body; the estimate object passed in is not updated.
            return JsonSerializer.Deserialize<DtoForTenantEstimate>(responseContext, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }
    }
}
