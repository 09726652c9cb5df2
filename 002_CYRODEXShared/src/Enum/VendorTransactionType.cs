/*
 * Ledger is 0, the default; the other kinds run 1 to 5.
 */
namespace CYRODEX.Shared.Enum
{
    public enum VendorTransactionType
    {
        Ledger = 0,
        PurchaseSale = 1,
        Purchase = 2, 
        Performa = 3,
        Sales = 4,
        Summary = 5
    }
}
