/*
 * Sends user feedback to the communication service and reads feedback lists back from it. The
 * constructor passes the HttpClient and the optional local storage to
 * HttpClientHelper.SetTokenInHeader once, so whatever that helper sets on the client is in place
 * before either call runs.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System.Collections.Generic;
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Notification;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Feedback;

namespace CYRODEX.Client.Services.Notification
{
    public class FeedbackClient : IFeedbackClient
    {
        private readonly HttpClient httpClient;
        private readonly ILocalStorageService localStorageService;

        public FeedbackClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
        {
            this.httpClient = httpClient;
            this.localStorageService = localStorageService;

            HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
        }

        public async Task SendFeedbackAsync(DtoForFeedback feedback)
        {
            // The response is neither read nor checked, so an error status from the server does
            // not reach the caller; only a failed send throws.
            await httpClient.PostAsJsonAsync("communication/api/1/Feedback/createfeedback", feedback).ConfigureAwait(false);
        }

        public async Task<List<DtoForFeedback>> GetFeedbacksAsync(IssueReportTo submitTo)
        {
            return await httpClient.GetFromJsonAsync<List<DtoForFeedback>>($"communication/api/1/Feedback/getfeedbacks?submitTo={submitTo}").ConfigureAwait(false);
        }
    }
}
