/*
 * Subscription payment methods, OnlineQr at 0, where only two carry Description labels.
 */
using System.ComponentModel;

namespace CYRODEX.Shared.ScomsInventory;
public enum SubscriptionPaymentMethod
{
    [Description("Online Qr")]
    OnlineQr,
    [Description("Bank Transfer")]
    BankTransfer,
    BankDeposit,
    ConnectIps
}
