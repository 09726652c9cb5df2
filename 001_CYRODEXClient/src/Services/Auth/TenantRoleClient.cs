/*
 * Wraps the authorization API's tenant role endpoints: fetching one role or all of a tenant's
 * roles, and creating, updating and deleting a role. The constructor stores the shared HttpClient
 * and passes it, with the optional local storage service, to HttpClientHelper.SetTokenInHeader
 * before any request is made. Reads swallow every exception and return null, so a caller cannot
 * tell a failed request from a null reply. Writes parse whatever body comes back into a Response.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace CYRODEX.Client.Services.Auth
{
    public class TenantRoleClient : ITenantRoleClient
    {
        private readonly HttpClient httpClient;
        private readonly ILocalStorageService localStorageService;

        /// <summary>
        /// localStorageService defaults to null, and that null is still passed to the helper.
        /// </summary>
        public TenantRoleClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
        {
            this.httpClient = httpClient;
            this.localStorageService = localStorageService; 
            HttpClientHelper.SetTokenInHeader(httpClient, localStorageService); 
        }

        public async Task<TenantRolesDto?> GetTenantRoleAsync(Guid roleId)
        {
            try
            {
                return await httpClient.GetFromJsonAsync<TenantRolesDto?>($"authorization/api/1/TenantRoles/gettenantrole?roleId={roleId}").ConfigureAwait(false);
            }
            catch (Exception)
            {
                // Catching Exception also turns cancellations and JSON parse errors into null.
                return null;
            }
        }

        public async Task<List<TenantRolesDto>?> GetTenantRolesAsync(Guid tenantId)
        {
            try
            {
                return await httpClient.GetFromJsonAsync<List<TenantRolesDto>?>($"authorization/api/1/TenantRoles/gettenantroles?tenantId={tenantId}").ConfigureAwait(false);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The status code isn't checked, so the reply body is parsed into a Response whether the
        /// call succeeded or failed. An empty body throws JsonException.
        /// </summary>
        public async Task<Response> CreateTenantRoleAsync(TenantRolesDto tenantRole)
        {
            HttpResponseMessage response = await httpClient.PostAsJsonAsync<TenantRolesDto>("authorization/api/1/TenantRoles/createtenantrole", tenantRole).ConfigureAwait(false);

            string context = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public async Task<Response> UpdateTenantRoleAsync(TenantRolesDto tenantRole)
        {
            HttpResponseMessage response = await httpClient.PutAsJsonAsync<TenantRolesDto>("authorization/api/1/TenantRoles/updatetenantrole", tenantRole).ConfigureAwait(false);

            string context = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public async Task<Response> DeleteTenantRoleAsync(Guid roleId)
        {
            // roleId goes in the query string in its default hyphenated form, which needs no URL
            // escaping.
            HttpResponseMessage response = await httpClient.DeleteAsync($"authorization/api/1/TenantRoles/deletetenantrole?roleId={roleId}").ConfigureAwait(false);

            string context = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }
    }
}
