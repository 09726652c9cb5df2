/*
 * Keys for sorting purchase records, numbered implicitly from SaveDate at 0 to Tax at 13.
 */
namespace CYRODEX.Shared.ScomsInventory;
public enum PurchaseSortBy
{
    SaveDate,
    BillNo,
    RefNo,
    /// <summary>
    /// TRANSACTION TYPE
    /// </summary>
    Type,
    Supplier,
    Amount,
    Discount,
    TaxAmount,
    NetAmount,
    Remarks,
    AccountName,
    PurchaseBillNo,
    PurchaseType,
    Tax
}
