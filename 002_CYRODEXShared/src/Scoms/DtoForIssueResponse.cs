/*
 * One response to an issue, with its author, time and mentioned user ids; the list is null until
 * set.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForIssueResponse
{
    public string IssueId { get; set; }
    public string Response { get; set; }
    public string ResponseBy { get; set; }
    public DateTime ResponseDate { get; set; }
    public List<string> MentionUserIds { get; set; }
}
