/*
 * Keys for sorting transaction summaries, RefName at 0 through Remarks at 7.
 */
namespace CYRODEX.Shared.Trade.Pms;

public enum TransactionSummarySortBy
{
    RefName,
    TransactionDate,
    TransactionType,
    TransactionBy,
    DrAmt,
    CrAmt,
    Balance,
    Remarks
}
