/*
 * Input for building a payment QR: a base QR string, store, terminal and address details, and a
 * payment string, all held as text.
 */
namespace Allevik.Scoms.Shared.Dtos
{
    public class PaymentQrGeneratorDto
    {
        public string BaseQrString { get; set; }
        public string StoreName { get; set; }
        public string TerminalId { get; set; }
        public string TerminalName { get; set; }
        public string Address { get; set; }
        public string PaymentString { get; set; }
    }
}
