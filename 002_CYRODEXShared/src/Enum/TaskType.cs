/*
 * Daily is 1; Routine through Adhoc take 2 to 5 implicitly.
 */
namespace CYRODEX.Shared.Enum;

public enum TaskType
{
    Daily = 1,
    Routine,
    Scheduled,
    Periodic,
    Adhoc
}
