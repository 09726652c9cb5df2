/*
 * Tree view selection modes, Single and Multiple, kept separate from SelectionMode.
 */
namespace CYRODEX.UI.Components.Enums
{
    public enum TreeViewSelectionMode
    {
        Single,
        Multiple
    }
};
