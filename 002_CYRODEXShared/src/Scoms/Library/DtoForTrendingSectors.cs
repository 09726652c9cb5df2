/*
 * Pairs a sector name with its IssueCount for a trending list.
 */
namespace CYRODEX.Shared.Scoms.Library;

public class DtoForTrendingSectors
{
    public string SectorName { get; set; }
    public int IssueCount { get; set; }
}
