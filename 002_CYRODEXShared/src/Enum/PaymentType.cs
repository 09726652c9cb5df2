/*
 * Payment kinds with None as 0; three carry Description labels.
 */
using System.ComponentModel;

namespace CYRODEX.Shared.Enum
{
    public enum PaymentType
    {
        None = 0,
        Cash = 1,
        [Description("Credit Card")]
        CreditCard = 2,
        [Description("Debit Card")]
        DebitCard = 3,
        [Description("Bank Account")]
        Bank = 4,
        EPayment = 5,
        /// <summary>
        /// CASH (6) is a separate value from Cash (1).
        /// </summary>
        CASH = 6
    }
}
