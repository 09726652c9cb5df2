/*
 * Holds one person's name, statuses and counts of present and absent days; the counts are stored,
 * not derived from the list.
 */
namespace CYRODEX.Shared.Scoms;

public class Attendances
{
    public string FullName { get; set; }
    public List<AttendanceStatus> AttendanceStatus { get; set; }
    public int PresentDays { get; set; }
    public int AbsentDays { get; set; }
}
