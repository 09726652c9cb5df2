/*
 * Lists seven split units, ordered by length from Minute up to Year.
 */
namespace CYRODEX.UI.Components.Enums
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
