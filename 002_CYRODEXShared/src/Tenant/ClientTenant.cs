namespace CYRODEX.Shared.Tenant;

/// <summary>
/// Tenant scope that the school DTOs carry: the tenant, office and year a row belongs to and who
/// wrote it.
/// </summary>
public class ClientTenant
{
    public string? TenantId { get; set; }
    public short OfficeId { get; set; }
    public short YearId { get; set; }
    public int CreatedBy { get; set; }
}
