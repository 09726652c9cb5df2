/*
 * Wraps a library service's BookFlow HTTP endpoints; each method builds a relative URL under
 * library/api/1/BookFlow, which resolves against the injected HttpClient's base address. The read
 * methods use GetFromJsonAsync, which throws HttpRequestException on a non-success status and
 * otherwise deserializes the JSON body. Issuing and returning a book send a request and read the
 * reply body as a Response without checking the status code. The class holds no state beyond the
 * shared client.
 */
using System.Net.Http.Json;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms.Library;
using Allevik.Scoms.Shared.Interface.Library;

namespace Allevik.Scoms.Shared.Services.Library
{
    public class BookFlowClient : IBookFlowClient
    {
        private readonly HttpClient _httpClient;
        public BookFlowClient(HttpClient httpClient) => _httpClient = httpClient;
        public async Task<List<DtoForBookFlowDashboard>?> GetBookFlowsAsync(string fromDate, string toDate)
        {
            // The date strings are passed through exactly as given; the client neither parses nor
            // validates them, so their format is whatever the server accepts.
            return await _httpClient.GetFromJsonAsync<List<DtoForBookFlowDashboard>?>($"library/api/1/BookFlow/getbookflows?fromDate={fromDate}&toDate={toDate}");
        }
        public async Task<List<DtoForBookFlowDashboard>?> GetAllBooksIssuedAsync(string fromDate, string toDate)
        {
            return await _httpClient.GetFromJsonAsync<List<DtoForBookFlowDashboard>?>($"library/api/1/BookFlow/getallbooksissued?fromDate={fromDate}&toDate={toDate}");
        }
        public async Task<DtoForBookFlow?> GetBookIssueByBookIdAsync(int bookId)
        {
            // ConfigureAwait(false) lets the continuation run without the captured synchronization
            // context, unlike the list-returning methods here.
            return await _httpClient.GetFromJsonAsync<DtoForBookFlow?>($"library/api/1/BookFlow/getbookflowbybookid?bookId={bookId}").ConfigureAwait(false);
        }
        public async Task<DtoForBookFlow?> GetBookIssueByBookIdentifierAsync(string identifier)
        {
            return await _httpClient.GetFromJsonAsync<DtoForBookFlow?>($"library/api/1/BookFlow/getbookflowbybookidentifier?identifier={identifier}").ConfigureAwait(false);
        }
        public async Task<List<DtoForBookFlowDashboard>?> GetBookFlowsByMemberIdAsync(int memberId, MemberType memberType)
        {
            // Interpolating the MemberType enum writes its name into the query string rather than
            // its numeric value.
            return await _httpClient.GetFromJsonAsync<List<DtoForBookFlowDashboard>?>($"library/api/1/BookFlow/getbookflowsbymemberid?memberId={memberId}&memberType={memberType}");
        }

        public async Task<List<DtoForBookFlowDashboard>?> GetBookIssuesByMemberIdAsync(int memberId, MemberType memberType)
        {
            return await _httpClient.GetFromJsonAsync<List<DtoForBookFlowDashboard>?>($"library/api/1/BookFlow/getbookissuesbymemberid?memberId={memberId}&memberType={memberType}");
        }
        public async Task<IEnumerable<DtoForBookFlowDashboard>?> GetBookFlowsByMemberAsync(int memberId, MemberType memberType, string fromDate, string toDate)
        {
            return await _httpClient.GetFromJsonAsync<List<DtoForBookFlowDashboard>?>($"library/api/1/BookFlow/getbookflowsbymember?memberId={memberId}&memberType={memberType}&fromDate={fromDate}&toDate={toDate}");
        }
        public async Task<Response> IssueBookAsync(DtoForBookFlow bookFlow)
        {
            var info = await _httpClient.PostAsJsonAsync("library/api/1/BookFlow/issuebook", bookFlow);
            // An error status still reaches this line, so the server's error body is deserialized
            // as a Response instead of throwing.
            return await info.Content.ReadFromJsonAsync<Response>();
        }
        public async Task<Response> ReturnBookAsync(int bookId)
        {
            // The bookId travels in the query string, and the PUT carries no body.
            var info = await _httpClient.PutAsync($"library/api/1/BookFlow/returnbook?bookId={bookId}", null);
            return await info.Content.ReadFromJsonAsync<Response>();
        }

    }
}
