/*
 * Calls the authorization API's tenant role-user endpoints to assign users to roles, remove one
 * user from one role, and list assignments by role or by user within a tenant. Construction stores
 * the HttpClient and runs HttpClientHelper.SetTokenInHeader on it with the optional local storage
 * service, as the role client does. Writes return the reply body parsed case-insensitively into a
 * Response. Reads return null instead of throwing on any failure.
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
    public class TenantRolesUserClient : ITenantRolesUserClient
    {
        private readonly HttpClient httpClient;
        private readonly ILocalStorageService localStorageService;

        public TenantRolesUserClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
        {
            this.httpClient = httpClient;
            this.localStorageService = localStorageService; 
            HttpClientHelper.SetTokenInHeader(httpClient, localStorageService); 
        }

        public async Task<Response> AddUserToRoleAsync(List<TenantUserRolesDto> tenantUserRoles)
        {
            // The whole list goes in one POST as a JSON array, so an empty list still sends a
            // request with [].
            HttpResponseMessage response = await httpClient.PostAsJsonAsync<List<TenantUserRolesDto>>("authorization/api/1/TenantRoleUsers/addusertorole", tenantUserRoles).ConfigureAwait(false);

            string context = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public async Task<Response> RemoveUserFromRoleAsync(Guid userId, Guid roleId)
        {
            // Both ids go in the query string, since this DELETE carries no body.
            HttpResponseMessage response = await httpClient.DeleteAsync($"authorization/api/1/TenantRoleUsers/removeuserfromrole?userId={userId}&roleId={roleId}").ConfigureAwait(false);

            string context = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public async Task<List<TenantUserRolesDto>?> GetTenantRoleUsersAsync(Guid tenantId, Guid roleId)
        {
            try
            {
                // Returns the assignments for one role. A non-success status throws inside
                // GetFromJsonAsync and is caught below, which returns null.
                return await httpClient.GetFromJsonAsync<List<TenantUserRolesDto>?>($"authorization/api/1/TenantRoleUsers/gettenantroleusers?tenantId={tenantId}&roleId={roleId}").ConfigureAwait(false);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<List<TenantUserRolesDto>?> GetTenantUserRolesAsync(Guid tenantId, Guid userId)
        {
            try
            {
                // Mirrors the role lookup but is keyed by userId, listing that user's roles in the
                // tenant.
                return await httpClient.GetFromJsonAsync<List<TenantUserRolesDto>?>($"authorization/api/1/TenantRoleUsers/gettenantuserroles?tenantId={tenantId}&userId={userId}").ConfigureAwait(false);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
