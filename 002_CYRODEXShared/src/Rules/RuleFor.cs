/*
 * Selects what a rule is for: CashReceipt at 1, InvoiceGeneration at 2.
 */
namespace CYRODEX.Shared.Rules
{
    public enum RuleFor
    {
        CashReceipt=1,
        InvoiceGeneration,
    }
}
