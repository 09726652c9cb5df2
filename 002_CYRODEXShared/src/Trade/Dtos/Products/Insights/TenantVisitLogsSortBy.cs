/*
 * Keys for sorting tenant visit logs, StoreName at 0 through VisitorName at 4.
 */
namespace CYRODEX.Shared.Trade.Dtos.Products.Insights;

public enum TenantVisitLogsSortBy
{
    StoreName,
    TotalVisits,
    VisitedTime,
    LocationName,
    VisitorName,
}
