namespace CYRODEX.Shared.Dtos.Auth;

public class DtoForUserRoles
{
    public string UserName { get; set; }
    public int TenantId { get; set; }
    public string UserRoles { get; set; }
}
