namespace CYRODEX.Shared.Enum
{
    /// <summary>
    /// Sunday is 1 here, while System.DayOfWeek has Sunday as 0, so casting between them is off by
    /// one.
    /// </summary>
    public enum Days
    {
        Sun = 1,
        Mon = 2,
        Tue = 3,
        Wed = 4,
        Thu = 5,
        Fri = 6,
        Sat = 7
    }
}
