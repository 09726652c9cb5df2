using System.ComponentModel;

namespace CYRODEX.Shared.Enum
{
    /// <summary>
    /// B and P are shown as Invoice and Receipt; Ir and Rr are their reverse entries.
    /// </summary>
    public enum IntimationType
    {
        [Description("Invoice")]
        B = 1,
        [Description("Receipt")]
        P = 2,

        [Description("Invoice Reverse")]
        Ir = 3,
        [Description("Receipt Reverse")]
        Rr = 4,
        InvoiceDueBill = 5
    }
}
