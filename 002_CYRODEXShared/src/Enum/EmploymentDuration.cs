/*
 * Unit for a duration count: Days 1, Months 2, Years 3.
 */
namespace CYRODEX.Shared.Enum;

public enum EmploymentDuration
{
    Days = 1,
    Months = 2,
    Years = 3
}
