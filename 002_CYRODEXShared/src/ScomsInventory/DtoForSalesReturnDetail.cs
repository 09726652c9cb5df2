/*
 * Names one sales line by DetailId and the quantity returned from it.
 */
namespace CYRODEX.Shared.ScomsInventory;

public class DtoForSalesReturnDetail
{
    public int DetailId { get; set; }
    public decimal ReturnedQuantity { get; set; }
}
