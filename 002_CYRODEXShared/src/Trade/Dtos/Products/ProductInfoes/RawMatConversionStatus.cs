/*
 * RawMat conversion states fixed at 0–3, where None is the unset default.
 */
namespace CYRODEX.Shared.Trade.Dtos.Products.ProductInfoes;

public enum RawMatConversionStatus
{
    None = 0,
    Processing = 1,
    Completed = 2,
    Cancelled = 3
}
