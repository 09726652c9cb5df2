/*
 * Describes one message in a conversation: its content, an optional DocPath, sender details, the
 * time it was sent and the conversation it belongs to.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Conversation;

public class DtoForMessage
{
    public MessageDeleteType MessageDeleteType { get; set; }
    public int MsgSenderId { get; set; }
    /// <summary>
    /// MsgSenderType is a UserType enum, while SenderType and ReceiverType below are strings, so
    /// the two sender fields cannot be swapped for one another.
    /// </summary>
    public UserType MsgSenderType { get; set; }
    public string Content { get; set; }
    public int MessageId { get; set; }
    public bool IsSending { get; set; }
    public string DocPath { get; set; }
    public string MsgSenderName { get; set; }
    public int StaffId { get; set; }
    public int TypeId { get; set; }
    public DateTime SentAt { get; set; }
    public int SenderId { get; set; }
    public string SenderType { get; set; }
    /// <summary>
    /// ReferenceId is a string here but an int in DtoForConversation.
    /// </summary>
    public string ReferenceId { get; set; }
    public int ReceiverId { get; set; }
    public string ReceiverType { get; set; }
    public int ClassID { get; set; }
    public int ConversationId { get; set; }
}
