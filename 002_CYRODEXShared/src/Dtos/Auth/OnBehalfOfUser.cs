/*
 * Names a requester acting for another user, ToUserId, within a tenant; all three are strings.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class OnBehalfOfUser
{
    public string RequesterId { get; set; }
    public string ToUserId { get; set; }
    public string TenantId { get; set; }
}
