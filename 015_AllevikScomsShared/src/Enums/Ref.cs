/*
 * Reference kinds numbered 1 to 8; the four short members carry Descriptions (Receipt, Invoice and
 * their reverses) as display text, the rest carry none.
 */
using System.ComponentModel;

namespace Allevik.Scoms.Shared.Enums
{
    public enum Ref
    {
        [Description("Receipt")]
        P = 1,
        [Description("Invoice")]
        B,
        [Description("Receipt Reverse")]
        Rr,
        [Description("Invoice Reverse")]
        Ir,
        Admission,
        CashReceipt,
        OtherIntimation,
        StudentAdmission
    }
}
