/*
 * Declares no members, so an instance carries no data.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForTenantOffice
{
}
