/*
 * Three text styles; as a plain enum, Bold and Italic cannot combine.
 */
namespace CYRODEX.UI.Components.Enums
{
    public enum TextStyle
    {
        Normal,
        Bold,
        Italic
    }
}
