/*
 * Unpaid is 0, so the default value is Unpaid.
 */
namespace CYRODEX.Shared.Enum;

public enum PaymentStatus
{
    Unpaid =0,
    Paid = 1,
    PartiallyPaid = 2
}
