/*
 * Declares asynchronous operations on issue reports: creating issues, adding responses, listing
 * reports, reading one report and its responses by a string issue id, escalating, admin dashboard
 * lists and per-user assigned tickets.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Ticket;

namespace CYRODEX.Client.Interface.Notification;

public interface IIssueReportClient
{
   Task<Response> CreateIssueAsync(DtoForIssueReport issueReport);
   Task<Response> UpdateIssueResponseAsync( DtoForIssueResponse issueResponse );
   Task<List<DtoForIssueReportDash>> GetIssueReportsAsync();
   /// <summary>
   /// A string userId selects this overload, while no argument selects the one above.
   /// </summary>
   Task<List<DtoForIssueReportDash>> GetIssueReportsAsync(string userId);
   Task<DtoForIssueReport> GetIssueReportAsync(string issueId);
   Task<List<DtoForIssueResponse>> GetIssueResponsesAsync(string issueId);
   /// <summary>
   /// Escalation takes a reassignment DTO and returns a Response.
   /// </summary>
   Task<Response> EscalateCaseAsync(DtoForCaseReAssign reAssign);
   Task<List<DtoForIssueReportDash>> GetIssueReportsForAdminDashAsync();
   /// <summary>
   /// Returns dashboard entries for the user given as a string id.
   /// </summary>
   Task<List<DtoForIssueReportDash>> GetUserAssignedTicket(string userId);
}
