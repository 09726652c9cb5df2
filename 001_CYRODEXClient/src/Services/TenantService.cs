/*
 * Reads the organisation id from local storage and adds it as a TenantID default header on the
 * shared HttpClient. It also fetches a tenant's registration data from the authorization API. Only
 * requests sent after SetTenantId completes carry the header. GetTenantConfigurationsAsync takes
 * its id as an argument and does not use the stored one.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Interface;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;

namespace CYRODEX.Client.Services
{
    public class TenantService : ITenantService
    {
        private readonly ILocalStorageService localStorageService;
        private readonly HttpClient httpClient;
        public TenantService(ILocalStorageService localStorageService, HttpClient httpClient)
        {
            this.localStorageService = localStorageService;
            this.httpClient = httpClient;
        }
        public async Task<string?> GetTenantIdAsync()
        {
            var result = await localStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

            // Returns null when no orgnInfo item is stored; otherwise the string form of OrgnId,
            // which SetTenantId then parses as a Guid.
            return result?.OrgnId.ToString();
        }
        public async Task SetTenantId()
        {
            if (!httpClient.DefaultRequestHeaders.Contains("TenantID"))
            {
                var tenantId = await GetTenantIdAsync();
                // The header is checked again after the await because it may have been added
                // meanwhile, and Add would append a second value; Guid.Parse throws
                // FormatException for a non-Guid id, and Guid.Empty is skipped.
                if (tenantId != null && Guid.Parse(tenantId) != Guid.Empty && !httpClient.DefaultRequestHeaders.Contains("TenantID"))
                {
                    httpClient.DefaultRequestHeaders.Add("TenantID", tenantId);
                }
            }
        }
        public async Task<DtoForScomsClientRegister?> GetTenantConfigurationsAsync(string tenantId)
        {
            return await httpClient.GetFromJsonAsync<DtoForScomsClientRegister>(
                $"authorization/api/1/client/clientinfo?orgnId={tenantId}").ConfigureAwait(false);

        }

    }   

}
