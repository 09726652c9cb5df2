using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Trade.Dtos.Products.Sales;

public class TransactionSummaryGridFilter
{
    public int OfficeId { get; set; }
    public int RefId { get; set; }
    public TransactionRefTypes RefType { get; set; }
    public string FromTransactionDate { get; set; }
    public string ToTransactionDate { get; set; }
    public string PageSize { get; set; }
    public int PageNumber { get; set; }
    public string GlobalSearch { get; set; }
    public string SortBy { get; set; }
    public string SortType { get; set; }
}
