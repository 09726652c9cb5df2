/*
 * Builds a payment QR string from a base string and payer details, and checks the resulting text
 * and that the image is a PNG data URL.
 */
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Tests;

public class PaymentQrGeneratorTests
{
    [Fact]
    public void ReplacesTheBaseCrcAddsPayerFieldsAndRendersPng()
    {
        var result = new PaymentQrGenerator().GenerateQrCode(new PaymentQrGeneratorDto
        {
            BaseQrString = "000201010211" + "6304ABCD",
            StoreName = "Ram Store",
            Address = "Kathmandu",
            PaymentString = "PAY01",
            TerminalName = "Hari",
            TerminalId = "42"
        });

        // The base's trailing 6304ABCD is dropped and fields are appended as two-digit tag,
        // two-digit length and value, for example 5909 before the nine-character store name. The
        // string then ends with 6304 and a fresh four-character checksum.
        Assert.Equal("0002010102115909Ram Store6009Kathmandu62230505PAY010604Hari07024263045691", result.QrString);
        Assert.StartsWith("data:image/png;base64,", result.Base64String);
        var png = Convert.FromBase64String(result.Base64String["data:image/png;base64,".Length..]);
        // These four bytes begin the PNG signature.
        Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, png[..4]);
    }
}
