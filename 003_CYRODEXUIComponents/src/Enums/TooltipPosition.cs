/*
 * Four tooltip positions, Top, Bottom, Left and Right; Top is the default.
 */
namespace CYRODEX.UI.Components.Enums
{
    public enum TooltipPosition
    {
        Top,
        Bottom,
        Left,
        Right
    }
}
