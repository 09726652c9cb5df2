using CYRODEX.Shared.Dtos.Response;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Dtos;
using System.Net.Http.Json;

namespace Allevik.Scoms.Shared.Services
{
    /// <summary>
    /// Implementation of <see cref="IAdminUserClient"/>.
    /// This client is used to interact with the AdminUser microservice API.
    /// </summary>
    public class AdminUserClient : IAdminUserClient
    {
        private HttpClient httpClient;
        public AdminUserClient(HttpClient httpClient) => this.httpClient = httpClient;

        /// <summary>
        /// Any status code is read as a Response body; the result is null if the body is the JSON
        /// literal null.
        /// </summary>
        public async Task<Response> RegisterAdminUserAsync(AdminUserRegisterDto adminUserRegisterDto)
        {
            // The path is relative, so the HttpClient must have a BaseAddress set.
            var response = await httpClient.PostAsJsonAsync("authorization/api/1/userregister/orgnadminregister", adminUserRegisterDto);
            var result = await response.Content.ReadFromJsonAsync<Response>();
            return result;
        }
    }
}
