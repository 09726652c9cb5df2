/*
 * Wraps the payment service's HTTP API. Each method sends one request through the injected
 * HttpClient to a relative payment/api/v1/payment path and turns the reply into a DTO, or into a
 * string for the token call. No other state is kept, so calls can come in any order, but the
 * relative paths need the HttpClient's BaseAddress to be set.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Payment.ConnectIps;
using Allevik.Scoms.Shared.Interface;
using System.Net.Http.Json;

namespace Allevik.Scoms.Shared.Services
{
    public class PaymentClient : IPaymentClient
    {
        private HttpClient httpClient { get; } = default!;
        /// <summary>
        /// The client is stored as given, and this class never disposes it.
        /// </summary>
        public PaymentClient(HttpClient httpClient) => this.httpClient = httpClient;

        /// <summary>
        /// Values go into the query string as they are. With the default tenant id, fromDate "a"
        /// and toDate "b" give "?fromDate=a&amp;toDate=b&amp;requestTenantId=". GetFromJsonAsync
        /// throws HttpRequestException on a non-success status.
        /// </summary>
        public async Task<List<PaymentTransactionDto>> GetPaymentTransactionsAsync(string fromDate, string toDate, string requestTenantId = "")
        {
            var paymentTransaction = await httpClient.GetFromJsonAsync<List<PaymentTransactionDto>>($"payment/api/v1/payment/getpaymenttransactions?fromDate={fromDate}&toDate={toDate}&requestTenantId={requestTenantId}").ConfigureAwait(false);
            // The null-forgiving operator only quiets the compiler, so a JSON null body comes back
            // as null.
            return paymentTransaction!;
        }

        /// <summary>
        /// Uses the same path as the date overload, but as a POST with the filter serialized as the
        /// JSON body.
        /// </summary>
        public async Task<List<PaymentTransactionDto>> GetPaymentTransactionsAsync(PaymentTransactionFilter paymentTransactionFilter)
        {
            var response = await httpClient.PostAsJsonAsync("payment/api/v1/payment/getpaymenttransactions", paymentTransactionFilter).ConfigureAwait(false);
            var result = await response.Content.ReadFromJsonAsync<List<PaymentTransactionDto>>().ConfigureAwait(false);
            return result!;
        }

        public async Task<List<PaymentTransactionDto>> GetPaymentTransactionsAsync(int studentId)
        {
            var paymentTransaction = await httpClient.GetFromJsonAsync<List<PaymentTransactionDto>>($"payment/api/v1/payment/getpaymenttransactionsbystudent?studentId={studentId}").ConfigureAwait(false);
            return paymentTransaction!;
        }
        public async Task<PaymentTransactionDto> GetPaymentTransactionAsync(string transactionId)
        {
            // With plain concatenation, a null transactionId leaves an empty value after
            // "transactionId=".
            var paymentTransaction = await httpClient.GetFromJsonAsync<PaymentTransactionDto>("payment/api/v1/payment/getpaymenttransaction?transactionId=" + transactionId).ConfigureAwait(false);
            return paymentTransaction!;
        }
        public async Task<PaymentTransactionResponseDto> SubmitPaymentTransactionAsync(PaymentTransactionDto paymentTransaction)
        {
            var response = await httpClient.PostAsJsonAsync("payment/api/v1/payment/submitpaymenttransaction", paymentTransaction).ConfigureAwait(false);
            var result = await response.Content.ReadFromJsonAsync<PaymentTransactionResponseDto>().ConfigureAwait(false);
            return result!;
        }
        public async Task<string> GenerateRequestToken(PaymentRequestDto paymentRequest)
        {
            var response = await httpClient.PostAsJsonAsync("payment/api/v1/payment/generaterequesttoken", paymentRequest).ConfigureAwait(false);
            // The body is returned as it is rather than parsed, so if the service sends a JSON
            // string, its quotes remain.
            string result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            return result!;
        }
        public async Task<Response> PaymentValidationAsync(PaymentValidationRequestDto paymentValidation)
        {
            var response = await httpClient.PostAsJsonAsync("payment/api/v1/payment/paymentvalidation", paymentValidation).ConfigureAwait(false);
            // The validation outcome is read as the general Response type, not a payment-specific
            // DTO.
            var result = await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
            return result!;
        }
    }

}
