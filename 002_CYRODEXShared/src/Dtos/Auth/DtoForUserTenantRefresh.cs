/*
 * Carries a user id and refresh token together with a tenant Guid.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class DtoForUserTenantRefresh
{
    public string UserId { get; set; }
    public string RefreshToken { get; set; }
    public Guid TenantId { get; set; }
}
