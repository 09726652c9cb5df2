/*
 * Sends tenant IRD credential DTOs to the authorization API and reads them back, using one
 * injected HttpClient for every call. Create posts the DTO as JSON and update puts it. Both then
 * read the reply body as text and parse it into a Response with case-insensitive property
 * matching, whatever the HTTP status. The read returns the list of credentials for one tenant.
 */
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Tenants;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace CYRODEX.Client.Services.Auth
{
    public class TenantIrdCredentialClient : ITenantIrdCredentialClient
    {
        // Declare fields.
        private readonly HttpClient httpClient;

        // Initialize fields in the constructor.
        public TenantIrdCredentialClient(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        public async Task<Response> CreateIrdCredentialAsync(DtoForTenantIrdCredential irdCredential)
        {
            // An empty reply body makes the later Deserialize throw a JsonException, and a literal
            // null body yields a null Response.
            HttpResponseMessage response = await httpClient.PostAsJsonAsync<DtoForTenantIrdCredential>("authorization/api/1/TenantIrdCredential/CreateTenantIrdCredential", irdCredential).ConfigureAwait(false);

            string context = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

        }

        public async Task<Response> UpdateIrdCredentialAsync(DtoForTenantIrdCredential irdCredential)
        {
            HttpResponseMessage response = await httpClient.PutAsJsonAsync<DtoForTenantIrdCredential>("authorization/api/1/TenantIrdCredential/updateTenantIrdCredential", irdCredential).ConfigureAwait(false);

            string context = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

        }

        public async Task<List<DtoForTenantIrdCredential>> GetIrdCredentialAsync(Guid tenantId)
        {
            // GetFromJsonAsync throws HttpRequestException on a non-success status, and nothing
            // here catches it, so it reaches the caller.
            return await httpClient.GetFromJsonAsync<List<DtoForTenantIrdCredential>>($"authorization/api/1/TenantIrdCredential/GetTenantIrdCredential?tenantId={tenantId}").ConfigureAwait(false);
        }
    }
}
