/*
 * Declares asynchronous staff attendance operations. These cover today's record and present and
 * absent lists, single and batch punch-in and punch-out, per-staff and daily reports, a monthly
 * report, edits and deletion, and absent and leave submissions. Dates travel as plain strings, so
 * their format is not enforced by the types.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.HRM;

public interface IEmployeeAttendanceClient
{
    Task<DtoForStaffAttendance> GetTodayAttendanceAsync(int staffId, string today);
    /// <summary>
    /// officeId defaults to 0 here and in the absent list below, so callers may pass only the date.
    /// </summary>
    Task<List<DtoForStaffInfo>> TodayPresenListAsync(string todayDate, short officeId = 0);
    Task<List<DtoForStaffInfo>> TodayAbsentListAsync(string todayDate, short officeId = 0);
    Task<Response> PunchInAsync( DtoForStaffAttendance attendance );
    Task<Response> PunchOutAsync( DtoForStaffAttendance attendance );
    /// <summary>
    /// These batch forms take a list and return one Response for the whole list, not one per entry.
    /// </summary>
    Task<Response> PunchInsAsync( List<DtoForStaffAttendance> attendance );
    Task<Response> PunchOutsAsync( List<DtoForStaffAttendance> attendance );
    Task<List<DtoForStaffAttendance>> GetStaffAttendancesAsync(int staffId);
    Task<List<DtoForStaffAttendance>> DailyAttendanceReportAsync(string todayDate);
    /// <summary>
    /// Takes a Months enum value, an int year and a short officeId.
    /// </summary>
    Task<DtoForMonthlyAttendanceReport> MonthlyAttendanceAsync( Months month, int year, short officeId );
    Task<Response> UpdateAttendanceAsync( DtoForStaffAttendance attendance );
    Task<Response> DeleteAttendanceAsync( int id );
    /// <summary>
    /// This list overload and the single-record overload below share a name. The argument type
    /// decides which one is called.
    /// </summary>
    Task<Response> SubmitAbsentRecordAsync( List<DtoForStaffAttendance> attendances );
    Task<Response> SubmitAbsentRecordAsync( DtoForStaffAttendance attendance );
    /// <summary>
    /// Unlike absent records, leave records have only a list form.
    /// </summary>
    Task<Response> SubmitLeaveRecordAsync( List<DtoForStaffAttendance> attendances );
    /// <summary>
    /// Takes a from and to date pair plus a short office id.
    /// </summary>
    Task<List<DtoForStaffAttendance>> GetAttendancesAsync( string fromDate, string toDate, short officeId );

}
