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
    }
}
