/*
 * Declares a class with no properties, so instances hold nothing.
 */
namespace CYRODEX.Shared.Tenant;

public class DtoForTenantEstimate
{
}
