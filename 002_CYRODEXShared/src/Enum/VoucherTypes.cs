/*
 * Voucher kinds with All as 0, then Opening 1 through BulkAccountingEntries 9.
 */
namespace CYRODEX.Shared.Enum
{
    public enum VoucherTypes
    {
        All = 0,
        Opening = 1,
        Journal = 2,
        Payment = 3,
        Receipt = 4,
        Sales = 5,
        Purchase = 6,
        DebitNote =7,
        CreditNote = 8,
        BulkAccountingEntries = 9
    }
}
