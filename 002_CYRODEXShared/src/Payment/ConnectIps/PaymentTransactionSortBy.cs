/*
 * Sort columns for a payment transaction list; SaveDate is 0 and so the default, and
 * CreatedDateTime is 10.
 */
namespace CYRODEX.Shared.Payment.ConnectIps
{
    public enum PaymentTransactionSortBy
    {
        SaveDate = 0,
        Time = 1,
        TransactionId = 2,
        StudentName = 3,
        Amount = 4,
        PaymentStatus = 5,
        Remarks = 6,
        ParentName = 7,
        ClassName = 8,
        EntityName = 9,
        CreatedDateTime = 10
    }
}
