/*
 * Holds a report's date strings and one Attendances row per person, both as lists that are null
 * until assigned.
 */
namespace CYRODEX.Shared.Scoms;

public class AttendanceReport
{
    public List<string> Date { get; set; }
    public List<Attendances> Attendances { get; set; }
}
