using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.Students
{
    /// <summary>
    /// Client contract for student attendance: dashboard status, marking students in and out,
    /// leave, present and absent lists, the attendance matrix, daily and monthly reports, and
    /// deletion. Every date is passed as a string, so the caller picks its format and the
    /// signatures never parse it. Ids for year, class, section, group and office are short, while
    /// student and attendance ids are int, so a short id given as an int must be narrowed before
    /// the call. In, out and leave all take a list of DtoForAttendance and return a single
    /// Response, so one call covers a batch of students rather than one. GetDailyAttendanceAsync
    /// defaults sectionId to 0. MonthlyAttendanceAsync defaults both sectionId and yearId to 0, and
    /// unlike the other methods it takes yearId as an int, next to a separate calendar year and a
    /// Months value. Callers that leave these out send 0. The results are list or report DTOs, and
    /// only the write and delete methods return a Response.
    /// </summary>
    public interface IAttendanceClient
    {
        /// <summary>
        /// Student Attendance desh board
        /// </summary>
        /// <remarks>
        /// Route for client side : api/attendance/[controller]/[action]
        /// </remarks>
        /// <param name="yearId"></param>
        /// <param name="classId"></param>
        /// <param name="sectionId"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        Task<List<DtoForStudentInfoDisplayInDashboard>> StudentAttendanceStatusAsync(short yearId, short classId, short sectionId, string date);

        /// <summary>
        /// Student Attendnace
        /// </summary>
        /// <remarks>
        /// Route for client side : api/attandence/[controller]/[action]
        /// </remarks>
        /// <param name="studentId"></param>
        /// <returns></returns>
        Task<List<DtoForAttendance>> GetAttendancesAsync(int studentId);

        /// <summary>
        /// Students In Attendance
        /// </summary>
        /// <remarks>
        /// Route for client side : api/attandence/[controller]/[action]
        /// </remarks>
        /// <param name="attendance"></param>
        /// <returns></returns>
        Task<Response> StudentsInAttendance(List<DtoForAttendance> attendance);

        /// <summary>
        /// Students Out Attendance
        /// </summary>
        /// <remarks>
        /// Route for client side : api/attandence/[controller]/[action]
        /// </remarks>
        /// <param name="attendance"></param>
        /// <returns></returns>
        Task<Response> StudentsOutAttendance(List<DtoForAttendance> attendance);

        /// <summary>
        /// Students Leave
        /// </summary>
        /// <remarks>
        /// Route for client side : api/attandence/[controller]/[action]
        /// </remarks>
        /// <param name="attendances"></param>
        /// <returns></returns>
        Task<Response> LeaveRecordAsync(List<DtoForAttendance> attendances);

        /// <summary>
        /// Present Students
        /// </summary>
        /// <remarks>
        /// Route for client side : api/attandence/[controller]/[action]
        /// </remarks>
        /// <param name="yearId"></param>
        /// <param name="date"></param>
        /// <param name="officeId"></param>
        /// <returns></returns>
        Task<List<DtoForStudentAttendanceStatus>> GetPresentStudentsAsync(short yearId, string date, short officeId);

        /// <summary>
        /// Absent Students
        /// </summary>
        /// <remarks>
        /// Route for client side : api/attandence/[controller]/[action]
        /// </remarks>
        /// <param name="yearId"></param>
        /// <param name="date"></param>
        /// <param name="officeId"></param>
        /// <returns></returns>
        Task<List<DtoForStudentAttendanceStatus>> GetAbsentStudentsAsync(short yearId, string date, short officeId);

        /// <summary>
        /// Student Attendance Matrix
        /// </summary>
        /// <remarks>
        /// Route for client side : api/attandence/[controller]/[action]
        /// </remarks>
        /// <param name="yearId"></param>
        /// <param name="date"></param>
        /// <param name="officeId"></param>
        /// <returns></returns>
        Task<DtoForStudentAttendanceMatrix> StudentAttendanceMatrixAsync(short yearId, string date, short officeId);

        /// <summary>
        /// Student Daily Attendance
        /// </summary>
        /// <remarks>
        /// Route for client side : api/AttendanceReport/[controller]/[action]
        /// </remarks>
        /// <param name="classId"></param>
        /// <param name="date"></param>
        /// <param name="yearId"></param>
        /// <param name="officeId"></param>
        /// <param name="groupId"></param>
        /// <param name="sectionId"></param>
        /// <returns></returns>
        Task<List<DtoForAttendance>> GetDailyAttendanceAsync(short classId, string date, short yearId, short officeId, short groupId, short sectionId = 0);


        /// <summary>
        /// Student Monthly Attendance
        /// </summary>
        /// <remarks>
        /// Route for client side : api/AttendanceReport/[controller]/[action]
        /// </remarks>
        /// <param name="month"></param>
        /// <param name="year"></param>
        /// <param name="officeId"></param>
        /// <param name="classId"></param>
        /// <param name="groupId"></param>
        /// <param name="sectionId"></param>
        /// <param name="yearId"></param>
        /// <returns></returns>
        Task<DtoForMonthlyAttendanceReport> MonthlyAttendanceAsync(Months month, int year, short officeId, short classId, short groupId, short sectionId = 0, int yearId = 0);

        /// <summary>
        /// Delete Attendance
        /// </summary>
        /// <remarks>
        /// Route for client side : api/Attendance/[controller]/[action]
        /// </remarks>
        /// <param name="attendanceId"></param>
        /// <returns></returns>
        Task<Response> DeleteAttendanceAsync(int attendanceId);
    }
}
