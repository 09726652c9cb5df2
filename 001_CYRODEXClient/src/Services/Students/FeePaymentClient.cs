using System.Net.Http.Json;
using System.Text.Json;
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Services.Students
{
    /// <summary>
    /// Represents a client for processing fee payments, including transaction handling, account retrieval, and payment
    /// initialization.
    /// </summary>
    /// <remarks>The FeePaymentClient is typically used in scenarios where fee payments need to be processed
    /// through a remote service. It requires an HttpClient for communication and may optionally use local storage to
    /// supply the authentication token. All interactions with the payment service are conducted asynchronously and assume
    /// JSON-based data exchange.</remarks>
    public class FeePaymentClient : IFeePaymentClient
    {
        private readonly HttpClient httpClient;
        private readonly ILocalStorageService localStorageService;

        public FeePaymentClient(HttpClient httpClient, ILocalStorageService? localStorageService = null)
        {
            this.httpClient = httpClient;
            // The null-forgiving operator only silences the compiler; the field stays null when no
            // storage service is passed.
            this.localStorageService = localStorageService!;
            // The token is applied to the shared HttpClient's default headers once at
            // construction, so every later request carries whatever header was set here.
            HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
        }

        public async Task<FeePaymentResponse> FeePaymentProcessAsync(DtoForTransactionProcessing transactionProcessing)
        {
            // The status code is not checked, so an error response body is still handed to the
            // deserializer below.
            HttpResponseMessage response = await (httpClient.PostAsJsonAsync("/scomsbilling/api/1/PaymentProcessing/paymentprocess", transactionProcessing).ConfigureAwait(false));
            string context = await response.Content.ReadAsStringAsync();
            // Case-insensitive matching lets camelCase JSON from the API bind to PascalCase DTO
            // properties; a body that is not valid JSON throws JsonException.
            return JsonSerializer.Deserialize<FeePaymentResponse>(context, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            })!;
        }
        public async Task<List<DtoForFeeReceivedAccount>> GetAccountsAsync(short officeId)
        {
            // GetFromJsonAsync throws HttpRequestException on any non-success status, and a JSON
            // null body yields null despite the non-nullable return type.
            var accounts = await (httpClient.GetFromJsonAsync<List<DtoForFeeReceivedAccount>>($"scomsbilling/api/1/PaymentProcessing/getaccounts?officeId={officeId}").ConfigureAwait(false));
            return accounts!;
        }

        public async Task<DtoForScomsPaymentInitialization> InitializePaymentAsync(int studentId, short officeId)
        {
            var response = await (httpClient.GetFromJsonAsync<DtoForScomsPaymentInitialization>($"scomsbilling/api/1/PaymentProcessing/initializepayment?studentId={studentId}&officeId={officeId}").ConfigureAwait(false));
            // A JSON null body is replaced by an empty DTO, so callers always get a non-null
            // object from a successful call.
            return response ?? new DtoForScomsPaymentInitialization();
        }

        public async Task<FeePaymentResponse?> SubmitPaymentAsync(FeePaymentRequest request)
        {
            var response = await httpClient.PostAsJsonAsync("/scomsbilling/api/1/PaymentProcessing/submitpayment", request).ConfigureAwait(false);
            return JsonSerializer.Deserialize<FeePaymentResponse>(await response.Content.ReadAsStringAsync(), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        /// <summary>
        /// The payment and its accounting voucher in one call.
        /// </summary>
        public async Task<FeePaymentResponse?> PaymentWithPosting(FeePaymentRequest request)
        {
            var response = await httpClient.PostAsJsonAsync("/scomsbilling/api/1/PaymentProcessing/paymentwithposting", request).ConfigureAwait(false);
            return JsonSerializer.Deserialize<FeePaymentResponse>(await response.Content.ReadAsStringAsync(), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }
    }
}
