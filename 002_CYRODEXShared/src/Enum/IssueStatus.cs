/*
 * Issue workflow states numbered 1 to 25, Submitted first.
 */
namespace CYRODEX.Shared.Enum
{
    public enum IssueStatus
    {
        Submitted = 1,
        InProgress = 2,
        Completed = 3,
        Closed = 4,
        Rejected = 5,
        Cancelled = 6,
        Deleted = 7,
        OnHold = 8,
        Pending = 9,
        Approved = 10,
        /// <summary>
        /// Reopened (12) and Reopen (24) are separate values, as are InReview (15) and Review (25).
        /// </summary>
        Reassigned = 11,
        Reopened = 12,
        Resolved = 13,
        Unresolved = 14,
        InReview = 15,
        InTesting = 16,
        InDesign = 17,
        InDevelopment = 18,
        InAnalysis = 19,
        InPlanning = 20,
        InBacklog = 21,
        InQueue = 22,
        Open = 23,
        Reopen = 24,
        Review = 25
    }
}
