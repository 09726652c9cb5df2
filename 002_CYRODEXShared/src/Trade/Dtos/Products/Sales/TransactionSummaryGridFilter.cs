/*
 * Paging, search and sort settings for the transaction summary grid, narrowed by office, a
 * reference id and a TransactionRefTypes value, and a date range held as DateTime values rather
 * than strings.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Trade.Dtos.Products.Sales;

public class TransactionSummaryGridFilter
{
    public int OfficeId { get; set; }
    public int RefId { get; set; }
    public TransactionRefTypes RefType { get; set; }
    public System.DateTime FromTransactionDate { get; set; }
    public System.DateTime ToTransactionDate { get; set; }
    public int PageSize { get; set; }
    public int PageNumber { get; set; }
    public string GlobalSearch { get; set; }
    public CYRODEX.Shared.Trade.Pms.TransactionSummarySortBy SortBy { get; set; }
    public CYRODEX.Shared.Enum.SortType SortType { get; set; }
}
