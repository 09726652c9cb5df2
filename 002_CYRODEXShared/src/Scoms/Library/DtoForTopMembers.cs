/*
 * Describes one member by id, type, name, email and photo text, together with that member's
 * IssueCount.
 */
namespace CYRODEX.Shared.Scoms.Library;

public class DtoForTopMembers
{
    public int MemberId { get; set; }
    public string MemberType { get; set; }
    public string MemberName { get; set; }
    public string Email { get; set; }
    public string Photo { get; set; }
    public int IssueCount { get; set; }
}
