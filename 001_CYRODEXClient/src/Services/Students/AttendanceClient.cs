/*
 * Wraps the Attendance endpoints of the scomsinfo API. GET methods build a query string from their
 * arguments and decode JSON into attendance lists, status lists, a matrix or a monthly report.
 * POST and DELETE methods send changes and parse the reply body into a Response. Every call goes
 * through the one HttpClient passed in, which the constructor hands with the local storage to
 * HttpClientHelper.SetTokenInHeader before any request can be made.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;


namespace CYRODEX.Client.Services.Students
{
    public class AttendanceClient : IAttendanceClient
    {
        private readonly HttpClient httpClient;
        private readonly ILocalStorageService localStorageService;

        public AttendanceClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
        {
            this.httpClient = httpClient;
            this.localStorageService = localStorageService;
            HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
        }
        public async Task<List<DtoForStudentInfoDisplayInDashboard>?> StudentAttendanceStatusAsync(short yearId, short classId, short sectionId, string date)
        {
            return await httpClient.GetFromJsonAsync<List<DtoForStudentInfoDisplayInDashboard>>(
               $"").ConfigureAwait(false);

        }

        /// <summary>
        /// A non-success status surfaces as HttpRequestException from GetFromJsonAsync;
        /// GetDailyAttendanceAsync is the only method here that catches one.
        /// </summary>
        public async Task<List<DtoForAttendance>?> GetAttendancesAsync(int studentId)
        {
            return await httpClient.GetFromJsonAsync<List<DtoForAttendance>>(
               $"scomsinfo/api/1/Attendance/attendances?studentID={studentId}").ConfigureAwait(false);

        }

        public async Task<Response> LeaveRecordAsync(List<DtoForAttendance> attendances)
        {
            // With a leading slash the route is resolved from the root of the HttpClient's
            // BaseAddress, dropping any path segment it has, whereas the routes here without one
            // are resolved relative to it.
            var response = await httpClient.PostAsJsonAsync(
                   $"/scomsinfo/api/1/Attendance/leaverecord", attendances).ConfigureAwait(false);
            // The reply body is parsed regardless of status code; PropertyNameCaseInsensitive lets
            // camelCase JSON fill the Response properties, and a body that is not JSON makes
            // Deserialize throw JsonException.
            var context = await response.Content.ReadAsStringAsync();
            return System.Text.Json.JsonSerializer.Deserialize<Response>(context, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public async Task<List<DtoForStudentAttendanceStatus>?> GetPresentStudentsAsync(short yearId, string date, short officeId)
        {
            return await httpClient.GetFromJsonAsync<List<DtoForStudentAttendanceStatus>>($"scomsinfo/api/1/Attendance/presentstudents?yearId={yearId}&date={date}&officeId={officeId}").ConfigureAwait(false);
        }

        public async Task<List<DtoForStudentAttendanceStatus>?> GetAbsentStudentsAsync(short yearId, string date, short officeId)
        {
            return await httpClient.GetFromJsonAsync<List<DtoForStudentAttendanceStatus>>($"scomsinfo/api/1/Attendance/absenttudents?yearId={yearId}&date={date}&officeId={officeId}").ConfigureAwait(false);
        }
        /// <summary>
        /// Unlike the other GETs the result type is not marked nullable, yet a JSON null body still
        /// yields null here.
        /// </summary>
        public async Task<DtoForStudentAttendanceMatrix> StudentAttendanceMatrixAsync(short yearId, string date, short officeId)
        {
            return await httpClient.GetFromJsonAsync<DtoForStudentAttendanceMatrix>
                ($"scomsinfo/api/1/Attendance/attendancematrix?yearId={yearId}&date={date}&officeId={officeId}")
                .ConfigureAwait(false);
        }

        /// <summary>
        /// sectionId defaults to 0 and is still sent, so a call without it ends the query with
        /// &amp;sectionId=0.
        /// </summary>
        public async Task<List<DtoForAttendance>?> GetDailyAttendanceAsync(short classId, string date, short yearId, short officeId, short groupId, short sectionId = 0)
        {
            try
            {
                return await httpClient.GetFromJsonAsync<List<DtoForAttendance>>($"scomsinfo/api/1/Attendance/dailyattendance?classId={classId}&date={date}&yearId={yearId}&officeId={officeId}&groupId={groupId}&sectionId={sectionId}").ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // A 404 becomes a null result, the same value a JSON null body gives, so callers
                // cannot tell the two apart; every other HTTP failure is rethrown with throw; so
                // its stack trace and status code stay intact.
                if (ex.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    return null;
                }
                throw;
            }
        }

        public async Task<DtoForMonthlyAttendanceReport?> MonthlyAttendanceAsync(Months month, int year, short officeId, short classId, short groupId, short sectionId = 0, int yearId = 0)
        {
            // month goes through the enum's ToString, so a defined Months value is sent as its
            // member name rather than its number; yearId and sectionId default to 0 and are sent
            // as 0.
            return await httpClient.GetFromJsonAsync<DtoForMonthlyAttendanceReport>
                ($"scomsinfo/api/1/Attendance/monthlyattendance?month={ month}&year={year}&officeId={officeId}&classId={classId}&groupId={groupId}&sectionId={sectionId}&yearId={yearId}").ConfigureAwait(false);
        }

        public async Task<Response> DeleteAttendanceAsync(int attendanceId)
        {
            // DeleteAsync does not throw on an error status either; whatever body comes back is
            // parsed into a Response the same way as for the POSTs.
            var response = await httpClient.DeleteAsync($"scomsinfo/api/1/Attendance/deleteattendance?attendanceId={attendanceId}").ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return System.Text.Json.JsonSerializer.Deserialize<Response>(context, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

       /// <summary>
       /// StudentsInAttendance and StudentsOutAttendance post the same list type and differ only in
       /// their route.
       /// </summary>
       public async Task<Response> StudentsInAttendance(List<DtoForAttendance> attendance)
        {
            var response = await httpClient.PostAsJsonAsync(
                  $"/scomsinfo/api/1/Attendance/studentsin", attendance).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return System.Text.Json.JsonSerializer.Deserialize<Response>(context, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public async Task<Response> StudentsOutAttendance(List<DtoForAttendance> attendance)
        {   var response= await httpClient.PostAsJsonAsync(
                  $"/scomsinfo/api/1/Attendance/studentsout", attendance).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return System.Text.Json.JsonSerializer.Deserialize<Response>(context,new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

    }
}
