/*
 * Shows a modal camera page that reads one barcode and returns it to an awaiting caller.
 * StartScanningAsync pushes the page and waits on a TaskCompletionSource, which the first
 * detection or the close button completes before the page is popped. Closing returns an empty
 * array.
 */
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.ApplicationModel;
using ZXing.Net.Maui;

namespace Allevik.Mobile.Shared.XamlPages.Scanner;

public partial class Scanner : ContentPage
{
    private TaskCompletionSource<BarcodeResult[]>? _scanTask;

    private BarcodeFormat Format { get; set; }

    public Scanner(BarcodeFormat? format = null)
    {
        InitializeComponent();

        // With no format given, it accepts QR, EAN-13 and Code 128.
        Format = format ?? (BarcodeFormat.QrCode | BarcodeFormat.Ean13 | BarcodeFormat.Code128);

        NavigationPage.SetHasNavigationBar(this, false);

        CameraBarcodeReaderView.BarcodesDetected += OnBarcodesDetected;
    }

    public async Task<BarcodeResult[]> StartScanningAsync()
    {
        _scanTask = new TaskCompletionSource<BarcodeResult[]>();

        await Application.Current?.MainPage?.Navigation.PushModalAsync(new NavigationPage(this));
        
        CameraBarcodeReaderView.Options = new BarcodeReaderOptions
        {
            Formats = Format,
            AutoRotate = true,
            Multiple = false
        };

        // Resumes only after OnBarcodesDetected or CloseScanner sets the result.
        return await _scanTask.Task;
    }

    private void OnBarcodesDetected(object? sender, BarcodeDetectionEventArgs e)
    {
        // Detection can fire repeatedly, so events after the task has completed are ignored.
        if (_scanTask?.Task is not { IsCompleted: false })
            return;
            
        // Stops the camera reporting further barcodes once a result is taken.
        CameraBarcodeReaderView.IsDetecting = false;
        _scanTask?.TrySetResult(e.Results);

        _ = Task.Run(async () =>
        {
            // Navigation must run on the UI thread.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Application.Current?.MainPage?.Navigation.PopModalAsync();
            }).ConfigureAwait(false);
        });
    }
    
    private void ToggleFlash(object? sender, EventArgs e)
    {
        CameraBarcodeReaderView.IsTorchOn = !CameraBarcodeReaderView.IsTorchOn;
        ToggleFlashButton.Text = CameraBarcodeReaderView.IsTorchOn ? "🔆" : "🔦";
    }

    private void CloseScanner(object? sender, EventArgs e)
    {
        // TrySetResult has no effect if a scan already completed the task.
        _scanTask?.TrySetResult(Array.Empty<BarcodeResult>());

        _ = Task.Run(async () =>
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Application.Current?.MainPage?.Navigation.PopModalAsync();
            }).ConfigureAwait(false);
        });
    }
}
