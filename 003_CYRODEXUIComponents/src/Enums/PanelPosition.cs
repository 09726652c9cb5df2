/*
 * Two panel positions, Left and Right; Left is the zero default.
 */
namespace CYRODEX.UI.Components.Enums
{
    public enum PanelPosition
    {
        Left,
        Right
    }
}
