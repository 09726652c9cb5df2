/*
 * Records the highest billed month, MaxMonth, for a student within an office, year and level.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForLastBilledMonth
{
    public int StudentId { get; set; }
    public short MaxMonth { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public int LevelId { get; set; }
}
