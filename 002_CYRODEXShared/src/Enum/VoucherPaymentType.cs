/*
 * Voucher payment modes: Cash 1, Bank 2, Cheque 3; zero unnamed.
 */
namespace CYRODEX.Shared.Enum
{
    public enum VoucherPaymentType
    {
        Cash = 1,
        Bank = 2,
        Cheque = 3
    }
}
