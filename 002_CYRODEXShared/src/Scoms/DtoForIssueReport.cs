using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Scoms;

public class DtoForIssueReport
{
    public string IssueResponse { get; set; }
    public string IssueReporter { get; set; }
    public int Id { get; set; }
    public string IssueTitle { get; set; }
    public string IssueStatus { get; set; }
    public string IssueDescription { get; set; }
    public string TenantIssueType { get; set; }
    public string IssuePriority { get; set; }
    public string LastUpdateBy { get; set; }
    public IssueReportTo ReportTo { get; set; }
    public DateTime IssueCreatedDate { get; set; }
}
