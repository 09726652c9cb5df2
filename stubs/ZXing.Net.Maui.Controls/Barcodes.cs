// Stand-in for the ZXing.Net.Maui package, which is not served here: barcode formats, reader
// options and the results a detection hands over.
namespace ZXing.Net.Maui;

[Flags]
public enum BarcodeFormat
{
    Code128 = 16,
    Ean13 = 128,
    QrCode = 2048
}

public class BarcodeReaderOptions
{
    public BarcodeFormat Formats { get; set; } = BarcodeFormat.Code128 | BarcodeFormat.Ean13 | BarcodeFormat.QrCode;

    public bool AutoRotate { get; set; }

    public bool Multiple { get; set; }
}

public class BarcodeResult
{
    public BarcodeResult(string value, BarcodeFormat format)
    {
        Value = value;
        Format = format;
    }

    public string Value { get; }

    public BarcodeFormat Format { get; }
}

public class BarcodeDetectionEventArgs : EventArgs
{
    public BarcodeDetectionEventArgs(BarcodeResult[] results)
    {
        Results = results;
    }

    public BarcodeResult[] Results { get; }
}
