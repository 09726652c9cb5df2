/*
 * Pairs a sub-sector name with its IssueCount for a trending list.
 */
namespace CYRODEX.Shared.Scoms.Library;

public class DtoForTrendingSubSectors
{
    public string SubSectorName { get; set; }
    public int IssueCount { get; set; }
}
