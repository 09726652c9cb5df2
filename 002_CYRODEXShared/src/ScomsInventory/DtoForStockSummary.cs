/*
 * One item's stock summary row: code and name, then quantity and value pairs for opening,
 * purchase, issue, sales and net stock, all stored as given rather than computed here.
 */
namespace CYRODEX.Shared.ScomsInventory;

public class DtoForStockSummary
{
    public string Code { get; set; }
    public string Items { get; set; }
    public decimal OpeningStock { get; set; }
    public decimal OpeningValue { get; set; }
    public decimal PurchaseQty { get; set; }
    public decimal PurchaseAmt { get; set; }
    public decimal IssueQty { get; set; }
    public decimal IssueAmt { get; set; }
    public decimal SalesQty { get; set; }
    public decimal SalesAmt { get; set; }
    public decimal NetStock { get; set; }
    public decimal NetValue { get; set; }
}
