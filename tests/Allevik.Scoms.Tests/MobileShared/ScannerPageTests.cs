/*
 * Builds a Scanner for EAN-13 and shows that scanning ignores other formats, completes with only
 * the first matching code of a batch and then turns detection off.
 */
using Allevik.Mobile.Shared.XamlPages.Scanner;
using Microsoft.Maui.Controls;
using ZXing.Net.Maui;
using ZXing.Net.Maui.Controls;

namespace Allevik.Scoms.Tests;

public class ScannerPageTests
{
    [Fact]
    public async Task ScanReturnsFirstCodeOfRequestedFormatAndStopsDetecting()
    {
        // Constructing an Application gives the page an Application.Current to run under.
        _ = new Application { MainPage = new ContentPage() };
        var page = new Scanner(BarcodeFormat.Ean13);
        var view = page.FindByName<CameraBarcodeReaderView>("CameraBarcodeReaderView");

        var scan = page.StartScanningAsync();
        view.RaiseBarcodesDetected(new BarcodeResult("not-asked-for", BarcodeFormat.QrCode));
        Assert.False(scan.IsCompleted);
        view.RaiseBarcodesDetected(new BarcodeResult("4006381333931", BarcodeFormat.Ean13), new BarcodeResult("4006381333948", BarcodeFormat.Ean13));

        // WaitAsync bounds the await, so a scan that never completes fails after five seconds
        // instead of hanging the run.
        Assert.Equal("4006381333931", Assert.Single(await scan.WaitAsync(TimeSpan.FromSeconds(5))).Value);
        Assert.False(view.IsDetecting);
    }
}
