/*
 * Posts form-encoded requests to an SMS HTTP API under ScomsConfig.SmsBaseUrl to fetch a paged
 * report, send one message to several numbers and read credit details. Each public method builds a
 * body that starts with auth_token, posts it, and parses the JSON reply into a DTO. GetTokenAsync
 * supplies that token by reading the organization record from browser local storage and looking up
 * that organization's client for its SmsToken. Every request therefore costs a storage read and a
 * client lookup before the HTTP call.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Interface;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Allevik.Scoms.Shared.Services
{
    public class SmsService : ISmsService
    {
        private HttpClient httpClient { get; }
        private ILocalStorageService localStorageService { get; }
        private IClientService clientService { get; }

        public SmsService(HttpClient httpClient, ILocalStorageService localStorageService, IClientService clientService)
        {
            this.httpClient = httpClient;
            this.localStorageService = localStorageService;
            this.clientService = clientService;
        }

        public async Task<SmsReportDto> GetSmsReportAsync(int page)
        {
            var formData = new Dictionary<string, string>();
            // The page is sent as decimal text, so 3 becomes "3". There is no range check here, so
            // zero or negative pages reach the API unchanged.
            formData.Add("auth_token", await GetTokenAsync().ConfigureAwait(false));
            formData.Add("page", page.ToString());
            var content = new FormUrlEncodedContent(formData);
            var response = await httpClient.PostAsync($"{ScomsConfig.SmsBaseUrl}/v1/report/api", content).ConfigureAwait(false);
            var result = await response.Content.ReadFromJsonAsync<SmsReportDto>().ConfigureAwait(false);
            return result;
        }
        public async Task<SmsResponseDto> SendSmsAsync(List<string> numberList, string message)
        {
            var formData = new Dictionary<string, string>();
            formData.Add("auth_token", await GetTokenAsync().ConfigureAwait(false));
            // Numbers are joined comma-separated with no spaces, so ["A","B"] becomes "A,B". An
            // empty list sends an empty "to" value.
            formData.Add("to", string.Join(",", numberList));
            formData.Add("text", message);
            var content = new FormUrlEncodedContent(formData);
            var response = await httpClient.PostAsync($"{ScomsConfig.SmsBaseUrl}/v3/send/", content).ConfigureAwait(false);
            // Only this method throws on a non-success status. The report and credit calls go
            // straight to JSON parsing.
            response.EnsureSuccessStatusCode();

            var result = await response.Content.ReadFromJsonAsync<SmsResponseDto>().ConfigureAwait(false);
            return result;
        }
        public async Task<CreditDetailDto> SmsCreditCheckAsync()
        {
            var formData = new Dictionary<string, string>();
            formData.Add("auth_token", await GetTokenAsync().ConfigureAwait(false));
            var content = new FormUrlEncodedContent(formData);
            var response = await httpClient.PostAsync($"{ScomsConfig.SmsBaseUrl}/v1/credit", content).ConfigureAwait(false);
            var result = await response.Content.ReadFromJsonAsync<CreditDetailDto>().ConfigureAwait(false);
            return result;
        }
        private async Task<string> GetTokenAsync()
        {
            var orgnInfo = await localStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
            // .Value throws InvalidOperationException when no "orgnInfo" entry is stored, so a
            // stored organization is a precondition for every public call.
            var client = await clientService.ClientInfoAsync((orgnInfo?.OrgnId).Value).ConfigureAwait(false);
            // A null client yields a null token, and that null is still placed under auth_token.
            return client?.SmsToken;
        }
    }
}
