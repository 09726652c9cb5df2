/*
 * Bill row with customer details, amounts split into taxable, non-taxable and tax parts, print
 * status, a sync flag and a TotalCount field.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForMaterializedViews
{
    public bool IsBillActive { get; set; }
    public bool IsBillPrinted { get; set; }
    public int OfficeId { get; set; }
    public string Ref { get; set; }
    public DateTime BillDate { get; set; }
    public string Key { get; set; }
    public int FiscalYear { get; set; }
    public int RefNo { get; set; }
    public string CustomerName { get; set; }
    public string CustomerPan { get; set; }
    /// <summary>
    /// Amounts are decimals, and nothing here keeps TotalAmount equal to the other parts.
    /// </summary>
    public decimal Amount { get; set; }
    public decimal Discount { get; set; }
    public decimal TaxableAmount { get; set; }
    public decimal NonTaxableAmount { get; set; }
    public decimal TaxAmount { get; set; }
    public decimal TotalAmount { get; set; }
    public bool SyncWithIrd { get; set; }
    public DateTime PrintedTime { get; set; }
    public string EnteredBy { get; set; }
    public string PrintedBy { get; set; }
    public bool IsRealTime { get; set; }
    public string PaymentType { get; set; }
    public decimal VatRefundAmount { get; set; }
    public int TransactionId { get; set; }
    /// <summary>
    /// An int carried on each row, alongside the bill fields.
    /// </summary>
    public int TotalCount { get; set; }
}
