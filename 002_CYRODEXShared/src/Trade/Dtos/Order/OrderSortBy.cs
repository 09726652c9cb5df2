/*
 * Keys for sorting orders, OrderNo at 0 through CustomerNote at 4.
 */
namespace CYRODEX.Shared.Trade.Dtos.Order;

public enum OrderSortBy
{
    OrderNo,
    CustomerName,
    CustomerEmail,
    CustomerPhoneNo,
    CustomerNote,
}
