/*
 * Lists four alert kinds; Error is zero and so the default.
 */
namespace CYRODEX.UI.Components.Enums
{
    public enum AlertType
    {
        Error, Warning, Info, Success
    }
}
