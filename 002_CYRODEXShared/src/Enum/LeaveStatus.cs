/*
 * Workflow and attendance states, with None as 0 and the others up to 20.
 */
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Enum
{
    /// <summary>
    /// None is the default zero; the statuses count from 1.
    /// </summary>
    public enum LeaveStatus
    {
        None = 0,
        Submitted = 1,
        OnHold = 2,
        InProgress = 3,
        Approved = 4,
        Rejected = 5,
        Cancelled = 6,
        Completed = 7,
        Accepted = 8,
        /// <summary>
        /// Hold (9) and OnHold (2) are distinct values.
        /// </summary>
        Hold = 9,
        Pending = 10,
        Proposed = 11,
        UnderReview = 12,
        Verified = 13,
        Reviewed = 14,
        Checked = 15,
        /// <summary>
        /// No member holds 16; Void jumps to 17.
        /// </summary>
        Void = 17,
        Absent = 18,
        Warning = 19,
        Present = 20
    }
}
