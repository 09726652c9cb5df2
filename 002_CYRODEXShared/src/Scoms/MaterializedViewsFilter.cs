namespace CYRODEX.Shared.Scoms;

public class MaterializedViewsFilter
{
    public string PageSize { get; set; }
    public string PageNumber { get; set; }
    public string GlobalSearch { get; set; }
    public string SortBy { get; set; }
    public string SortType { get; set; }
    public string FromDate { get; set; }
    public string ToDate { get; set; }
    public int OfficeId { get; set; }
    public string OrgnTypes { get; set; }
}
