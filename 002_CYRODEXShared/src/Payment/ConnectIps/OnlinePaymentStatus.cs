/*
 * Online payment states 1 to 10; Initialized (1) and Initiated (6) are separate values, as are
 * PartiallyCompleted and Completed.
 */
namespace CYRODEX.Shared.Payment.ConnectIps
{
    public enum OnlinePaymentStatus
    {
        Initialized = 1,
        Cancelled = 2,
        Failed = 3,
        PartiallyCompleted = 4, 
        Completed = 5,
        Initiated = 6,
        Papering = 7,
        PaymentValidationFailed = 8,
        Pending = 9,
        Refunded = 10
    }
}
