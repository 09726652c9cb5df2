namespace CYRODEX.Shared.Dtos.Auth;

public class DtoForUserTenants
{
    public int TenantId { get; set; }
}
