/*
 * Pairs a category name with its IssueCount for a trending list.
 */
namespace CYRODEX.Shared.Scoms.Library;

public class DtoForTrendingBookCategories
{
    public string CategoryName { get; set; }
    public int IssueCount { get; set; }
}
