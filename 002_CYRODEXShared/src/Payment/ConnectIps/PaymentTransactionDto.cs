/*
 * Records one online payment with the paying student and parent, the amount, the payment request
 * fields, a status and audit stamps, plus a TotalCount carried on each row.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Payment.ConnectIps;

public class PaymentTransactionDto
{
    public string MerchantId { get; set; }
    public string AppId { get; set; }
    public string AppName { get; set; }
    public string TxnDate { get; set; }
    /// <summary>
    /// Amount is a decimal, so money values stay exact, while TxnDate and SaveDate stay text.
    /// </summary>
    public decimal Amount { get; set; }
    public string Remarks { get; set; }
    public string Particulars { get; set; }
    public string SaveDate { get; set; }
    public string Heading { get; set; }
    public string TransactionId { get; set; }
    public int CreatedBy { get; set; }
    public int LastUpdatedBy { get; set; }
    public DateTime CreatedDateTime { get; set; }
    public DateTime LastUpdatedDateTime { get; set; }
    public string TenantId { get; set; }
    public string TxnCrncy { get; set; }
    /// <summary>
    /// YearId and OfficeId are short here, while VOfficeId and IOfficeId are int.
    /// </summary>
    public short YearId { get; set; }
    public short OfficeId { get; set; }
    public CYRODEX.Shared.Enum.OrgnTypes OrgnTypes { get; set; }
    /// <summary>
    /// An unset PaymentStatus holds 0, whichever OnlinePaymentStatus member, if any, has that
    /// value.
    /// </summary>
    public OnlinePaymentStatus PaymentStatus { get; set; }
    public int TotalCount { get; set; }
    public string StudentName { get; set; }
    public string ParentName { get; set; }
    public int StudentId { get; set; }
    public int ParentId { get; set; }
    public int ClassId { get; set; }
    public int VOfficeId { get; set; }
    public int IOfficeId { get; set; }
    public string EntityName { get; set; }
}
