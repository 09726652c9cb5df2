/*
 * Declares async calls that link users to tenant roles and list those links by role or by user
 * within a tenant.
 */
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;

namespace CYRODEX.Client.Interface.Auth;

public interface ITenantRolesUserClient
{
    /// <summary>
    /// Adding takes a list of links, while removal takes one user and role id pair.
    /// </summary>
    Task<Response> AddUserToRoleAsync(List<TenantUserRolesDto> tenantUserRoles);
    Task<Response> RemoveUserFromRoleAsync(Guid userId, Guid roleId);
    Task<List<TenantUserRolesDto>> GetTenantRoleUsersAsync(Guid tenantId, Guid roleId);
    Task<List<TenantUserRolesDto>> GetTenantUserRolesAsync(Guid tenantId, Guid userId);
}
