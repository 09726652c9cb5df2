/*
 * Schedule recurrences 1 to 4, Daily to Monthly; zero unnamed.
 */
namespace CYRODEX.Shared.Enum
{
    public enum ScheduleType
    {
        Daily = 1,
        Weekly = 2,
        BiWeekly = 3,
        Monthly = 4,
    }
}
