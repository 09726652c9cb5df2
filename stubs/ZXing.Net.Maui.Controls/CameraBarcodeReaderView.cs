// Stand-in for the ZXing.Net.Maui.Controls package, which is not served here: there is no camera,
// so the view decodes nothing itself; a caller reports what a camera would have read through
// RaiseBarcodesDetected, and the view passes on the codes its options accept while detecting.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace ZXing.Net.Maui.Controls;

public class CameraBarcodeReaderView : View
{
    public static readonly BindableProperty OptionsProperty =
        BindableProperty.Create(nameof(Options), typeof(BarcodeReaderOptions), typeof(CameraBarcodeReaderView), defaultValueCreator: _ => new BarcodeReaderOptions());

    public static readonly BindableProperty IsDetectingProperty =
        BindableProperty.Create(nameof(IsDetecting), typeof(bool), typeof(CameraBarcodeReaderView), true);

    public static readonly BindableProperty IsTorchOnProperty =
        BindableProperty.Create(nameof(IsTorchOn), typeof(bool), typeof(CameraBarcodeReaderView), false);

    public event EventHandler<BarcodeDetectionEventArgs>? BarcodesDetected;

    public BarcodeReaderOptions Options
    {
        get => (BarcodeReaderOptions)GetValue(OptionsProperty);
        set => SetValue(OptionsProperty, value);
    }

    public bool IsDetecting
    {
        get => (bool)GetValue(IsDetectingProperty);
        set => SetValue(IsDetectingProperty, value);
    }

    public bool IsTorchOn
    {
        get => (bool)GetValue(IsTorchOnProperty);
        set => SetValue(IsTorchOnProperty, value);
    }

    public void RaiseBarcodesDetected(params BarcodeResult[] results)
    {
        if (!IsDetecting)
            return;

        var read = results.Where(r => (Options.Formats & r.Format) != 0).ToArray();
        if (read.Length == 0)
            return;

        if (!Options.Multiple)
            read = read.Take(1).ToArray();

        BarcodesDetected?.Invoke(this, new BarcodeDetectionEventArgs(read));
    }
}

public static class AppHostBuilderExtensions
{
    public static MauiAppBuilder UseBarcodeReader(this MauiAppBuilder builder) => builder;
}
