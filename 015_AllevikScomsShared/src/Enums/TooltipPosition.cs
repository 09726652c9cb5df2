/*
 * Tooltip sides, Top (0) to Right (3); Top is the default value.
 */
namespace Allevik.Scoms.Shared.Enums
{
    public enum TooltipPosition
    {
        Top,
        Bottom,
        Left,
        Right
    }
}
