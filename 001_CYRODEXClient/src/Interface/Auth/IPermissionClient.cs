/*
 * Declares async calls that read and save a role's permissions, fetch one user's permissions, and
 * clear that user's permissions cache, each scoped by tenant and product.
 */
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;

namespace CYRODEX.Client.Interface.Auth;

public interface IPermissionClient
{
    /// <summary>
    /// officeId defaults to 0 when omitted, as it also does on the two user calls below.
    /// </summary>
    Task<DtoForPermissions> GetRolePermissionsAsync(string roleId, string tenantId, Guid productId, int officeId = 0);
    Task<Response> SaveRolePermissionsAsync(DtoForPermissions userPermissions);
    Task<List<OfficeApplicationsPermission>> GetUserPermissionsAsync(string userId, string tenantId, Guid productId, int officeId = 0);
    Task<Response> ClearUserPermissionsCacheAsync(string userId, string tenantId, Guid productId, int officeId = 0);
}
