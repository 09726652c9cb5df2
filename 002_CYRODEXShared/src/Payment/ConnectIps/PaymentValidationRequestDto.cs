namespace CYRODEX.Shared.Payment.ConnectIps;

public class PaymentValidationRequestDto
{
    public int MerchantId { get; set; }
    public int AppId { get; set; }
    public int ReferenceId { get; set; }
    public decimal TxnAmt { get; set; }
}
