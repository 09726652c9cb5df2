/*
 * One row of a transaction summary grid: a Guid id, the date as text, reference, type and actor
 * names, debit, credit and balance amounts, remarks and a TotalCount.
 */
namespace CYRODEX.Shared.Trade.Dtos.Products.Reports;

public class DtoForTransactionSummaryGrid
{
    public Guid Id { get; set; }
    public int TotalCount { get; set; }
    public string TransactionDate { get; set; }
    public string RefName { get; set; }
    public string TransactionType { get; set; }
    public string TransactionByName { get; set; }
    public decimal DebitAmount { get; set; }
    public decimal CreditAmount { get; set; }
    public decimal Balance { get; set; }
    public string Remarks { get; set; }
}
