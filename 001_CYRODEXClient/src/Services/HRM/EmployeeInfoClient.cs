/*
 * Wraps the server's HR employee endpoints under allevikhrm/api/1/EmployeeInfo. Each method builds
 * a request path, sends it on the injected HttpClient and turns the reply into a shared DTO. The
 * lookups by mobile number, id, bus route and birthday turn a NotFound or NoContent
 * HttpRequestException into null, while the other reads let every failure propagate. Writes post
 * or put a DTO and deserialize whatever body comes back into a Response, whatever the status code.
 * The constructor hands the client to HttpClientHelper.SetTokenInHeader before any method can run.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.HRM.Staff;
using CYRODEX.Shared.Scoms;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.HRM;

public class EmployeeInfoClient : IEmployeeInfoClient
{
    /// <summary>
    /// Shared by every call. It goes through HttpClientHelper.SetTokenInHeader in the constructor,
    /// so whatever that helper changes on it carries over to every request below.
    /// </summary>
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService localStorageService;
    /// <summary>
    /// localStorageService defaults to null, and a null is passed on to SetTokenInHeader as is.
    /// </summary>
    public EmployeeInfoClient(HttpClient httpClient, ILocalStorageService localStorageService=null)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient,localStorageService);
    }

    public async Task<StaffMainDto> EmployeeInfoAsync(string mobileNo)
    {
        try
        {
            // The mobile number is URL encoded, so characters such as '+' or '&' reach the server
            // unaltered.
            return await httpClient.GetFromJsonOrAsync<StaffMainDto>($"/allevikhrm/api/1/EmployeeInfo/employeeinfobymobile?mobileNo={Uri.EscapeDataString(mobileNo ?? string.Empty)}", null).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            // The status is read from the exception. Any other status, or an exception with no
            // status such as a connection failure, is rethrown by the bare throw, which keeps the
            // original stack trace.
            if (ex.StatusCode == System.Net.HttpStatusCode.NotFound || ex.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                return null;
            }
            throw;
        }

    }

    /// <summary>
    /// This overload has the same null-on-NotFound/NoContent contract as the mobile-number
    /// overload. The int needs no escaping because its text holds only digits and a minus sign.
    /// </summary>
    public async Task<StaffMainDto> EmployeeInfoAsync(int employeeId)
    {
        try
        {
            return await httpClient.GetFromJsonOrAsync<StaffMainDto>($"/allevikhrm/api/1/EmployeeInfo/employeeinfobyid?employeeid={employeeId}", null).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            if (ex.StatusCode == System.Net.HttpStatusCode.NotFound || ex.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                return null;
            }
            throw;
        }

    }

    /// <summary>
    /// Overload resolution picks by argument type. EmployeeInfoAsync-style calls such as
    /// EmployeeInfoesAsync(5, 2) with int literals bind to the (int, short) overload below, because
    /// the identity conversion beats the conversion to short. Only short-typed first arguments
    /// reach this office/status endpoint.
    /// </summary>
    public async Task<List<DtoForEmployeeDashboard>> EmployeeInfoesAsync(short officeId, short statusId)
    {
        return await httpClient.GetFromJsonAsync<List<DtoForEmployeeDashboard>>($"/allevikhrm/api/1/EmployeeInfo/employeeinfoes?officeId={officeId}&statusId={statusId}").ConfigureAwait(false);
    }

    public async Task<List<DtoForEmployeeDashboard>> EmployeeDashboardAsync(EmployeeFilter filter)
    {
        // The body is read whatever the status code, so an error reply is also deserialized into
        // the list. An empty body makes Deserialize throw JsonException, and a body of JSON null
        // yields null.
        HttpResponseMessage response= await httpClient.PostAsJsonAsync("/allevikhrm/api/1/EmployeeInfo/staffdashboard",filter).ConfigureAwait(false);
        string context = await response.Content.ReadAsStringAsync();
        // Case-insensitive matching lets a body property such as staffId bind to a DTO property
        // named StaffId. A new JsonSerializerOptions is otherwise case-sensitive.
        JsonSerializerOptions options = new JsonSerializerOptions()
        {
            PropertyNameCaseInsensitive = true
        };
        return JsonSerializer.Deserialize<List<DtoForEmployeeDashboard>>(context, options);;
    }

    public async Task<List<DtoForEmployeeDashboard>> EmployeeInfoesAsync(int departmentId, short officeId = 0)
    {
        return await httpClient.GetFromJsonAsync<List<DtoForEmployeeDashboard>>($"/allevikhrm/api/1/EmployeeInfo/departmentemployees?departmentId={departmentId}&officeId={officeId}").ConfigureAwait(false);
    }

    public async Task<List<DtoForCommunicateEemployee>> GetCommunicateEmployeesAsync(short yearId, int classId = 0, int sectionId = 0)
    {
        // Without a leading slash this path is resolved relative to the BaseAddress path rather
        // than its root, unlike the paths that start with '/'.
        return await httpClient.GetFromJsonAsync<List<DtoForCommunicateEemployee>>($"allevikhrm/api/1/EmployeeInfo/communicateemployees?yearId={yearId}&classId={classId}&sectionId={sectionId}").ConfigureAwait(false);
    }

    public async Task<Response> UpdateUserLoginOfficeAsync(DtoForScomsUserOffice userOffice)
    {
        // Same read-any-status pattern as EmployeeDashboardAsync, so the returned Response holds
        // whatever the server wrote, success or error.
        HttpResponseMessage response = await httpClient.PostAsJsonAsync("/allevikhrm/api/1/EmployeeInfo/updatestaffoffice", userOffice).ConfigureAwait(false);
        string context = await response.Content.ReadAsStringAsync();
        JsonSerializerOptions options = new JsonSerializerOptions()
        {
            PropertyNameCaseInsensitive = true
        };
        return JsonSerializer.Deserialize<Response>(context, options);;
    }

    public async Task<DtoForScomsUserOffice> GetUserLoginOfficeAsync(int staffId)
    {
        return await httpClient.GetFromJsonAsync<DtoForScomsUserOffice>($"allevikhrm/api/1/EmployeeInfo/getstaffoffice?staffId={staffId}").ConfigureAwait(false);
    }

    public async Task<Response> SubmitEmployeeInfoAsync(StaffMainDto staffInfo)
    {
        // The full StaffMainDto is posted as JSON, and the reply is read back into a Response the
        // same way as the other writes.
        HttpResponseMessage response = await httpClient.PostAsJsonAsync("/allevikhrm/api/1/EmployeeInfo/submitemployeeinfo", staffInfo).ConfigureAwait(false);
        string context = await response.Content.ReadAsStringAsync();
        JsonSerializerOptions options = new JsonSerializerOptions()
        {
            PropertyNameCaseInsensitive = true
        };
        return JsonSerializer.Deserialize<Response>(context, options);;
    }

    public async Task<List<DtoForClassTeacherInfo>> GetClassTeacherInfoAsync(short classId, short sectionId, short yearId)
    {
        // All three ids are shorts and are sent as plain decimal query values. A non-success
        // status throws HttpRequestException.
        return await httpClient.GetFromJsonAsync<List<DtoForClassTeacherInfo>>($"/allevikhrm/api/1/EmployeeInfo/getclassteachersubjects?classId={classId}&sectionId={sectionId}&yearId={yearId}").ConfigureAwait(false);
    }

    /// <summary>
    /// Throws HttpRequestException on any non-success status, so a failed update reaches the caller.
    /// </summary>
    public async Task UpdateStaffPhotoAsync(DtoForUpdateStaffPhoto staffPhoto)
    {
        // The response body is ignored. Only the status code decides the outcome.
        HttpResponseMessage response = await httpClient.PutAsJsonAsync("/allevikhrm/api/1/EmployeeInfo/updatestaffphoto", staffPhoto).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    public async Task<List<DtoForBusRoute>?> GetStaffBusRoutesAsync(int staffId)
    {
        try
        {
            // As with the employee lookups, a missing or empty result comes back as null rather
            // than as an empty list.
            return await httpClient.GetFromJsonOrAsync<List<DtoForBusRoute>>($"allevikhrm/api/1/EmployeeInfo/staffbusroutes?staffId={staffId}", null).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            if (ex.StatusCode == System.Net.HttpStatusCode.NotFound || ex.StatusCode == System.Net.HttpStatusCode.NoContent)
                return null;
            throw;
        }
    }

    public async Task<DtoForBusRouteStopTracking?> GetStaffBusRouteStopsAsync(int staffId, short routeId)
    {
        try
        {
            return await httpClient.GetFromJsonOrAsync<DtoForBusRouteStopTracking>($"allevikhrm/api/1/EmployeeInfo/staffbusroutestops?staffId={staffId}&routeId={routeId}", null).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            if (ex.StatusCode == System.Net.HttpStatusCode.NotFound || ex.StatusCode == System.Net.HttpStatusCode.NoContent)
                return null;

            throw;
        }
    }

    public async Task<List<StaffMainDto>?> EmployeesBirthdayAsync(string fromDate, string toDate)
    {
        try
        {
            // fromDate and toDate go into the query exactly as given and are not escaped. The
            // caller must pass them in the text form the server parses. A value containing '&' or
            // '#' would split the query.
            return await httpClient.GetFromJsonOrAsync<List<StaffMainDto>>($"allevikhrm/api/1/EmployeeInfo/employeesbirthday?fromDate={fromDate}&toDate={toDate}", null).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            if (ex.StatusCode == System.Net.HttpStatusCode.NotFound || ex.StatusCode == System.Net.HttpStatusCode.NoContent)
                return null;

            throw;
        }
    }

    public async Task<List<DtoForTeacherSubject>?> GetTeacherSubjectsAsync(short staffId, short officeId, short yearId) {
        // yearId is sent under the query name ayearId.
        return await httpClient.GetFromJsonAsync<List<DtoForTeacherSubject>>($"/allevikhrm/api/1/EmployeeInfo/getteachersubjects?staffId={staffId}&officeId={officeId}&ayearId={yearId}").ConfigureAwait(false);
    }

    public async Task<CYRODEX.Shared.Enum.JobStatus> GetEmployeeStatusAsync(int staffId)
    {
        // The reply body is deserialized straight into the JobStatus enum, and a non-success
        // status throws HttpRequestException.
        return await httpClient.GetFromJsonAsync<CYRODEX.Shared.Enum.JobStatus>($"/allevikhrm/api/1/EmployeeInfo/employeestatus?staffId={staffId}").ConfigureAwait(false);
    }
}
