/*
 * Fetches library dashboard data from a web API through an injected HttpClient and deserializes
 * the JSON replies into DTOs. The overview call takes no arguments. Each ranking call builds a
 * query from a count and a date range and returns a sequence. The methods share no state beyond
 * the client, so they can be called in any order.
 */
using CYRODEX.Shared.Scoms.Library;
using Allevik.Scoms.Shared.Interface.Library;
using System.Net.Http.Json;
using System.Text.Json;

namespace Allevik.Scoms.Shared.Services.Library
{
    public class LibraryOverviewClient : ILibraryOverviewClient
    {
        /// <summary>
        /// The relative paths below resolve against this client's BaseAddress, so whoever supplies
        /// the client must set it.
        /// </summary>
        private readonly HttpClient _httpClient;

        public LibraryOverviewClient(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<DtoForLibraryOverview> GetLibraryOverviewAsync()
        {
            // GetFromJsonAsync throws HttpRequestException on a non-success status and yields null
            // when the body is the JSON literal null.
            var overview = await _httpClient.GetFromJsonAsync<DtoForLibraryOverview>("library/api/1/LibraryOverview/getlibraryoverview");
            return overview;
        }

        public async Task<IEnumerable<DtoForTrendingBooks>> GetTopTrendingBooksAsync(int top, string fromDate, string toDate)
        {
            // fromDate and toDate are inserted into the query unescaped, so callers must pass text
            // that is already valid in a URL. ConfigureAwait(false) lets the rest of the method
            // run off the caller's context.
            var result = await _httpClient.GetFromJsonAsync<IEnumerable<DtoForTrendingBooks>>($"library/api/1/LibraryOverview/gettoptrendingbooks?top={top}&fromDate={fromDate}&toDate={toDate}").ConfigureAwait(false);
            return result;
        }

        public async Task<IEnumerable<DtoForTrendingBookCategories>> GetTopTrendingBookCategoriesAsync(int top, string fromDate, string toDate)
        {
            var result = await _httpClient.GetFromJsonAsync<IEnumerable<DtoForTrendingBookCategories>>($"library/api/1/LibraryOverview/gettoptrendingbookcategories?top={top}&fromDate={fromDate}&toDate={toDate}").ConfigureAwait(false);
            return result;
        }

        public async Task<IEnumerable<DtoForTrendingSectors>> GetTopTrendingSectorsAsync(int top, string fromDate, string toDate)
        {
            var result = await _httpClient.GetFromJsonAsync<IEnumerable<DtoForTrendingSectors>>($"library/api/1/LibraryOverview/gettoptrendingsectors?top={top}&fromDate={fromDate}&toDate={toDate}").ConfigureAwait(false);
            return result;
        }

        public async Task<IEnumerable<DtoForTrendingSubSectors>> GetTopTrendingSubSectorsAsync(int top, string fromDate, string toDate)
        {
            var result = await _httpClient.GetFromJsonAsync<IEnumerable<DtoForTrendingSubSectors>>($"library/api/1/LibraryOverview/gettoptrendingsubsectors?top={top}&fromDate={fromDate}&toDate={toDate}").ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Like the other ranking methods, top is sent as decimal text, so 10 becomes top=10 in the
        /// query.
        /// </summary>
        public async Task<IEnumerable<DtoForTopMembers>> GetTopMembersAsync(int top, string fromDate, string toDate)
        {
            var result = await _httpClient.GetFromJsonAsync<IEnumerable<DtoForTopMembers>>($"library/api/1/LibraryOverview/gettopmembers?top={top}&fromDate={fromDate}&toDate={toDate}").ConfigureAwait(false);
            return result;
        }
    }
}
