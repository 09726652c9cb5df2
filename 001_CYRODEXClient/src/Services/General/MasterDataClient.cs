/*
 * Fetches the master data for one user and office from the general API. Construction runs
 * HttpClientHelper.SetTokenInHeader on the injected client once, before any request this class
 * makes.
 */
using System.Net.Http.Json;
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Services.General
{
    public class MasterDataClient : IMasterDataClient
    {
        private readonly HttpClient httpClient;
        private readonly ILocalStorageService localStorageService;
        public MasterDataClient(HttpClient httpClient, ILocalStorageService localStorage, ILocalStorageService localStorageService = null)
        {
            this.httpClient = httpClient;
            // Stores the optional last parameter, which is null when a caller supplies only two
            // arguments; the same value goes to the helper.
            this.localStorageService = localStorageService;

            HttpClientHelper.SetTokenInHeader(httpClient,localStorageService);
        }

        public async Task<DtoForScomsMasterData> GetMasterDataAsync(short scomsUserId, short officeId)
        {
            // No catch here, so any non-success status throws HttpRequestException.
            return await httpClient.GetFromJsonAsync<DtoForScomsMasterData>($"general/api/1/MasterData/getmasterdata?scomsUserId={scomsUserId}&officeId={officeId}").ConfigureAwait(false);
        }
    }
}
