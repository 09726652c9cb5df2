/*
 * Names a sale by MasterId, along with the PrintedBy text for a print.
 */
namespace CYRODEX.Shared.ScomsInventory;

public class DtoForSalesPrint
{
    public int MasterId { get; set; }
    public string PrintedBy { get; set; }
}
