namespace Allevik.Scoms.Shared.Dtos
{
    public class PaymentQrResponseDto
    {
        public string QrString { get; set; }
        /// <summary>
        /// Base64String lets the image be embedded directly in a page or PDF without a separate
        /// file request.
        /// </summary>
        public string Base64String { get; set; } // QR image as base64
    }
}
