/*
 * Keys for sorting sales records, numbered implicitly from SaveDate at 0 to CustomerPanNo at 15.
 */
namespace CYRODEX.Shared.ScomsInventory;
public enum SalesSortBy
{
    SaveDate,
    RefNo,
    Type,
    Customer,
    PanNo,
    Amount,
    Discount,
    TaxableAmount,
    NonTaxableAmount,
    TaxAmount,
    NetAmount,
    Remarks,
    SalesBy,
    AccountName,
    CreatedByDisplayName,
    CustomerPanNo
}
