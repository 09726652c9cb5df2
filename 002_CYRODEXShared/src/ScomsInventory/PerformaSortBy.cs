/*
 * Keys for sorting Performa records, numbered from SaveDate at 0 to Tax at 13.
 */
namespace CYRODEX.Shared.ScomsInventory;
public enum PerformaSortBy
{
    SaveDate,
    RefNo,
    Customer,
    PanNo,
    Amount,
    Discount,
    TaxableAmount,
    NonTaxableAmount,
    TaxAmount,
    NetAmount,
    Remarks,
    AccountName,
    SubTotal,
    Tax
}
