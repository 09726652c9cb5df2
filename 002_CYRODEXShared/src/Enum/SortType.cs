/*
 * Asc/Ascending, Desc/Descending and the three no-sort values are all distinct numbers.
 */
namespace CYRODEX.Shared.Enum
{
    public enum SortType
    {
        Asc = 1,
        Desc = 2,
        None = 3,
        Ascending = 4,
        Descending = 5,
        NoSort = 6,
        NoSorting = 7
    }
}
