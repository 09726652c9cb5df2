/*
 * Lists the RolesOfUser values held by one user name within one tenant.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class DtoForUserRoles
{
    public string UserName { get; set; }
    public string TenantId { get; set; }
    public List<CYRODEX.Shared.Enum.RolesOfUser> UserRoles { get; set; }
}
