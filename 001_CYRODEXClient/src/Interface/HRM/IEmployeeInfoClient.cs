/*
 * Declares asynchronous operations on staff records. These cover lookup by mobile number or id,
 * dashboard lists, the employees to communicate with, job status, login office, submission,
 * teacher subjects, class teacher info, photo update, bus routes and stops, and birthdays within a
 * date range.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.HRM;

public interface IEmployeeInfoClient
{
   /// <summary>
   /// A string argument binds here as a mobile number. An int binds to the next overload as an
   /// employee id.
   /// </summary>
   Task<StaffMainDto> EmployeeInfoAsync( string mobileNo );
   Task<StaffMainDto> EmployeeInfoAsync( int employeeId );
   /// <summary>
   /// Two short arguments bind here, because the match is exact. A single argument can only bind to
   /// the overload below, whose officeId defaults to 0.
   /// </summary>
   Task<List<DtoForEmployeeDashboard>> EmployeeInfoesAsync(short officeId, short statusId);
   Task<List<DtoForEmployeeDashboard>> EmployeeDashboardAsync( EmployeeFilter filter);
   Task<List<DtoForEmployeeDashboard>> EmployeeInfoesAsync(int departmentId, short officeId = 0);
   /// <summary>
   /// classId and sectionId default to 0, so callers may pass only the year.
   /// </summary>
   Task<List<DtoForCommunicateEemployee>> GetCommunicateEmployeesAsync(short yearId, int classId = 0, int sectionId = 0);
   Task<JobStatus> GetEmployeeStatusAsync(int staffId);
   /// <summary>
   /// The update and the read below share DtoForScomsUserOffice, so a value read can be sent back
   /// after editing.
   /// </summary>
   Task<Response> UpdateUserLoginOfficeAsync(DtoForScomsUserOffice userOffice);
   Task<DtoForScomsUserOffice> GetUserLoginOfficeAsync(int staffId);
   Task<Response> SubmitEmployeeInfoAsync(StaffMainDto staffInfo);
   Task<List<DtoForTeacherSubject>> GetTeacherSubjectsAsync(short staffId, short officeId, short yearId);
   Task<List<DtoForClassTeacherInfo>> GetClassTeacherInfoAsync( short classId, short sectionId, short yearId );
   /// <summary>
   /// Returns no result; a failed update throws HttpRequestException.
   /// </summary>
   Task UpdateStaffPhotoAsync( DtoForUpdateStaffPhoto staffPhoto );
   Task<List<DtoForBusRoute>> GetStaffBusRoutesAsync(int staffId);
   /// <summary>
   /// Takes the staff id together with a short route id from GetStaffBusRoutesAsync.
   /// </summary>
   Task<DtoForBusRouteStopTracking> GetStaffBusRouteStopsAsync( int staffId, short routeId );
   Task<List<StaffMainDto>> EmployeesBirthdayAsync(string fromDate, string toDate);
}
