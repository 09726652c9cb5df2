/*
 * Calls the HRM staff attendance endpoints. Single and batch punch-in and punch-out posts sit
 * alongside absent and leave submissions, update and delete. Reads return today's attendance,
 * present and absent lists, per-staff history, daily, monthly and date-range reports. Only today's
 * attendance read catches not-found; the other reads let a non-success status throw. All writes
 * decode their replies through ReadResponseAsync. Dates travel as caller-supplied strings placed
 * straight into the query, so their format is whatever the caller passes.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.HRM;

public class EmployeeAttendanceClient : IEmployeeAttendanceClient
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService localStorageService;

    /// <summary>
    /// Sets the header on the shared HttpClient before any call; localStorageService may be null.
    /// </summary>
    public EmployeeAttendanceClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
    }

    /// <summary>
    /// A 404 or 204 becomes null, which callers can read as no attendance yet for that staff member
    /// on that date. today is inserted unescaped, so it must not contain characters that need URL
    /// encoding.
    /// </summary>
    public async Task<DtoForStaffAttendance> GetTodayAttendanceAsync(int staffId, string today)
    {
        try
        {
            return await httpClient.GetFromJsonOrAsync<DtoForStaffAttendance>($"allevikhrm/api/1/StaffAttendance/todayattendance?staffId={staffId}&today={today}", null).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                             ex.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return null;
        }
    }

    /// <summary>
    /// officeId defaults to 0 and is always sent, so omitting it still produces officeId=0 in the
    /// query.
    /// </summary>
    public async Task<List<DtoForStaffInfo>> TodayPresenListAsync(string todayDate, short officeId = 0)
    {
        return await httpClient.GetFromJsonAsync<List<DtoForStaffInfo>>($"allevikhrm/api/1/StaffAttendance/todaypresentlist?todayDate={todayDate}&officeId={officeId}").ConfigureAwait(false);
    }

    /// <summary>
    /// Mirrors the present list, with the same unescaped todayDate and default officeId of 0.
    /// </summary>
    public async Task<List<DtoForStaffInfo>> TodayAbsentListAsync(string todayDate, short officeId = 0)
    {
        return await httpClient.GetFromJsonAsync<List<DtoForStaffInfo>>($"allevikhrm/api/1/StaffAttendance/todayabsentlist?todayDate={todayDate}&officeId={officeId}").ConfigureAwait(false);
    }

    public async Task<Response> PunchInAsync(DtoForStaffAttendance attendance)
    {
        var response = await httpClient.PostAsJsonAsync("allevikhrm/api/1/StaffAttendance/punchin", attendance).ConfigureAwait(false);
        return await ReadResponseAsync(response).ConfigureAwait(false);
    }

    public async Task<Response> PunchOutAsync(DtoForStaffAttendance attendance)
    {
        var response = await httpClient.PostAsJsonAsync("allevikhrm/api/1/StaffAttendance/punchout", attendance).ConfigureAwait(false);
        return await ReadResponseAsync(response).ConfigureAwait(false);
    }

    /// <summary>
    /// Batch form of punch-in: the whole list goes in one request, and the single Response covers
    /// every entry.
    /// </summary>
    public async Task<Response> PunchInsAsync(List<DtoForStaffAttendance> attendance)
    {
        var response = await httpClient.PostAsJsonAsync("allevikhrm/api/1/StaffAttendance/punchins", attendance).ConfigureAwait(false);
        return await ReadResponseAsync(response).ConfigureAwait(false);
    }

    /// <summary>
    /// Batch form of punch-out; an empty list is still posted as [].
    /// </summary>
    public async Task<Response> PunchOutsAsync(List<DtoForStaffAttendance> attendance)
    {
        var response = await httpClient.PostAsJsonAsync("allevikhrm/api/1/StaffAttendance/punchouts", attendance).ConfigureAwait(false);
        return await ReadResponseAsync(response).ConfigureAwait(false);
    }

    public async Task<List<DtoForStaffAttendance>> GetStaffAttendancesAsync(int staffId)
    {
        return await httpClient.GetFromJsonAsync<List<DtoForStaffAttendance>>($"allevikhrm/api/1/StaffAttendance/staffattendances?staffId={staffId}").ConfigureAwait(false);
    }

    public async Task<List<DtoForStaffAttendance>> DailyAttendanceReportAsync(string todayDate)
    {
        return await httpClient.GetFromJsonAsync<List<DtoForStaffAttendance>>($"allevikhrm/api/1/StaffAttendance/dailyattendance?todayDate={todayDate}").ConfigureAwait(false);
    }

    /// <summary>
    /// month is interpolated through the enum's ToString, so the query carries the member name
    /// rather than its number; a value outside the enum's members prints as its number.
    /// </summary>
    public async Task<DtoForMonthlyAttendanceReport> MonthlyAttendanceAsync(Months month, int year, short officeId)
    {
        return await httpClient.GetFromJsonAsync<DtoForMonthlyAttendanceReport>($"allevikhrm/api/1/StaffAttendance/monthlyattendance?month={month}&year={year}&officeId={officeId}").ConfigureAwait(false);
    }

    public async Task<Response> UpdateAttendanceAsync(DtoForStaffAttendance attendance)
    {
        var response = await httpClient.PutAsJsonAsync("allevikhrm/api/1/StaffAttendance/updateattendance", attendance).ConfigureAwait(false);
        return await ReadResponseAsync(response).ConfigureAwait(false);
    }

    /// <summary>
    /// The id is sent only in the query, and the reply body is decoded whatever the status.
    /// </summary>
    public async Task<Response> DeleteAttendanceAsync(int id)
    {
        var response = await httpClient.DeleteAsync($"allevikhrm/api/1/StaffAttendance/deleteattendance?id={id}").ConfigureAwait(false);
        return await ReadResponseAsync(response).ConfigureAwait(false);
    }

    /// <summary>
    /// List overload posting to absentrecords. The compiler picks between it and the single-record
    /// overload below by argument type.
    /// </summary>
    public async Task<Response> SubmitAbsentRecordAsync(List<DtoForStaffAttendance> attendances)
    {
        var response = await httpClient.PostAsJsonAsync("allevikhrm/api/1/StaffAttendance/absentrecords", attendances).ConfigureAwait(false);
        return await ReadResponseAsync(response).ConfigureAwait(false);
    }

    /// <summary>
    /// Single-record overload; it posts to absentrecord, not the plural endpoint.
    /// </summary>
    public async Task<Response> SubmitAbsentRecordAsync(DtoForStaffAttendance attendance)
    {
        var response = await httpClient.PostAsJsonAsync("allevikhrm/api/1/StaffAttendance/absentrecord", attendance).ConfigureAwait(false);
        return await ReadResponseAsync(response).ConfigureAwait(false);
    }

    public async Task<Response> SubmitLeaveRecordAsync(List<DtoForStaffAttendance> attendances)
    {
        var response = await httpClient.PostAsJsonAsync("allevikhrm/api/1/StaffAttendance/leaverecords", attendances).ConfigureAwait(false);
        return await ReadResponseAsync(response).ConfigureAwait(false);
    }

    /// <summary>
    /// fromDate and toDate are passed as given, so their order and format are not checked here.
    /// </summary>
    public async Task<List<DtoForStaffAttendance>> GetAttendancesAsync(string fromDate, string toDate, short officeId)
    {
        return await httpClient.GetFromJsonAsync<List<DtoForStaffAttendance>>($"allevikhrm/api/1/StaffAttendance/attendances?fromDate={fromDate}&toDate={toDate}&officeId={officeId}").ConfigureAwait(false);
    }

    /// <summary>
    /// Binds the reply body case-insensitively without inspecting the status code; invalid JSON
    /// throws JsonException.
    /// </summary>
    private static async Task<Response> ReadResponseAsync(HttpResponseMessage response)
    {
        var responseContext = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        return JsonSerializer.Deserialize<Response>(responseContext, new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        });
    }
}
