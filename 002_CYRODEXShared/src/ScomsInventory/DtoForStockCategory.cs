/*
 * Declares a class with no properties, so instances carry no data.
 */
namespace CYRODEX.Shared.ScomsInventory;

public class DtoForStockCategory
{
}
