/*
 * One unit row: id, name and code.
 */
namespace CYRODEX.Shared.ScomsInventory;

public class DtoForUnitTable
{
    public int UnitId { get; set; }
    public string UnitName { get; set; }
    public string UnitCode { get; set; }
}
