/*
 * Chooses between Single and Multiple selection; Single is the zero default.
 */
namespace CYRODEX.UI.Components.Enums
{
    public enum SelectionMode
    {
        Single,
        Multiple
    }
}
