/*
 * Fetches issue reports as JSON from the communication API's mentioned-user-issues endpoint for
 * one user id, over an HttpClient passed in by the caller.
 */
#region Header
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared.Interface.IssueReport;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
#endregion Header

namespace Allevik.Scoms.Shared.Services.IssueReport;

public class IssueReportService : IIssueReportService
{
    #region Fields
    private readonly HttpClient httpClient;
    #endregion Fields

    #region Constructor
    public IssueReportService(HttpClient httpClient)
        => this.httpClient = httpClient;
    #endregion Constructor

    #region Methods Get
    public async Task<List<DtoForIssueReportDash>> GetMentionedUserIssues(string userId)
    {
        // The path is relative, so the client needs a BaseAddress. A non-success status throws
        // HttpRequestException, and a JSON null body returns null.
        var response = await httpClient.GetFromJsonAsync<List<DtoForIssueReportDash>>(
            "communication/api/1/IssueReports/mentioneduserissues?userId=" + userId).ConfigureAwait(false);

        return response;
    }
    #endregion Methods Get
}
