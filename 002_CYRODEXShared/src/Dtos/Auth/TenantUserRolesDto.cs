/*
 * Links one user to one role in one tenant, all by Guid, with an active flag, created and updated
 * dates and users, and display fields for the role name and the user's names and email.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class TenantUserRolesDto
{
    public System.Guid RoleId { get; set; }
    public System.Guid UserId { get; set; }
    public System.Guid TenantId { get; set; }
    public DateTime CreatedDate { get; set; }
    public Guid CreatedBy { get; set; }
    public DateTime UpdatedDate { get; set; }
    public Guid UpdatedBy { get; set; }
    public bool IsActive { get; set; }
    public string RoleName { get; set; }
    public string UserDisplayName { get; set; }
    public string UserName { get; set; }
    public string EmailAddress { get; set; }
}
