/*
 * The three kinds of button, numbered 0 to 2 in declared order.
 */
namespace Allevik.Scoms.Shared.Components.Button
{
    public enum ButtonType
    {
        Button,
        Submit,
        Reset
    }
}
