/*
 * Declares the app's launcher activity, which starts with the splash theme and runs on the MAUI
 * activity base.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Allevik.Scoms.Mobile
{
    /// <summary>
    /// The listed changes, such as rotation or density, go to the running activity instead of
    /// restarting it.
    /// </summary>
    [Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
    public class MainActivity : MauiAppCompatActivity
    {
    }
}
