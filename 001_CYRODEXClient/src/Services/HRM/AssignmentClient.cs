/*
 * Wraps the HRM assignment endpoints under allevikhrm/api/1/Assignment as typed async calls over
 * one injected HttpClient. The constructor configures that client's headers once, so later
 * requests need no per-call setup. Reads return DTOs or lists, and the two writes parse the
 * server's Response body themselves. Most list reads share one pattern: a 404 or 204
 * HttpRequestException becomes a fallback value, and any other HttpRequestException becomes a
 * plain Exception with a fixed message.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Headers;
using System.Net;
using System.Text.Json;

namespace CYRODEX.Client.Services.HRM;
public class AssignmentClient : IAssignmentClient
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService localStorageService;

    /// <summary>
    /// Header setup runs here, before any method can send a request. A client built with the
    /// default storage argument passes null to the helper.
    /// </summary>
    public AssignmentClient(HttpClient httpClient, ILocalStorageService localStorageService = null!)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
    }

    public async Task<DtoForClassTeacherInfo> GetClassTeacherInfoAsync(short classId, short sectionId, short yearId)
    {
        // This method has no exception handling, so the HttpRequestException that GetFromJsonAsync
        // throws for a non-success status reaches the caller. Example: classId 3, sectionId 1 and
        // yearId 5 request classteachrinfo?classId=3&sectionId=1&yearId=5.
        return await httpClient.GetFromJsonAsync<DtoForClassTeacherInfo>($"allevikhrm/api/1/Assignment/classteachrinfo?classId={classId}&sectionId={sectionId}&yearId={yearId}")
        .ConfigureAwait(false);
    }

    public async Task<Response> SubmitAssignmentAsync(DtoForClassTeacherInfo classTeacher)
    {

        // PostAsJsonAsync does not throw on an error status, so the body is read and parsed
        // whatever the status is. A body that is not JSON makes Deserialize throw JsonException.
        var response = await httpClient.PostAsJsonAsync("allevikhrm/api/1/Assignment/submitassignment", classTeacher).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions() { PropertyNameCaseInsensitive = true })!;
    }

    public async Task<List<DtoForClassTeacherInfo>> GetTeacherAssignmentAsync(short yearId, short staffId)
    {
        try
        {
            // The fallback here is default, which is null for a List, and the 404/204 branch below
            // also returns null. Callers get null, not an empty list, on those paths.
            return await httpClient.GetFromJsonOrAsync<List<DtoForClassTeacherInfo>>($"allevikhrm/api/1/Assignment/teacherassignments?yearid={yearId}&staffid={staffId}", default).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.NotFound || ex.StatusCode == HttpStatusCode.NoContent)
        {
            return default;
        }
        catch (HttpRequestException)
        {
            throw new Exception("An error occurred while fetching teacher assignments");
        }
    }

    public async Task<Response> DeleteAssignmentAsync(int assignmentId)
    {
        // This follows the same pattern as SubmitAssignmentAsync: the DELETE response body is
        // parsed as a Response regardless of the status code.
        var response = await httpClient.DeleteAsync($"allevikhrm/api/1/Assignment/deleteassignment?assignmentId={assignmentId}").ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions() { PropertyNameCaseInsensitive = true })!;
    }

    public async Task<List<DtoForStudentClasses>> GetTeacherAssignedClassAsync(short staffId, short yearId)
    {
        try
        {
            // Both the fallback argument and the 404/204 branch give an empty list. Unlike
            // GetTeacherAssignmentAsync, this method does not yield null on those paths.
            return await httpClient.GetFromJsonOrAsync<List<DtoForStudentClasses>>($"allevikhrm/api/1/Assignment/teacherassignedclass?staffId={staffId}&yearId={yearId}", []).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.NotFound || ex.StatusCode == HttpStatusCode.NoContent)
        {
            return [];
        }
        catch (HttpRequestException)
        {
            throw new Exception("An error occurred while fetching teacher assigned class");
        }
    }

    public async Task<List<DtoForStudentSection>> GetTeacherAssignedSectionAsync(short staffId, short yearId, short classId)
    {
        try
        {
            return await httpClient.GetFromJsonOrAsync<List<DtoForStudentSection>>($"allevikhrm/api/1/Assignment/teacherassignedclasssection?staffId={staffId}&yearId={yearId}&classId={classId}", []).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.NotFound || ex.StatusCode == HttpStatusCode.NoContent)
        {
            return [];
        }
        catch (HttpRequestException)
        {
            throw new Exception("An error occurred while fetching teacher assigned section");
        }
    }

    public async Task<List<DtoForSubjectsWithMark>> GetTeacherSubjectsForMarkEntryAsync(short classId, short sectionId, short examTypeId, short yearId, short staffId)
    {
        try
        {
            // Like GetTeacherAssignmentAsync, both the fallback and the 404/204 branch yield null
            // rather than an empty list.
            return await httpClient.GetFromJsonOrAsync<List<DtoForSubjectsWithMark>>($"allevikhrm/api/1/Assignment/teachersubjectsformarkentry?classId={classId}&sectionId={sectionId}&examTypeId={examTypeId}&yearId={yearId}&staffId={staffId}", default).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.NotFound || ex.StatusCode == HttpStatusCode.NoContent)
        {
            return default;
        }
        catch (HttpRequestException)
        {
            throw new Exception("An error occurred while fetching teacher subjects for mark entry");
        }
    }

    /// <summary>
    /// The overload is chosen by argument count. A call with four arguments can only bind here,
    /// while two or three arguments bind to the int overload below.
    /// </summary>
    public async Task<IEnumerable<DtoForTeacherSchedule>> GetTeacherScheduleAsync(short classId, short sectionId, short officeId, short yearId)
    {
        try
        {
            return await httpClient.GetFromJsonOrAsync<IEnumerable<DtoForTeacherSchedule>>($"allevikhrm/api/1/assignment/teacherschedule?classId={classId}&sectionId={sectionId}&officeId={officeId}&yearId={yearId}", new List<DtoForTeacherSchedule>()).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.NotFound || ex.StatusCode == HttpStatusCode.NoContent)
        {
            return new List<DtoForTeacherSchedule>();
        }
        catch (HttpRequestException)
        {
            throw new Exception("An error occurred while fetching teacher schedule");
        }
    }

    public async Task<IEnumerable<DtoForTeacherSchedule>> GetTeacherScheduleAsync(int yearId, int staffId, int officeId = 0)
    {
        try
        {
            // This overload filters by staff instead of class and section. When officeId is
            // omitted, it is still sent as officeId=0.
            return await httpClient.GetFromJsonOrAsync<IEnumerable<DtoForTeacherSchedule>>($"allevikhrm/api/1/assignment/teacherchedule?yearId={yearId}&staffId={staffId}&officeId={officeId}", new List<DtoForTeacherSchedule>()).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.NotFound || ex.StatusCode == HttpStatusCode.NoContent)
        {
            return new List<DtoForTeacherSchedule>();
        }
        catch (HttpRequestException)
        {
            throw new Exception("An error occurred while fetching teacher schedule");
        }
    }
}
