/*
 * Runs the global search on the scomsinfo service, scoped to one year and one office, and returns
 * the matches as a list of SearchResult.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Search;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Services.Search
{
    public class SearchClient : ISearchClient
    {
        private readonly HttpClient httpClient;
        private readonly ILocalStorageService localStorageService;

        public SearchClient(HttpClient httpClient, ILocalStorageService localStorageService=null)
        {
            this.httpClient = httpClient;
            this.localStorageService = localStorageService;
            
            HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
        }

        public async Task<List<SearchResult>> GlobalSearchAsync(string searchValue, int yearId, int officeId)
        {
            // The three values are placed into the query as given; a non-success status throws
            // HttpRequestException, because nothing here catches it.
            return await httpClient.GetFromJsonAsync<List<SearchResult>>($"scomsinfo/api/1/Search/globalsearch?searchValue={searchValue}&yearId={yearId}&officeId={officeId}").ConfigureAwait(false);
        }
    }
}
