/*
 * Paging, status, search text and sort settings for listing book requests.
 */
namespace CYRODEX.Shared.Scoms.Library;

public class BookRequestFilter
{
    /// <summary>
    /// PageSize and PageNumber are zero when unset.
    /// </summary>
    public int PageSize { get; set; }
    public int PageNumber { get; set; }
    public CYRODEX.Shared.Scoms.Library.BookRequestStatus RequestStatus { get; set; }
    public string GlobalSearch { get; set; }
    public BookRequestSortBy SortBy { get; set; }
    public CYRODEX.Shared.Enum.SortType SortType { get; set; }
}
