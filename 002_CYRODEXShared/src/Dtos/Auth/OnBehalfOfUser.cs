namespace CYRODEX.Shared.Dtos.Auth;

public class OnBehalfOfUser
{
    public string RequesterId { get; set; }
    public int? ToUserId { get; set; }
    public string TenantId { get; set; }
}
