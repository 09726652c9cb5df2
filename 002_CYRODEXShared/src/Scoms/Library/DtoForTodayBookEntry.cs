/*
 * Describes one book row by title, edition, location and publication details, with the year kept
 * as text, plus a TotalCount.
 */
namespace CYRODEX.Shared.Scoms.Library;

public class DtoForTodayBookEntry
{
    public string BookTitle { get; set; }
    public string Edition { get; set; }
    public string Location { get; set; }
    public string PlaceOfPublication { get; set; }
    public string PublishedYear { get; set; }
    public int TotalCount { get; set; }
}
