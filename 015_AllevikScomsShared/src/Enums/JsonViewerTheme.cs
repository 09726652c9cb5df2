/*
 * Color theme for a JSON viewer: Light (0, the default) or Dark (1).
 */
namespace Allevik.Scoms.Shared.Enums
{
    public enum JsonViewerTheme
    {
        Light,
        Dark
    }
}
