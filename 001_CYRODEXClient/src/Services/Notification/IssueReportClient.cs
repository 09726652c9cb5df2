/*
 * Calls the communication service's IssueReports endpoints to create issues, add responses,
 * escalate cases, and read dashboards and details, all through one HttpClient configured in the
 * constructor. Writes post JSON and parse the returned body into a Response whatever the status
 * code is. Reads use GetFromJsonAsync, so a non-success status reaches the caller as
 * HttpRequestException.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Notification;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Ticket;
using System.Text.Json;

namespace CYRODEX.Client.Services.Notification;

public class IssueReportClient : IIssueReportClient
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService localStorageService;

    public IssueReportClient(HttpClient httpClient, ILocalStorageService localStorageService = null!)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
    }

    public async Task<Response> CreateIssueAsync(DtoForIssueReport issueReport)
    {
        // This path starts with a slash, so it resolves from the host root of the client's
        // BaseAddress. The issuedetail and issueresponses paths below have no leading slash and
        // resolve relative to the BaseAddress path. The two styles reach the same place only when
        // BaseAddress has no path segment.
        var response = await httpClient.PostAsJsonAsync("/communication/api/1/IssueReports/createissue", issueReport).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions() { PropertyNameCaseInsensitive = true })!;
    }

    public async Task<Response> UpdateIssueResponseAsync(DtoForIssueResponse issueResponse)
    {
        var response = await httpClient.PostAsJsonAsync("/communication/api/1/IssueReports/updateissueresponse", issueResponse).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions() { PropertyNameCaseInsensitive = true })!;
    }

    public async Task<List<DtoForIssueReportDash>> GetIssueReportsAsync()
    {
        // The null-forgiving operator only silences the compiler; a JSON body of null still comes
        // back as null.
        return (await httpClient.GetFromJsonAsync<List<DtoForIssueReportDash>>("/communication/api/1/IssueReports/getissues").ConfigureAwait(false))!;
    }
    /// <summary>
    /// Given a userId, this overload limits the list to that user's issues through userissues. The
    /// id is added to the query by plain concatenation.
    /// </summary>
    public async Task<List<DtoForIssueReportDash>> GetIssueReportsAsync(string userId)
    {
        return (await httpClient.GetFromJsonAsync<List<DtoForIssueReportDash>>("/communication/api/1/IssueReports/userissues?userId=" + userId).ConfigureAwait(false))!;
    }

    public async Task<DtoForIssueReport?> GetIssueReportAsync(string issueId)
    {
        // The return type is nullable, so a JSON null body reaches the caller as null.
        return await httpClient.GetFromJsonAsync<DtoForIssueReport>("communication/api/1/IssueReports/issuedetail?issueId=" + issueId).ConfigureAwait(false);
    }

    public async Task<List<DtoForIssueResponse>?> GetIssueResponsesAsync(string issueId)
    {
        return await httpClient.GetFromJsonAsync<List<DtoForIssueResponse>>("communication/api/1/IssueReports/issueresponses?issueId=" + issueId).ConfigureAwait(false);
    }

    public async Task<Response> EscalateCaseAsync(DtoForCaseReAssign reAssign)
    {
        // This uses the same post-and-parse pattern as CreateIssueAsync and sends the reassignment
        // DTO to escalatecase.
        var response = await httpClient.PostAsJsonAsync("/communication/api/1/IssueReports/escalatecase", reAssign).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions() { PropertyNameCaseInsensitive = true })!;
    }

    public async Task<List<DtoForIssueReportDash>> GetIssueReportsForAdminDashAsync()
    {
        return (await httpClient.GetFromJsonAsync<List<DtoForIssueReportDash>>("/communication/api/1/IssueReports/issuereports").ConfigureAwait(false))!;
    }

    public async Task<List<DtoForIssueReportDash>> GetUserAssignedTicket(string userId)
    {
        // This reads tickets assigned to the user from userassignedticket, whereas
        // GetIssueReportsAsync(userId) reads userissues.
        return (await httpClient.GetFromJsonAsync<List<DtoForIssueReportDash>>("/communication/api/1/IssueReports/userassignedticket?userId=" + userId).ConfigureAwait(false))!;
    }


}
