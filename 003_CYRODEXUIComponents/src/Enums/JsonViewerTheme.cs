/*
 * Two JSON viewer themes, Light and Dark; Light is the zero default.
 */
namespace CYRODEX.UI.Components.Enums
{
    public enum JsonViewerTheme
    {
        Light,
        Dark
    }
}
