/*
 * Wraps a list of DtoForMessage with a separate TotalRows count, which is its own property and
 * need not equal Messages.Count.
 */
namespace CYRODEX.Shared.Conversation;

public class DtoForMessageReturn
{
    public List<DtoForMessage> Messages { get; set; }
    public int TotalRows { get; set; }
}
