/*
 * Lists three button kinds, Button, Submit and Reset; Button is the zero default.
 */
namespace CYRODEX.UI.Components.Components.Button
{
    public enum ButtonType
    {
        Button,
        Submit,
        Reset
    }
}
