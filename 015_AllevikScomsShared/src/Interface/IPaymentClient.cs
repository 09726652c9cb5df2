/*
 * Reads and writes online payment transactions, and makes request tokens and validates payments.
 * Transactions can be listed by date range with an optional tenant id, by a filter object, or by
 * student id, or fetched singly by transaction id. SubmitPaymentTransactionAsync returns its own
 * response DTO, while PaymentValidationAsync returns the shared Response type.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Payment;
using CYRODEX.Shared.Payment.ConnectIps;
using System.Threading.Tasks;  

namespace Allevik.Scoms.Shared.Interface;

public interface IPaymentClient
{
    /// <summary>
    /// requestTenantId defaults to an empty string, not null, and dates pass as strings.
    /// </summary>
    Task<List<PaymentTransactionDto>> GetPaymentTransactionsAsync(string fromDate, string toDate, string requestTenantId = "");
    Task<List<PaymentTransactionDto>> GetPaymentTransactionsAsync(PaymentTransactionFilter paymentTransactionFilter);
    Task<List<PaymentTransactionDto>> GetPaymentTransactionsAsync(int studentId);
    Task<PaymentTransactionDto> GetPaymentTransactionAsync(string transactionId);
    Task<PaymentTransactionResponseDto> SubmitPaymentTransactionAsync(PaymentTransactionDto paymentTransaction);
    Task<string> GenerateRequestToken(PaymentRequestDto paymentRequest);
    Task<Response> PaymentValidationAsync(PaymentValidationRequestDto paymentValidation);

}
