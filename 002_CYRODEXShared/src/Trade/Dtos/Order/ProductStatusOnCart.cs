/*
 * Cart product states: AddedToCart at 1, Ordered at 2, Purchased at 3.
 */
namespace CYRODEX.Shared.Trade.Dtos.Order;
public enum ProductStatusOnCart
{
    AddedToCart=1,
    Ordered,
    Purchased,
}
