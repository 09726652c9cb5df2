using System.ComponentModel.DataAnnotations;
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Dtos.Employees
{
    /// <summary>
    /// One employee's attendance for one day, with dates and times kept as strings.
    /// </summary>
    public class DtoForEmployeeDailyAttendance
    {
        public Guid AttendanceId { get; set; }
        public Guid EmployeeId { get; set; }
        public Guid OrgnId { get; set; }
        public string? PresentDate { get; set; }
        public string? PunchIn { get; set; }   //punch in time
        public string? PunchOut { get; set; }   //punch out time
        public int? Type { get; set; }
        public double? WorkingHours { get; set; }  // total hours to be work on that day
        /// <summary>
        /// Hours actually worked, set against the planned WorkingHours above.
        /// </summary>
        public double? TotlaWorkedHours { get; set; } // actual working hours
        public AttendanceStatusType AttendanceStatus { get; set; }
        public AttendanceTypes Through { get; set; }
        /// <summary>
        /// A locked record is expected to stay unchanged by later punches.
        /// </summary>
        public bool IsLocked {  get; set; }
    }
}
