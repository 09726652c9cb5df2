/*
 * Result ledger layouts numbered 0 to 5; only the first two carry Description display text.
 */
using System.ComponentModel;

namespace Allevik.Scoms.Shared.Enums
{
    public enum ResultLedgerType
    {
        [Description("Marks Ledger")]
        MarksLedger,
        [Description("Grade Ledger")]
        GradeLedger,
        Total,
        FinalTheoryOnly,
        Detail,
        Everest
    }
}
