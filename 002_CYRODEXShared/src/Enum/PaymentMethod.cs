/*
 * None is 0; Cash, Cheque and Online take 1 to 3.
 */
namespace CYRODEX.Shared.Enum;

public enum PaymentMethod
{
    None = 0,
    Cash = 1,
    Cheque = 2,
    Online = 3
}
