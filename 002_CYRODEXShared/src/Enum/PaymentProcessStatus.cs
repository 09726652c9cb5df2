/*
 * Payment processing states 1 to 10; zero, the default, has no name.
 */
namespace CYRODEX.Shared.Enum;

public enum PaymentProcessStatus
{
    InProgress = 1,
    Pending = 2,
    Complete = 3,
    Refunded = 4,
    Expired = 5,
    Confirmed = 6,
    Error = 7,
    Failed = 8,
    Initiated = 9,
    PartiallyRefunded = 10
}
