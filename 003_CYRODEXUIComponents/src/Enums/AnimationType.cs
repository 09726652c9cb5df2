/*
 * Names two animation styles, Pulse and Wave; Pulse is the zero default.
 */
namespace CYRODEX.UI.Components.Enums
{
    public enum AnimationType
    {
        Pulse,
        Wave
    }
}
