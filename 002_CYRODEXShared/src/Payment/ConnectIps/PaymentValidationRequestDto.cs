/*
 * Asks to validate a payment by reference and amount; MerchantId is an int here but a string in
 * PaymentRequestDto.
 */
namespace CYRODEX.Shared.Payment.ConnectIps;

public class PaymentValidationRequestDto
{
    public int MerchantId { get; set; }
    public string AppId { get; set; }
    public string ReferenceId { get; set; }
    public decimal TxnAmt { get; set; }
}
