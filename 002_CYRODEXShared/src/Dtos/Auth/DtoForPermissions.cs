namespace CYRODEX.Shared.Dtos.Auth;

public class DtoForPermissions
{
    public List<OfficeApplicationsPermission> OfficePermissions { get; set; }
    public string TenantId { get; set; }
    public string RoleId { get; set; }
}
