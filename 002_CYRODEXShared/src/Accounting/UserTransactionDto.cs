/*
 * One transaction line for a user: its CashClosingReferenceType, DrAmount and CrAmount, a
 * Reference string and a Ledger name.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Accounting;

public class UserTransactionDto
{
    public CashClosingReferenceType CashClosingReferenceType { get; set; }
    public decimal DrAmount { get; set; }
    public decimal CrAmount { get; set; }
    public string Reference { get; set; }
    public string Ledger { get; set; }
}
