/*
 * Filters payment transactions by date range text, tenant, status and search text, with sort and
 * paging values; paging fields left unset are 0.
 */
namespace CYRODEX.Shared.Payment.ConnectIps;

public class PaymentTransactionFilter
{
    public string FromDate { get; set; }
    public string ToDate { get; set; }
    public int PageSize { get; set; }
    public string TenantId { get; set; }
    public int PageNumber { get; set; }
    public string GlobalSearch { get; set; }
    public PaymentTransactionSortBy SortBy { get; set; }
    public CYRODEX.Shared.Enum.SortType SortType { get; set; }
    public CYRODEX.Shared.Payment.ConnectIps.OnlinePaymentStatus PaymentStatus { get; set; }
}
