/*
 * Contract for conversations and their messages. Write calls return a nullable DtoForResponse, and
 * reads are scoped by the logged-in id together with its UserType.
 */
using CYRODEX.Shared.Conversation;
using CYRODEX.Shared.Meeting;
using CYRODEX.Shared.Enum;

namespace Allevik.Scoms.Shared.Interface.Conversation;

public interface IConversationService
{
    #region Conversation Endpoint
    Task<DtoForResponse?> SubmitConversationAsync(DtoForConversation conversation);
    /// <summary>
    /// The list is narrowed both by who is asking and by ConversationStatus.
    /// </summary>
    Task<IEnumerable<DtoForConversation>?> GetConversationsAsync(int loggedInId, UserType user, ConversationStatus conversationStatus);
    Task<DtoForResponse?> UpdateConversationStatusAsync(DtoForConversationStatus conversationStatus);
    #endregion
    #region Message Endpoint
    Task<DtoForResponse?> SubmitMessageAsync(DtoForMessage message);
    Task<DtoForResponse?> DeleteMessageAsync(DtoForDeleteMessage deleteMessage);
    /// <summary>
    /// offSet and limit select a slice of one conversation's messages rather than all of them, and
    /// the caller's id and type are passed with them.
    /// </summary>
    Task<DtoForMessageReturn?> GetMessagesByConversationIdAsync(int conversationId, int loggedInId, UserType loggedInUserType, int offSet, int limit);
    #endregion
}
