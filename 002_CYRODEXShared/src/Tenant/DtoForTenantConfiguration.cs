/*
 * An empty class with no members to set or read.
 */
namespace CYRODEX.Shared.Tenant;

public class DtoForTenantConfiguration
{
}
