/*
 * An empty class: no properties, so an instance carries nothing.
 */
namespace CYRODEX.Shared.Tenant;

public class DtoForCollectionHistoryRequest
{
}
