/*
 * No is 0, so an unset value reads as not posted.
 */
namespace CYRODEX.Shared.Enum
{
    public enum VoucherPosted
    {
        No = 0,
        Yes = 1,
    }
}
