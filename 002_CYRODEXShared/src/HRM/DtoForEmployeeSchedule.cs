/*
 * Describes one weekly schedule slot for a staff member, keyed by a Guid: its type, day of the
 * week, start and end times as text, and audit stamps.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.HRM;

public class DtoForEmployeeSchedule
{
    public ScheduleType ScheduleType { get; set; }
    public string StartTime { get; set; }
    public string EndTime { get; set; }
    public DateTime UpdatedAt { get; set; }
    public int UpdatedBy { get; set; }
    public Guid ScheduleId { get; set; }
    public DateTime CreatedAt { get; set; }
    public int CreatedBy { get; set; }
    public int OfficeId { get; set; }
    public int StaffId { get; set; }
    /// <summary>
    /// DayOfWeek is an int, not System.DayOfWeek, so no range is enforced on it.
    /// </summary>
    public int DayOfWeek { get; set; }
    public string Descriptions { get; set; }
}
