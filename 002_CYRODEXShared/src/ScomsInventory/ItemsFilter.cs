/*
 * Paging, search and sort settings for an item list, narrowed by office, category and sub-category
 * ids.
 */
namespace CYRODEX.Shared.ScomsInventory;

public class ItemsFilter
{
    public int OfficeId { get; set; }
    public int CategoryId { get; set; }
    public int SubCategoryId { get; set; }
    public string GlobalSearch { get; set; }
    public int PageNumber { get; set; }
    public CYRODEX.Shared.ScomsInventory.ItemsSortBy SortBy { get; set; }
    public CYRODEX.Shared.Enum.SortType SortType { get; set; }
    public int PageSize { get; set; }
}
