/*
 * Pairs a tenant's string id with its display name.
 */
namespace CYRODEX.Shared.Tenant;

public class DtoForTenantInfo
{
    public string TenantId { get; set; }
    public string TenantName { get; set; }
}
