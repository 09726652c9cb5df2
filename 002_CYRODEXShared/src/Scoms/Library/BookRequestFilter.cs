namespace CYRODEX.Shared.Scoms.Library;

public class BookRequestFilter
{
    public string PageSize { get; set; }
    public string PageNumber { get; set; }
    public string RequestStatus { get; set; }
    public string GlobalSearch { get; set; }
    public string SortBy { get; set; }
    public string SortType { get; set; }
}
