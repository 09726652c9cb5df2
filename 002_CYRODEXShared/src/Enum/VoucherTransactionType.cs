/*
 * Voucher transaction kinds 1 to 4: Payment, Receipt, Income, Expenses.
 */
namespace CYRODEX.Shared.Enum
{
    public enum VoucherTransactionType
    {
        Payment = 1,
        Receipt = 2,
        Income = 3,
        Expenses = 4
    }
}
