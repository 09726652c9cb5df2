/*
 * Carries the fields of an online payment request: merchant and app ids, transaction id, date and
 * currency as text, the amount as a decimal, a reference, remarks, particulars and a token.
 */
namespace CYRODEX.Shared.Payment.ConnectIps;

public class PaymentRequestDto
{
    public string MerchantId { get; set; }
    public string AppId { get; set; }
    public string AppName { get; set; }
    public string TxnId { get; set; }
    public string TxnDate { get; set; }
    public string TxnCrncy { get; set; }
    public decimal TxnAmt { get; set; }
    public string ReferenceId { get; set; }
    public string Remarks { get; set; }
    public string Particulars { get; set; }
    public string Token { get; set; }
}
