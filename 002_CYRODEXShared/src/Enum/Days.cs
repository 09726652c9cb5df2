/*
 * Sunday is 1 here but 0 in System.DayOfWeek, so conversions add one.
 */
namespace CYRODEX.Shared.Enum
{
    public enum Days
    {
        Sunday = 1,
        Monday = 2,
        Tuesday = 3,
        Wednesday = 4,
        Thursday = 5,
        Friday = 6,
        Saturday = 7
    }
}
