/*
 * Store review states, where Submitted at 0 is an unset field's default.
 */
namespace CYRODEX.Shared.Trade.Dtos.Products.Store;

public enum StoreStatus
{
    Submitted,
    Approved,
    Rejected
}
