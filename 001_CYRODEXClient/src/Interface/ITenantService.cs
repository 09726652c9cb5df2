/*
 * Contract for reading the current tenant id, which may be null.
 */
namespace CYRODEX.Client.Interface;

public interface ITenantService
{
    Task<string?> GetTenantIdAsync();
}
