/*
 * Who ships a return, where None at 0 is the unset default.
 */
namespace CYRODEX.Shared.Trade.Dtos.Products.ProductInfoes;

public enum ReturnShippingBy
{
    None,
    Customer,
    ServiceProvider,
}
