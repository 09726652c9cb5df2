/*
 * Subscription payment states fixed at 1–5, where CompletedWithoutBilling carries a Description
 * label.
 */
using System.ComponentModel;

namespace CYRODEX.Shared.ScomsInventory;
public enum SubscriptionPaymentStatus
{
    Pending = 1,
    Completed = 2,
    [Description("Completed Without Billing")]
    CompletedWithoutBilling=3,
    Cancelled=4,
    Due = 5
}
