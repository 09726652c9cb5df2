/*
 * Reports whether a payment step succeeded, with a message, the transaction id and a token.
 */
namespace CYRODEX.Shared.Payment.ConnectIps;

public class PaymentTransactionResponseDto
{
    public bool IsSuccess { get; set; }
    public string Message { get; set; }
    public string TransactionId { get; set; }
    public string Token { get; set; }
}
