/*
 * Sales channel kinds: Pos at 0, the default, then Official 1 and OnlineOrder 2.
 */
namespace CYRODEX.Shared.Trade.Dtos.Products.Sales;
public enum SalesType
{
    Pos,
    Official,
    OnlineOrder
}
