/*
 * Notification categories, None as default 0, then Billing 1 through FeePayment 10.
 */
namespace CYRODEX.Shared.Enum
{
    public enum NotificationTypes
    {
        None = 0,
        Billing = 1,
        Notice = 2,
        Attendance = 3,
        Homework = 4,
        Result = 5,
        Activity = 6,
        Schedule = 7,
        Ticket = 8,
        BulkInvoiceGeneration = 9,
        FeePayment = 10
    }
}
