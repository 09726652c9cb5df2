namespace CYRODEX.Shared.Trade.Dtos.Products.Reports;

public class DtoForTransactionSummaryGrid
{
    public Guid Id { get; set; }
    public int TotalCount { get; set; }
    public string TransactionDate { get; set; }
    public string RefName { get; set; }
}
