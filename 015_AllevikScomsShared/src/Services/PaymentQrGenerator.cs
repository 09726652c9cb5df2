using QRCoder;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Interface;

namespace Allevik.Scoms.Shared.Services;

/// <summary>
/// Builds a merchant payment QR (EMV tag-length-value text) from the gateway's base QR: the store
/// name and address, then the payment reference, the payer's name and id in the additional data
/// field, closed with a fresh CRC. The image comes back as a PNG data URL.
/// </summary>
public class PaymentQrGenerator : IPaymentQrGenerator
{
    private const string CrcTag = "6304";

    public PaymentQrResponseDto GenerateQrCode(PaymentQrGeneratorDto paymentQrGeneratorDto)
    {
        var baseQr = paymentQrGeneratorDto.BaseQrString ?? string.Empty;
        // The base QR may already end with its own CRC field, which no longer fits once fields are added.
        var crcIndex = baseQr.LastIndexOf(CrcTag, StringComparison.Ordinal);
        if (crcIndex >= 0 && crcIndex == baseQr.Length - 8) baseQr = baseQr[..crcIndex];

        var additionalData = Field("05", paymentQrGeneratorDto.PaymentString)
                             + Field("06", paymentQrGeneratorDto.TerminalName)
                             + Field("07", paymentQrGeneratorDto.TerminalId);
        var payload = baseQr
                      + Field("59", paymentQrGeneratorDto.StoreName)
                      + Field("60", paymentQrGeneratorDto.Address)
                      + Field("62", additionalData)
                      + CrcTag;
        var qrString = payload + Crc16(payload).ToString("X4");

        using var generator = new QRCodeGenerator();
        using var data = generator.CreateQrCode(qrString, QRCodeGenerator.ECCLevel.M);
        var png = new PngByteQRCode(data).GetGraphic(10);

        return new PaymentQrResponseDto
        {
            QrString = qrString,
            Base64String = "data:image/png;base64," + Convert.ToBase64String(png)
        };
    }

    private static string Field(string tag, string? value)
    {
        if (string.IsNullOrEmpty(value)) return string.Empty;
        if (value.Length > 99) value = value[..99];
        return tag + value.Length.ToString("D2") + value;
    }

    /// <summary>
    /// CRC-16/CCITT-FALSE (polynomial 0x1021, start 0xFFFF) over the text, as EMV QR codes use.
    /// </summary>
    private static ushort Crc16(string text)
    {
        ushort crc = 0xFFFF;
        foreach (var b in System.Text.Encoding.UTF8.GetBytes(text))
        {
            crc ^= (ushort)(b << 8);
            for (var i = 0; i < 8; i++)
            {
                crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
            }
        }
        return crc;
    }
}
