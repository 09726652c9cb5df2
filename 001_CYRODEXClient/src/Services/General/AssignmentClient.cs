/*
 * Calls the general API's assignment endpoints: reads assignments by id, class, section, subject
 * or user, and sends multipart updates and submissions. The constructor passes the HttpClient and
 * the optional local storage to HttpClientHelper.SetTokenInHeader before any request is made. Read
 * methods return the deserialized JSON directly. Write methods turn whatever body comes back into
 * a Response.
 */
using CYRODEX.Client.Interface.General;
using System.Net.Http.Json;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Dtos.Response;
using System.Text.Json;
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
namespace CYRODEX.Client.Services.General;

public class AssignmentClient : IAssignmentClient
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService? localStorageService;
    /// <summary>
    /// localStorageService defaults to null, so the class can be built without local storage; the
    /// helper receives whatever was passed.
    /// </summary>
    public AssignmentClient(HttpClient httpClient,ILocalStorageService? localStorageService=null)
    {
        this.httpClient=httpClient;
        this.localStorageService=localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient,localStorageService);
    }
    public async Task<DtoForAssignment> GetAssignmentAsync(int assignmentID)
    {
        return await httpClient.GetFromJsonAsync<DtoForAssignment>(@$"/general/api/1/Assignments/getassignment?assignmentID={assignmentID}").ConfigureAwait(false);
    }
    public async Task<Response> UpdateAssignmentAsync(MultipartFormDataContent content)
    {
        var response = await httpClient.PutAsync(@"/general/api/1/Assignments/updateassignment",content).ConfigureAwait(false);
        // The status code is never checked, so an error reply is still parsed as a Response. A
        // body that is not JSON makes Deserialize throw JsonException.
        var json = await response.Content.ReadAsStringAsync();

        // Case-insensitive matching lets camelCase JSON names bind to the Response properties.
        return JsonSerializer.Deserialize<Response>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }
    public async Task<List<DtoForAssignment>> GetAssignmentByClassAsync(short classId, string fromDate, string toDate)
    {
        // fromDate and toDate are put into the query exactly as given, with no escaping. Callers
        // must pass them already valid in a URL and in the format the server parses.
        return await httpClient.GetFromJsonAsync<List<DtoForAssignment>>(@$"/general/api/1/Assignments/assignmentbyclass?classId={classId}&fromDate={fromDate}&toDate={toDate}").ConfigureAwait(false);
    }

    public async Task<List<DtoForAssignment>> GetAssignmentBySectionAsync(short classId, short sectionId, string fromDate, string toDate)
    {
        return await httpClient.GetFromJsonAsync<List<DtoForAssignment>>(@$"/general/api/1/Assignments/assignmentbysection?classId={classId}&sectionId={sectionId}&fromDate={fromDate}&toDate={toDate}").ConfigureAwait(false);
    }

    public async Task<List<DtoForAssignment>> GetAssignmentBySubjectAsync(short subjectId, short classId)
    {
        return await httpClient.GetFromJsonAsync<List<DtoForAssignment>>(@$"/general/api/1/Assignments/assignmentbysubject?subjectId={subjectId}&classID={classId}").ConfigureAwait(false);
    }
    public async Task<List<DtoForAssignment>> GetAssignmentByUserAsync(string userId)
    {
        // userId is a free string put into the query unescaped, the same as the dates above.
        return await httpClient.GetFromJsonAsync<List<DtoForAssignment>>(@$"/general/api/1/Assignments/assignmentbyuser?userId={userId}").ConfigureAwait(false);
    }
    /// <summary>
    /// Same flow as the update call but uses POST instead of PUT. The multipart content is built
    /// and owned by the caller.
    /// </summary>
    public async Task<Response> SubmitAssignmentAsync(MultipartFormDataContent content)
    {
        var response = await httpClient.PostAsync(@"/general/api/1/Assignments/submitassignment",content).ConfigureAwait(false);
        var json = await response.Content.ReadAsStringAsync();

        return JsonSerializer.Deserialize<Response>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }


}
