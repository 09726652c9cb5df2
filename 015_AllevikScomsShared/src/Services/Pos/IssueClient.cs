/*
 * Wraps the issue endpoints under the pos/api/1/Issue route as a typed HTTP client. Each method
 * builds a relative URL on the injected HttpClient, so that client needs a base address. Each call
 * then serializes or deserializes JSON, and awaits without resuming on the caller's context.
 */
using CYRODEX.Shared.Dtos.Response;
using System.Diagnostics;
using System.Net.Http.Json;
using CYRODEX.Shared.ScomsInventory;

namespace Allevik.Scoms.Shared.Services.Pos
{
    public class IssueClient : Interface.Pos.IIssueClient
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private HttpClient httpClient;
        public IssueClient(HttpClient httpClient) => this.httpClient = httpClient;
        /// <summary>
        /// Both date strings are put into the query exactly as given, so the caller decides their
        /// format.
        /// </summary>
        public async Task<List<DtoForIssueMasters>> GetIssueMasterAsync(string fromDate, string toDate) => await httpClient.GetFromJsonAsync<List<DtoForIssueMasters>>("pos/api/1/Issue/getissuemasters?fromDate=" + fromDate + "&toDate=" + toDate).ConfigureAwait(false);
        public async Task<List<DtoForIssueMasters>> GetIssueMasterAsync(int studentId) => await httpClient.GetFromJsonAsync<List<DtoForIssueMasters>>($"pos/api/1/Issue/getissuemaster?studentId={studentId}").ConfigureAwait(false);
        /// <summary>
        /// GetFromJsonAsync throws on a non-success status rather than returning null.
        /// </summary>
        public async Task<DtoForIssueMasters> GetIssueAsync(int masterId) => await httpClient.GetFromJsonAsync<DtoForIssueMasters>($"pos/api/1/Issue/getissuesummary?masterId={masterId}").ConfigureAwait(false);

        public async Task<List<DtoForIssueDetails>> GetIssueDetailsAsync(int masterId) => await httpClient.GetFromJsonAsync<List<DtoForIssueDetails>>($"pos/api/1/Issue/getissuedetails?masterId={masterId}").ConfigureAwait(false);
        public async Task<Response> SubmitIssueAsync(DtoForIssueMasters issue)
        {
            // The issue is posted as JSON in the request body.
            var response = await httpClient.PostAsJsonAsync("pos/api/1/Issue/submitissuedetail", issue).ConfigureAwait(false);
            // The reply body is read as a Response without checking the status code first.
            return await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
        }
    }
}
