/*
 * Comparison operators run 1 to 10 and further filters follow from 11, with None at 15.
 */
namespace CYRODEX.Shared.Enum
{
    public enum FilterType
    {
        GreaterThan = 1,
        LessThan = 2,
        EqualTo = 3,
        NotEqualTo = 4, 
        GreaterThanOrEqualTo = 5,
        LessThanOrEqualTo = 6,
        Contains = 7,
        StartsWith = 8,
        EndsWith = 9,
        Between = 10,
        Top = 11,
        /// <summary>
        /// BeginsWith (12) is a separate value from StartsWith (8).
        /// </summary>
        BeginsWith = 12,
        DueAmountZero = 13,
        GreaterThanGPA = 14,
        None = 15,
        TabulationGpa = 16,
        NoGpa = 17
    }
}
