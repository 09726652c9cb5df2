using QRCoder;

namespace Allevik.Scoms.Shared.Services;

/// <summary>
/// Draws text (an id card's details) as a QR code for the printed cards.
/// </summary>
public static class QrCodeService
{
    /// <summary>
    /// The QR code of the text as a PNG, in base64.
    /// </summary>
    public static string GenerateQrCode(string text)
    {
        using var generator = new QRCodeGenerator();
        using var data = generator.CreateQrCode(text ?? string.Empty, QRCodeGenerator.ECCLevel.Q);
        return Convert.ToBase64String(new PngByteQRCode(data).GetGraphic(10));
    }
}
