/*
 * An issue with its reporter, status, priority, report target and list of responses.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Scoms;

public class DtoForIssueReport
{
    /// <summary>
    /// Not initialized, so it stays null until responses are assigned.
    /// </summary>
    public List<DtoForIssueResponse> IssueResponse { get; set; }
    public CYRODEX.Shared.Dtos.Auth.DtoForIssueReporter IssueReporter { get; set; }
    public string Id { get; set; }
    public string IssueTitle { get; set; }
    public CYRODEX.Shared.Enum.IssueStatus IssueStatus { get; set; }
    public string IssueDescription { get; set; }
    /// <summary>
    /// A nullable Guid that stays null unless an issue type is set.
    /// </summary>
    public Guid? TenantIssueType { get; set; }
    public CYRODEX.Shared.Scoms.IssuePriority IssuePriority { get; set; }
    public string LastUpdateBy { get; set; }
    public IssueReportTo ReportTo { get; set; }
    public DateTime IssueCreatedDate { get; set; }
}
