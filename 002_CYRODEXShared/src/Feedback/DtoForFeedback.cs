/*
 * Carries one feedback entry: its text, the product it concerns, whom it is submitted to, the Guid
 * ids it is for, and an integer rating.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Feedback;

public class DtoForFeedback
{
    public string Feedback { get; set; }
    public ProductList Product { get; set; }
    public DateTime CreatedOn { get; set; }
    public System.Collections.Generic.List<System.Guid> FeedbackFor { get; set; }
    public IssueReportTo SubmitTo { get; set; }
    /// <summary>
    /// Rating is a plain int, and no range is enforced here.
    /// </summary>
    public int Rating { get; set; }
}
