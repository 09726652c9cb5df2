/*
 * Names a tenant and an office, plus the FromYear and ToYear values as shorts.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForMoveRecords
{
    public string TenantId { get; set; }
    public short FromYear { get; set; }
    public short ToYear { get; set; }
    public int OfficeId { get; set; }
}
