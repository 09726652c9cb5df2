namespace CYRODEX.Shared.ScomsInventory;

public class ApiResponse
{
}
