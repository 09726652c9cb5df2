/*
 * Report kinds: Feature 1, Issue 2, Bug 3; zero unnamed.
 */
namespace CYRODEX.Shared.Enum
{
    public enum ReportType
    {
        Feature = 1,
        Issue = 2,
        Bug = 3
    }
}
