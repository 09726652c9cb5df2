/*
 * Declares a class with no members, so its instances carry no data.
 */
namespace CYRODEX.Shared.Conversation;

public class DtoForConversationStatus
{
}
