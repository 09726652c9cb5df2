/*
 * Channels 1 to 3; OnlinePaymentProvider numbers the same names one higher.
 */
namespace CYRODEX.Shared.Enum
{
    public enum PaymentChannel
    {
        Khalti = 1,
        eSewa = 2,
        HamroPay = 3
    }
}
