/*
 * One tenant entry: a TenantId Guid, a ClientName and a LogoUrl.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class DtoForUserTenants
{
    public Guid TenantId { get; set; }
    public string ClientName { get; set; }
    public string LogoUrl { get; set; }
}
