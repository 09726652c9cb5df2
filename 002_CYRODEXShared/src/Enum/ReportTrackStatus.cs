/*
 * Tracking states for a report, numbered 1 to 6, New first.
 */
namespace CYRODEX.Shared.Enum
{
    public enum ReportTrackStatus
    {
        New = 1,
        Active = 2,
        Dubpicate = 3,
        InProgress = 4,
        Resolve = 5,
        Close = 6
    }
}
