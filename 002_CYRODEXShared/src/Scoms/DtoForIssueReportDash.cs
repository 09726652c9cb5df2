/*
 * Dashboard row for an issue, with reporter, status, priority and response information.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForIssueReportDash
{
    public int UserId { get; set; }
    public string UserFullName { get; set; }
    public CYRODEX.Shared.Enum.IssueStatus IssueStatus { get; set; }
    public DateTime IssueCreatedDate { get; set; }
    public Guid? TenantIssueType { get; set; }
    /// <summary>
    /// ResponseDate is a string here, while DtoForIssueResponse stores it as a DateTime.
    /// </summary>
    public string ResponseDate { get; set; }
    public List<string> MentionUserIds { get; set; }
    public string IssueTitle { get; set; }
    public string IssueId { get; set; }
    public string IssueReporter { get; set; }
    public IssuePriority IssuePriority { get; set; }
}
