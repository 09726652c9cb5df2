/*
 * Holds one status entry with in and out times as text and total hours as a double.
 */
namespace CYRODEX.Shared.Scoms;

public class AttendanceStatus
{
    public string Status { get; set; }
    public string InTime { get; set; }
    public string OutTime { get; set; }
    public double TotalHours { get; set; }
}
