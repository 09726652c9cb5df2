/*
 * Paging, search and sort settings for a performa list, with a FromDate and ToDate range held as
 * strings, office and account ids, and a PerformaType.
 */
namespace CYRODEX.Shared.ScomsInventory;

public class PerformaFilter
{
    public string FromDate { get; set; }
    public string ToDate { get; set; }
    public int OfficeId { get; set; }
    public int PageSize { get; set; }
    public CYRODEX.Shared.ScomsInventory.PerformaSortBy SortBy { get; set; }
    public CYRODEX.Shared.Enum.SortType SortType { get; set; }
    public int PageNumber { get; set; }
    public string GlobalSearch { get; set; }
    public CYRODEX.Shared.ScomsInventory.PerformaType PerformaType { get; set; }
    public int AccountId { get; set; }
}
