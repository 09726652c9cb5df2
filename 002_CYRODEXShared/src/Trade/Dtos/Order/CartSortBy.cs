/*
 * Keys for sorting cart entries, UserName at 0 through UpdatedOn at 6.
 */
namespace CYRODEX.Shared.Trade.Dtos.Order;

public enum CartSortBy
{
    UserName,
    Quantity,
    Price,
    Discount,
    ProductName,
    ProductStatusOnCart,
    UpdatedOn,
}
