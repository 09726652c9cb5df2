/*
 * Time units from Minute (0) to Year (6), listed smallest to largest.
 */
namespace Allevik.Scoms.Shared.Components.GanttChartView
{
    public enum DateRangeSplitterType
    {
        Minute,
        Hour,
        Day,
        Week,
        Month,
        Quarter,
        Year
    }
}
