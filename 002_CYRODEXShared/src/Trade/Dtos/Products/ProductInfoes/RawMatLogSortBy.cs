/*
 * Keys for sorting RawMat conversion logs, FinishedProductName 0 through UpdatedOn 4.
 */
namespace CYRODEX.Shared.Trade.Dtos.Products.ProductInfoes;
public enum RawMatLogSortBy
{
    FinishedProductName,
    OutputQty,
    ConversionStatus,
    Remarks,
    UpdatedOn
}
