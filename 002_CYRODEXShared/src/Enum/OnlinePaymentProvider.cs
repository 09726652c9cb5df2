/*
 * None is the default 0; the gateways count from 1.
 */
namespace CYRODEX.Shared.Enum;

public enum OnlinePaymentProvider
{
    None = 0,
    ConnectIIps = 1,
    Khalti = 2,
    eSewa = 3,
    HamroPay = 4
}
