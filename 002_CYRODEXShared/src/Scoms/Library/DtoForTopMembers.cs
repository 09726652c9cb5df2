namespace CYRODEX.Shared.Scoms.Library;

public class DtoForTopMembers
{
    public int MemberId { get; set; }
    public string MemberType { get; set; }
}
