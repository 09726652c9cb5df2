/*
 * Builds a payment QR code response from the given DTO, synchronously.
 */
using CYRODEX.Shared.Payment;
using Allevik.Scoms.Shared.Dtos;

namespace Allevik.Scoms.Shared.Interface
{
    public interface IPaymentQrGenerator
    {
        PaymentQrResponseDto GenerateQrCode(PaymentQrGeneratorDto paymentQrGeneratorDto);
    }
}
