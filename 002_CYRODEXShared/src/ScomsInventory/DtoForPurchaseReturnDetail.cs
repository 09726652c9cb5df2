/*
 * Names one purchase line by DetailId and the quantity returned from it.
 */
namespace CYRODEX.Shared.ScomsInventory;

public class DtoForPurchaseReturnDetail
{
    public int DetailId { get; set; }
    public decimal ReturnedQuantity { get; set; }
}
