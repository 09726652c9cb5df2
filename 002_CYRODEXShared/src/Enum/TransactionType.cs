/*
 * Transaction kinds 1 to 4; McbwoD (3) and McbWithoutDiscount (4) differ.
 */
namespace CYRODEX.Shared.Enum
{
    public enum TransactionType
    {
        Cash = 1,
        Credit = 2,
        McbwoD = 3,
        McbWithoutDiscount = 4
    }
}
