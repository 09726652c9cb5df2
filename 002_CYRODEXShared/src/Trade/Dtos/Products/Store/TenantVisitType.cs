/*
 * Tenant visit kinds, numbered Order at 1 and Messaging at 2.
 */
namespace CYRODEX.Shared.Trade.Dtos.Products.Store;
public enum TenantVisitType
{
    Order=1,
    Messaging,
}
