/*
 * Refund kinds from None at 0, the unset default, to StoreCredit at 3.
 */
namespace CYRODEX.Shared.Trade.Dtos.Products.ProductInfoes;
public enum RefundType
{
    None,
    Full,
    Partial,
    StoreCredit
}
