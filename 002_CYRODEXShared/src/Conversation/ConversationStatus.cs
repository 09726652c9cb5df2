/*
 * Two states a conversation can be in: Active, which is value 0 and so the default, and Archived,
 * which is 1.
 */
namespace CYRODEX.Shared.Conversation;

public enum ConversationStatus
{
    Active,
    Archived
}
