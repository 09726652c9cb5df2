/*
 * A return against purchase MasterId, with user, year and office ids, remarks, and returned
 * quantities per line keyed by DetailId.
 */
namespace CYRODEX.Shared.ScomsInventory;

public class DtoForPurchaseReturn
{
    public int MasterId { get; set; }
    public int CreatedBy { get; set; }
    public int LastUpdatedBy { get; set; }
    public int FYearId { get; set; }
    public int VOfficeId { get; set; }
    public List<DtoForPurchaseReturnDetail> PurchaseReturnDetails { get; set; }
    public string Remarks { get; set; }
}
