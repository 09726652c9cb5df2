/*
 * Declares async calls to read school attendance by exam type or by date range, and to submit a
 * whole attendance list at once.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.Examination;

public interface ISchoolAttendanceClient
{
    Task<List<DtoForSchoolAttendance>> GetSchoolAttendanceAsync(short yearId, short examTypeId, short classId, short officeId, short sectionId = 0);
    Task<Response> SubmitAttendanceAsync(List<DtoForSchoolAttendance> attendanceList);
    /// <summary>
    /// The dates are plain strings whose format this interface does not fix; sectionId defaults to
    /// 0 in both overloads.
    /// </summary>
    Task<List<DtoForSchoolAttendance>> GetSchoolAttendanceAsync(string fromDate, string toDate, short classId, short officeId, short yearId, short sectionId = 0);
}
