namespace CYRODEX.Shared.Scoms;

public class FeePaymentResponse
{
    public int ReceiptId { get; set; }
    public DtoForIntimationInfo IntimationInfo { get; set; }
    public string DepositData { get; set; }
    public string ResponseMessage { get; set; }
    public int CashReceiveId { get; set; }
}
