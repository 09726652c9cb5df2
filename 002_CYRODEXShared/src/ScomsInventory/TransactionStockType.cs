/*
 * Stock transaction kinds, numbered implicitly from Sales at 0 to Out at 3.
 */
namespace CYRODEX.Shared.ScomsInventory;

public enum TransactionStockType
{
    Sales,
    Inventory,
    InternalIssues,
    Out
}
