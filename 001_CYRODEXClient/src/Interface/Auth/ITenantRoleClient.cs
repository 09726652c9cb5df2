/*
 * Declares async calls to read one tenant role by its id or all roles of a tenant, and to create,
 * update or delete a role.
 */
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;

namespace CYRODEX.Client.Interface.Auth;

public interface ITenantRoleClient
{
    Task<TenantRolesDto> GetTenantRoleAsync(Guid roleId);
    Task<List<TenantRolesDto>> GetTenantRolesAsync(Guid tenantId);
    Task<Response> CreateTenantRoleAsync(TenantRolesDto tenantRole);
    Task<Response> UpdateTenantRoleAsync(TenantRolesDto tenantRole);
    Task<Response> DeleteTenantRoleAsync(Guid roleId);
}
