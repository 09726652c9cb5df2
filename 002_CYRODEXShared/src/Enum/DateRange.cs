/*
 * Period lengths 1 to 6 from Weekly to Yearly, plus Custom as 7.
 */
namespace CYRODEX.Shared.Enum;

public enum DateRange
{
    Weekly = 1,
    Biweekly = 2,
    Monthly = 3,
    Quarterly = 4,
    HalfYearly = 5,
    Yearly = 6,
    Custom = 7
}
