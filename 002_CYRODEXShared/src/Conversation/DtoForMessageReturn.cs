namespace CYRODEX.Shared.Conversation;

public class DtoForMessageReturn
{
    public string Messages { get; set; }
    public string TotalRows { get; set; }
}
