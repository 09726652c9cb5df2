/*
 * Returns issue-report dashboard rows for a user given by a string id, or null.
 */
using CYRODEX.Shared.Scoms;

namespace Allevik.Scoms.Shared.Interface.IssueReport;

public interface IIssueReportService
{
    Task<List<DtoForIssueReportDash>?> GetMentionedUserIssues(string userId);
}
