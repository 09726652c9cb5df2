/*
 * Lists three column filter match modes, with Contains as the zero default.
 */
namespace CYRODEX.UI.Components.Enums
{
    public enum ColumnFilterType
    {
        Contains,
        StartWith,
        Equals
    }
}
