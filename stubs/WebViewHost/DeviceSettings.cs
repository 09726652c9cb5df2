// Stand-in for the device under BlazorWebView: on a phone the platform answers the app's Essentials calls
// (AppInfo, DeviceInfo, Connectivity); here the host's "Device" settings do. Essentials takes an answering
// implementation only through its non-public SetCurrent, so that is called by reflection.
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;

namespace WebViewHost;

public static class DeviceSettings
{
    public static void Use(IConfiguration device)
    {
        SetCurrent(typeof(AppInfo), new HostAppInfo(device["AppName"], device["PackageName"]));
        SetCurrent(typeof(DeviceInfo), new HostDeviceInfo(DevicePlatform.Create(device["Platform"])));
        SetCurrent(typeof(Connectivity), new HostConnectivity(Enum.Parse<NetworkAccess>(device["NetworkAccess"])));
    }

    static void SetCurrent(Type essentials, object implementation) =>
        essentials.GetMethod("SetCurrent", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, [implementation]);
}

class HostAppInfo(string name, string packageName) : IAppInfo
{
    public string PackageName => packageName;
    public string Name => name;
    public Version Version => typeof(HostAppInfo).Assembly.GetName().Version;
    public string VersionString => Version.ToString();
    public string BuildString => Version.Build.ToString();
    /// <summary>
    /// ShowSettingsUI does nothing in this stub, while MAUI on a device opens the app's settings
    /// page.
    /// </summary>
    public void ShowSettingsUI() { }
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
}

class HostDeviceInfo(DevicePlatform platform) : IDeviceInfo
{
    public string Model => "Browser";
    public string Manufacturer => "Browser";
    public string Name => Environment.MachineName;
    public string VersionString => Version.ToString();
    public Version Version => Environment.OSVersion.Version;
    public DevicePlatform Platform => platform;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Virtual;
}

class HostConnectivity(NetworkAccess access) : IConnectivity
{
    public IEnumerable<ConnectionProfile> ConnectionProfiles => [ConnectionProfile.Ethernet];
    public NetworkAccess NetworkAccess => access;
    /// <summary>
    /// Handlers are dropped, so ConnectivityChanged never fires here, unlike MAUI, which raises it
    /// when the network changes.
    /// </summary>
    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
}
