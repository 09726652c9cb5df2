/*
 * Links a tenant user and staff id to year ids, an assets id and an office id.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForScomsUserOffice
{
    public string TenantId { get; set; }
    public int StaffId { get; set; }
    public string UserName { get; set; }
    public int AyearId { get; set; }
    public int FAyearId { get; set; }
    public int AssetsId { get; set; }
    public int SOfficeId { get; set; }
}
