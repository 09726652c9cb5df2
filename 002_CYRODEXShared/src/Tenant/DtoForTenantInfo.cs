namespace CYRODEX.Shared.Tenant;

public class DtoForTenantInfo
{
    public int TenantId { get; set; }
    public string TenantName { get; set; }
}
