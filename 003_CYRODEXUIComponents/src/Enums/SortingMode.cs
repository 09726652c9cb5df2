/*
 * Three sort states; None is zero, so an unset value is None.
 */
namespace CYRODEX.UI.Components.Enums
{
    public enum SortingMode
    {
        None,
        Ascending,
        Descending
    }
}
