namespace CYRODEX.Shared.ScomsInventory;

public class DtoForStockSummary
{
}
