/*
 * The side a panel sits on: Left is 0, Right is 1.
 */
namespace Allevik.Scoms.Shared.Components.Dialog
{
    public enum PanelPosition
    {
        Left,
        Right
    }
}
