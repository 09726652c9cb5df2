/*
 * Paging, search, sort and filter settings for a book list: page size and number, a BookStatus,
 * global search text, sort field and direction, and category, publisher and author ids.
 */
namespace CYRODEX.Shared.Scoms.Library;

public class IndividualBookFilter
{
    public int PageSize { get; set; }
    public int PageNumber { get; set; }
    public CYRODEX.Shared.Enum.BookStatus BookStatus { get; set; }
    public string GlobalSearch { get; set; }
    public IndividualBookSortBy SortBy { get; set; }
    public CYRODEX.Shared.Enum.SortType SortType { get; set; }
    public int CategoryId { get; set; }
    public int PublisherId { get; set; }
    public int AuthorId { get; set; }
}
