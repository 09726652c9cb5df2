/*
 * Holds app-wide mobile settings as mutable static properties shared across the process; only
 * ApiUrls starts with an instance, and the rest start at their defaults.
 */
using Allevik.Scoms.Mobile.Enum;

namespace Allevik.Scoms.Mobile.Config
{
    public static class ScomsMobileConfig
    {
        public static List<string> DefaultTenantRole { get; set; }
        public static bool EnableParentProfileEditForMobile { get; set; }
        public static MobileUserType MobileUserType { get; set; }
        public static bool EnableDynamicBackground { get; set; }
        public static ApiUrls ApiUrls { get; set; } = new();
        public static Allevik.Scoms.Shared.ColorSettings AppColors { get; set; }
    }
}
