/*
 * Describes one book by title, category, publisher and language names, its IssueCount and a list
 * of DtoForAuthor entries that stays null until assigned.
 */
namespace CYRODEX.Shared.Scoms.Library;

public class DtoForTrendingBooks
{
    public List<DtoForAuthor> Authors { get; set; }
    public string BookTitle { get; set; }
    public int IssueCount { get; set; }
    public string CategoryName { get; set; }
    public string PublisherName { get; set; }
    public string LanguageName { get; set; }
}
