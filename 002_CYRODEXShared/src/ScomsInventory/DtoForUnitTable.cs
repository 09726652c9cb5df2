namespace CYRODEX.Shared.ScomsInventory;

public class DtoForUnitTable
{
}
