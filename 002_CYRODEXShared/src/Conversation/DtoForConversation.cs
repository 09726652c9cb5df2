/*
 * Describes a conversation between a sender and a receiver, each named by an id and a UserType,
 * with the last message's content and time and a DtoForMessageReturn holding messages and their
 * TotalRows count.
 */
namespace CYRODEX.Shared.Conversation;

public class DtoForConversation
{
    public int SenderId { get; set; }
    public CYRODEX.Shared.Enum.UserType SenderType { get; set; }
    public int ReceiverId { get; set; }
    public CYRODEX.Shared.Enum.UserType ReceiverType { get; set; }
    public int ReferenceId { get; set; }
    public string Name { get; set; }
    public string ReferenceName { get; set; }
    /// <summary>
    /// IsSenderView and IsReceiverView are separate flags, one for each side of the conversation.
    /// </summary>
    public bool IsSenderView { get; set; }
    public bool IsReceiverView { get; set; }
    public string Photo { get; set; }
    public DateTime LastMessageAt { get; set; }
    public DtoForMessageReturn ConversationMessages { get; set; }
    public int ConversationId { get; set; }
    public string LastContent { get; set; }
    public int StaffId { get; set; }
    public int TypeId { get; set; }
    /// <summary>
    /// SentAt is a string here, while LastMessageAt is a DateTime.
    /// </summary>
    public string SentAt { get; set; }
    public int MessageId { get; set; }
    public int ClassID { get; set; }
}
