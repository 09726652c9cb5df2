/*
 * Wraps one AttendanceReport with summary counts, all held as strings rather than numbers.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForMonthlyAttendanceReport
{
    public AttendanceReport AttendanceReport { get; set; }
    public string OfficeDays { get; set; }
    public string TotalRecords { get; set; }
    public string NoOfPresent { get; set; }
    public string TotalOfficeClosedDays { get; set; }
    public string TotalSaturdays { get; set; }
}
