/*
 * Lists three calendar views, Days, Months and Years, from finest to coarsest.
 */
namespace CYRODEX.UI.Components.Enums
{
    public enum CalendarViews
    {
        Days,
        Months,
        Years
    }
}
