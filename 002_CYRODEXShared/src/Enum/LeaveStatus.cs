using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Enum
{
    /// <summary>
    /// Explicit values from 1; a default zero matches no member.
    /// </summary>
    public enum LeaveStatus
    {
        Submitted = 1,
        OnHold = 2,
        InProgress = 3,
        Approved = 4,
        Rejected = 5,
        Cancelled = 6,
        Completed = 7,
        Accepted = 8,
        Hold = 9,
        Pending = 10,
        Proposed = 11,
        UnderReview = 12,
        Verified = 13
    }
}
