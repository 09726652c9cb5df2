namespace CYRODEX.Shared.ScomsInventory;

public class ItemsFilter
{
    public int OfficeId { get; set; }
    public int CategoryId { get; set; }
    public int SubCategoryId { get; set; }
    public string GlobalSearch { get; set; }
    public int PageNumber { get; set; }
    public string SortBy { get; set; }
    public string SortType { get; set; }
    public int PageSize { get; set; }
}
