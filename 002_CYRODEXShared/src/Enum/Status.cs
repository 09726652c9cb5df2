/*
 * Lifecycle states with Initilize as default 0, up to Deleted 6.
 */
namespace CYRODEX.Shared.Enum;

public enum Status
{
    Initilize = 0,
    InProgress = 1,
    Completed = 2,
    Cancelled = 3,
    Postponed = 4,
    Rescheduled = 5,
    Deleted = 6
}
