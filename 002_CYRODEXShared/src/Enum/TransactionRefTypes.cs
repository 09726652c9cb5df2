/*
 * Reference kinds: Member 1, Vendor 2, FiscalSubLedger 3; zero unnamed.
 */
namespace CYRODEX.Shared.Enum
{
    public enum TransactionRefTypes
    {
        Member = 1,
        Vendor = 2,
        FiscalSubLedger = 3
    }
}
