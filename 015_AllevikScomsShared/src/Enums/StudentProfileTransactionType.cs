/*
 * Choices for a student profile's transactions, numbered 0 to 4; the last three carry Description
 * text for display.
 */
using System.ComponentModel;

namespace Allevik.Scoms.Shared.Enums;

public enum StudentProfileTransactionType
{
    Transactions,
    Statements,
    [Description("Discount Report")]
    DiscountReport,
    [Description("Online Payments")]
    OnlinePayments,
    [Description("External Statements")]
    ExternalStatements
}
