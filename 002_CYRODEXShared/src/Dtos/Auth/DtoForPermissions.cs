/*
 * Groups per-office permissions for one tenant and one role, with both ids given as strings.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class DtoForPermissions
{
    public List<DtoForOfficePermission> OfficePermissions { get; set; }
    public string TenantId { get; set; }
    public string RoleId { get; set; }
}
