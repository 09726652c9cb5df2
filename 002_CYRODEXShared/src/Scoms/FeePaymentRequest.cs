/*
 * Request to take a fee payment: calculation and submission parts, tender, return and advance
 * amounts, the received amount, and flags for receipt and for payment without demand.
 */
namespace CYRODEX.Shared.Scoms;

public class FeePaymentRequest
{
    public bool IsPaymentWithoutDemand { get; set; }
    public DtoForPaymentCalculation PaymentCalculation { get; set; }
    public DtoForFeeReceivedTransaction PaymentSubmission { get; set; }
    public decimal Tender { get; set; }
    public decimal Return { get; set; }
    public decimal AdvanceAmount { get; set; }
    public bool IsReceived { get; set; }
    public decimal FeeReceiveAmount { get; set; }
    public string UserName { get; set; }
}
