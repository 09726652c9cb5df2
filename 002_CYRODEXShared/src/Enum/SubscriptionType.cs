/*
 * Plans 1 to 10; PayAsYouGo is 1, so Monthly to Flat take 2 to 6.
 */
using System.ComponentModel;

namespace CYRODEX.Shared.Enum
{
    public enum SubscriptionType
    {
        [Description("Pay As You Go")]
        PayAsYouGo = 1,
        Monthly,
        Quarterly,
        [Description("Half Yearly")]
        HalfYearly,
        Yearly,
        Flat,
        Data = 7,
        FREEMIUM = 8,
        QualityMonth = 9,
        Trial = 10
    }
}
