/*
 * Chart kinds Bar, Line and Pie as 1 to 3.
 */
namespace CYRODEX.Shared.Enum
{
    public enum ChartType
    {
        Bar = 1,
        Line = 2,
        Pie = 3
    }
}
