namespace CYRODEX.Shared.Scoms.Library;

public class IndividualBookFilter
{
    public string PageSize { get; set; }
    public string PageNumber { get; set; }
    public string BookStatus { get; set; }
    public string GlobalSearch { get; set; }
    public string SortBy { get; set; }
    public string SortType { get; set; }
    public int CategoryId { get; set; }
    public int PublisherId { get; set; }
    public int AuthorId { get; set; }
}
