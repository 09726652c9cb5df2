namespace CYRODEX.Shared.Payment.ConnectIps;

public class PaymentRequestDto
{
    public int MerchantId { get; set; }
    public int AppId { get; set; }
    public string AppName { get; set; }
    public int TxnId { get; set; }
    public string TxnDate { get; set; }
    public string TxnCrncy { get; set; }
    public decimal TxnAmt { get; set; }
    public int ReferenceId { get; set; }
    public string Remarks { get; set; }
    public string Particulars { get; set; }
    public string Token { get; set; }
}
