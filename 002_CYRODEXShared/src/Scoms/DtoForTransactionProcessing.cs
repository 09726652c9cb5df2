/*
 * Input for processing a student fee transaction: the student, class, section, group and shift,
 * the office and user ids, the month, the invoice lines and payment accounts, tendered and
 * collected amounts, the transaction type, and whether earlier dues are included.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Scoms;

public class DtoForTransactionProcessing
{
    public string Remarks { get; set; }
    public int StudentId { get; set; }
    public int ClassId { get; set; }
    public string MonthName { get; set; }
    public short UserId { get; set; }
    public int OfficeId { get; set; }
    public short IOfficeId { get; set; }
    public short VOfficeId { get; set; }
    public int YearId { get; set; }
    public int GroupId { get; set; }
    public int ShiftId { get; set; }
    public string LoginUserId { get; set; }
    /// <summary>
    /// Starts as an empty list, so a freshly built instance never has it null.
    /// </summary>
    public List<InvoiceDetail> InvoiceDetails { get; set; } = new();
    public string Shift { get; set; }
    public int SectionId { get; set; }
    public string TenantId { get; set; }
    /// <summary>
    /// Also starts empty, whereas UpCommingBilledMonths below has no initializer and stays null
    /// until set.
    /// </summary>
    public System.Collections.Generic.List<CYRODEX.Shared.Scoms.DtoForPaymentAccount> PaymentAccounts { get; set; } = new();
    public decimal TenderAmount { get; set; }
    /// <summary>
    /// A string property named DateTime, so it holds text and not a System.DateTime value.
    /// </summary>
    public string DateTime { get; set; }
    public string PaidBy { get; set; }
    public int MasterId { get; set; }
    public TransactionType TransactionType { get; set; }
    public decimal CollectionAmount { get; set; }
    public int FeeReceivedAccountId { get; set; }
    public bool IsIncludePreviousDue { get; set; }
    public System.Collections.Generic.List<CYRODEX.Shared.Scoms.DtoForUpCommingBilledMonth> UpCommingBilledMonths { get; set; }
}
