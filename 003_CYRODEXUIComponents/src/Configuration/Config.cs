/*
 * Holds the theme color strings, shared through one static, replaceable Config instance.
 */
namespace CYRODEX.UI.Components.Configuration
{
    public static class UiConfig
    {
        public static Config Color { get; set; } = new Config();
    }

    public class Config
    {
        public string ThemeColor { get; set; } = "#dc1a22";
        public string LightThemeColor { get; set; } = "#ffcbcd";
    }
}
