namespace CYRODEX.Shared.Payment.ConnectIps;

public class PaymentTransactionFilter
{
    public string FromDate { get; set; }
    public string ToDate { get; set; }
    public string PageSize { get; set; }
    public int TenantId { get; set; }
    public int PageNumber { get; set; }
    public string GlobalSearch { get; set; }
    public string SortBy { get; set; }
    public string SortType { get; set; }
    public string PaymentStatus { get; set; }
}
