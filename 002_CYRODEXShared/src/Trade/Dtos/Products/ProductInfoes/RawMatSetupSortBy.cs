/*
 * Keys for sorting RawMat setups, FinishedProductName 0 through UpdatedOn 3.
 */
namespace CYRODEX.Shared.Trade.Dtos.Products.ProductInfoes;
public enum RawMatSetupSortBy
{
    FinishedProductName,
    FinishedOutputQty,
    Remarks,
    UpdatedOn
}
