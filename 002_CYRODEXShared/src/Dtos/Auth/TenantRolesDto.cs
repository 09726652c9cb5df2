/*
 * Describes a role within a tenant and an office: a Guid RoleId beside an int Id, a name, key,
 * parent id and publish mode, an active flag, and created and updated dates and users.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class TenantRolesDto
{
    public bool IsActive { get; set; }
    public Guid RoleId { get; set; }
    public int Id { get; set; }
    public string Key { get; set; }
    public int OfficeId { get; set; }
    public string PublishMode { get; set; }
    public int ParentId { get; set; }
    public string RoleName { get; set; }
    public Guid TenantId { get; set; }
    public DateTime UpdatedDate { get; set; }
    public Guid UpdatedBy { get; set; }
    public DateTime CreatedDate { get; set; }
    public Guid CreatedBy { get; set; }
    /// <summary>
    /// TenantUserRoles lists the user-role links for this role and is null until assigned.
    /// </summary>
    public List<TenantUserRolesDto> TenantUserRoles { get; set; }
}
