using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Feedback;

public class DtoForFeedback
{
    public string Feedback { get; set; }
    public ProductList Product { get; set; }
    public DateTime CreatedOn { get; set; }
    public string FeedbackFor { get; set; }
    public IssueReportTo SubmitTo { get; set; }
    public string Rating { get; set; }
}
