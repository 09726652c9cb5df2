/*
 * Declares a class with no properties; an instance carries no data.
 */
namespace CYRODEX.Shared.Tenant;

public class DtoForCollectionHistory
{
}
