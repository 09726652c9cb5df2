/*
 * Renewal periods from Quarterly (0) to Yearly (3); two carry spaced Description labels.
 */
using System.ComponentModel;

namespace Allevik.Scoms.Shared.Enums
{
    public enum AppRenewType
    {
        Quarterly,
        [Description("Half Yearly")]
        HalfYearly,
        [Description("Nine Months")]
        NineMonths,
        Yearly,
    }
}
