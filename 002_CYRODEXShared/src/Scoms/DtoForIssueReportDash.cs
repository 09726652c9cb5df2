namespace CYRODEX.Shared.Scoms;

public class DtoForIssueReportDash
{
    public int UserId { get; set; }
    public string UserFullName { get; set; }
    public string IssueStatus { get; set; }
    public string IssueCreatedDate { get; set; }
    public string TenantIssueType { get; set; }
    public string ResponseDate { get; set; }
    public string MentionUserIds { get; set; }
    public string IssueTitle { get; set; }
    public int IssueId { get; set; }
}
