/*
 * Paging, search and sort settings for a purchase list, with office and account ids and a FromDate
 * to ToDate range held as strings.
 */
namespace CYRODEX.Shared.ScomsInventory;

public class PurchaseFilter
{
    public int PageSize { get; set; }
    public int PageNumber { get; set; }
    public string GlobalSearch { get; set; }
    public int OfficeId { get; set; }
    public CYRODEX.Shared.ScomsInventory.PurchaseSortBy SortBy { get; set; }
    public CYRODEX.Shared.Enum.SortType SortType { get; set; }
    public string FromDate { get; set; }
    public string ToDate { get; set; }
    public int AccountId { get; set; }
}
