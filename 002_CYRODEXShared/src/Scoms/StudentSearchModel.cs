/*
 * Student search criteria: year and office ids, status text, a ScholarShips value as FreeType, a
 * short BusStop and DsBr text.
 */
namespace CYRODEX.Shared.Scoms;

public class StudentSearchModel
{
    public int YearId { get; set; }
    public int OfficeId { get; set; }
    public string Status { get; set; }
    public CYRODEX.Shared.Enum.ScholarShips FreeType { get; set; }
    public short BusStop { get; set; }
    public string DsBr { get; set; }
}
