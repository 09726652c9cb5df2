namespace CYRODEX.Shared.Payment.ConnectIps;

public class PaymentTransactionDto
{
    public int MerchantId { get; set; }
    public int AppId { get; set; }
    public string AppName { get; set; }
    public string TxnDate { get; set; }
    public decimal Amount { get; set; }
    public string Remarks { get; set; }
    public string Particulars { get; set; }
    public string SaveDate { get; set; }
    public string Heading { get; set; }
    public int TransactionId { get; set; }
}
