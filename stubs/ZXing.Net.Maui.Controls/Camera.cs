// Stand-in for the device's camera in front of ZXing's reader view: there is no camera here, so a tester shows
// it a code (the host stand-in's POST /camera/barcode). As on a device, the reader view on the page shown on top
// of the app's window reads it while it is detecting.
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace ZXing.Net.Maui.Controls;

public static class Camera
{
    /// <summary>Shows the camera a code; false when the page on top holds no reader view that is detecting.</summary>
    public static bool Show(BarcodeResult code)
    {
        var window = Application.Current?.Windows.FirstOrDefault()?.Page;
        var shown = window?.Navigation.ModalStack.LastOrDefault() ?? window;
        var reader = shown?.GetVisualTreeDescendants().OfType<CameraBarcodeReaderView>().FirstOrDefault(r => r.IsDetecting);
        reader?.RaiseBarcodesDetected(code);
        return reader != null;
    }
}
