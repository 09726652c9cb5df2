/*
 * Reads, saves and clears role and user permissions through the authorization API, each scoped by
 * tenant, product and office. Both reads catch every exception and return null. The save and
 * cache-clear calls return the parsed Response body whatever the status code. officeId defaults to
 * 0 and is always written into the query, so leaving it out sends officeId=0 rather than dropping
 * the key.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.Auth
{
    public class PermissionClient : IPermissionClient
    {
        private readonly HttpClient httpClient;
        private readonly ILocalStorageService localStorageService;

        public PermissionClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
        {
            this.httpClient = httpClient;
            this.localStorageService = localStorageService;

            HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
        }

        /// <summary>
        /// Example: roleId "r1", tenantId "t1" and no officeId build
        /// rolepermissions?roleId=r1&amp;tenantId=t1&amp;productId=&lt;guid&gt;&amp;officeId=0.
        /// </summary>
        public async Task<DtoForPermissions> GetRolePermissionsAsync(string roleId, string tenantId,
            Guid productId, int officeId = 0)
        {
            try
            {
                return await httpClient.GetFromJsonAsync<DtoForPermissions>($"authorization/api/1/Permissions/rolepermissions?roleId={roleId}&tenantId={tenantId}&productId={productId}&officeId={officeId}")
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                return null;
            }

        }

        /// <summary>
        /// Posts back the same DtoForPermissions shape that GetRolePermissionsAsync reads, so a
        /// read, edit and save round trip keeps one type.
        /// </summary>
        public async Task<Response> SaveRolePermissionsAsync(DtoForPermissions userPermissions)
        {
            var response =
                await httpClient.PostAsJsonAsync("authorization/api/1/Permissions/savepermissions", userPermissions)
                    .ConfigureAwait(false);

            var responseContext = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(responseContext, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }

        /// <summary>
        /// Returns the list exactly as the server sends it. Any exception, including a non-success
        /// status, yields null.
        /// </summary>
        public async Task<List<OfficeApplicationsPermission>> GetUserPermissionsAsync(string userId, string tenantId,
            Guid productId, int officeId = 0)
        {
            try
            {
                return await httpClient.GetFromJsonAsync<List<OfficeApplicationsPermission>>($"authorization/api/1/Permissions/userpermissions?userId={userId}&tenantId={tenantId}&productId={productId}&officeId={officeId}")
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Takes the same four values as GetUserPermissionsAsync and sends them under the same
        /// query keys, but over DELETE, with officeId again defaulting to 0.
        /// </summary>
        public async Task<Response> ClearUserPermissionsCacheAsync(string userId, string tenantId,
            Guid productId, int officeId = 0)
        {
            var response =
                await httpClient.DeleteAsync($"authorization/api/1/Permissions/clearUserPermissionsCache?userId={userId}&tenantId={tenantId}&productId={productId}&officeId={officeId}")
                    .ConfigureAwait(false);

            var responseContext = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(responseContext, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }
    }
}
