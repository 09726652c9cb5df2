/*
 * Keys for a billed month; every id except OfficeId is a short, which caps those ids at 32767.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForBilledMonth
{
    public string TenantId { get; set; }
    public short Id { get; set; }
    public int OfficeId { get; set; }
    public short ClassId { get; set; }
    public short GroupId { get; set; }
    public short ShiftId { get; set; }
    public short MonthId { get; set; }
}
