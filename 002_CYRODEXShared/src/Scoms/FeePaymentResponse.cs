/*
 * Result of a fee payment: receipt and cash receive ids, intimation info, deposit data, a shared
 * Response object, a success flag and a message.
 */
namespace CYRODEX.Shared.Scoms;

public class FeePaymentResponse
{
    public int ReceiptId { get; set; }
    public DtoForIntimationInfo IntimationInfo { get; set; }
    public string DepositData { get; set; }
    public CYRODEX.Shared.Dtos.Response.Response ResponseMessage { get; set; }
    public int CashReceiveId { get; set; }
    public bool IsSuccess { get; set; }
    public string Message { get; set; }
}
