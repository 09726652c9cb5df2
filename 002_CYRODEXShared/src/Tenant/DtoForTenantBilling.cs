/*
 * Declares an empty class that carries no data.
 */
namespace CYRODEX.Shared.Tenant;

public class DtoForTenantBilling
{
}
