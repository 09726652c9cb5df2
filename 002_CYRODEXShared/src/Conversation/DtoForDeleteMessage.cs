/*
 * Asks to delete one message, naming the logged-in user by id and UserType and giving the
 * MessageDeleteType to apply.
 */
namespace CYRODEX.Shared.Conversation;

public class DtoForDeleteMessage
{
    public int MessageId { get; set; }
    public int LoggedInId { get; set; }
    public CYRODEX.Shared.Enum.UserType LoggedInUserType { get; set; }
    public CYRODEX.Shared.Enum.MessageDeleteType MessageDeleteType { get; set; }
}
