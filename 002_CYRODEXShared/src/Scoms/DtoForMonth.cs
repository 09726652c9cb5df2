/*
 * Month entry made of a short id, a name, a level and an active flag.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForMonth
{
    public short MonthID { get; set; }
    public string MonthName { get; set; }
    public int LevelID { get; set; }
    public bool IsActive { get; set; }
}
