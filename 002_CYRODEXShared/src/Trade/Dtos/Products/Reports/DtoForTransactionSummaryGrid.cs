namespace CYRODEX.Shared.Trade.Dtos.Products.Reports;

public class DtoForTransactionSummaryGrid
{
    public int Id { get; set; }
}
