/*
 * Fetches user reports from the authorization API: an overview for a tenant and an activity list
 * for one user name. Both calls build the query by string concatenation and return null on any
 * exception, including a non-success status or malformed JSON.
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
    public class ReportService : IReportService
    {
        private readonly HttpClient httpClient;
        private readonly ILocalStorageService localStorageService;

        public ReportService(HttpClient httpClient, ILocalStorageService localStorageService = null)
        {
            this.httpClient = httpClient;
            this.localStorageService = localStorageService;

            HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
        }

        /// <summary>
        /// A null tenantId gives overview?tenantId= with an empty value, because concatenating null
        /// adds nothing.
        /// </summary>
        public async Task<DtoForUsersReport> GenerateReportAsync(string tenantId)
        {
            try
            {
                return await httpClient.GetFromJsonAsync<DtoForUsersReport>("authorization/api/1/Reports/overview?tenantId=" + tenantId)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// A null userName gives activity?userName= with an empty value. A failed call returns null
        /// rather than an empty list.
        /// </summary>
        public async Task<List<DtoForUserActivity>> GetUserActivityReportAsync(string userName)
        {
            try
            {
                return await httpClient.GetFromJsonAsync<List<DtoForUserActivity>>("authorization/api/1/Reports/activity?userName=" + userName)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
