/*
 * Two directions: Deposit as 1, Withdraw as 2; zero unnamed.
 */
namespace CYRODEX.Shared.Enum
{
    public enum TransactionStatus
    {
        Deposit = 1,
        Withdraw = 2

    }
}
