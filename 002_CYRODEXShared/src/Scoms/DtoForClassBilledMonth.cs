/*
 * Row that pairs a class, group and shift with a billed month, carrying both the ids and their
 * display names.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForClassBilledMonth
{
    public int Id { get; set; }
    public int ClassId { get; set; }
    public int GroupId { get; set; }
    public int ShiftId { get; set; }
    public string ClassName { get; set; }
    public string GroupType { get; set; }
    public string ShiftName { get; set; }
    public string MonthName { get; set; }
}
