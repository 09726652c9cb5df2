namespace CYRODEX.Shared.Dtos.Auth;

public class OnBehalfOfUser
{
    public int RequesterId { get; set; }
    public int ToUserId { get; set; }
    public int TenantId { get; set; }
}
