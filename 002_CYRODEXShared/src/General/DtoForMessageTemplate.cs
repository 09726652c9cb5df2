/*
 * Carries a message template's subject, body, description and type, together with its creation and
 * update stamps.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.General;

public class DtoForMessageTemplate
{
    public int Id { get; set; }
    public string TemplateBody { get; set; }
    /// <summary>
    /// The creator and updater ids are short, which holds at most 32767, unlike the int user ids in
    /// other DTOs here.
    /// </summary>
    public short UpdatedBy { get; set; }
    public DateTime UpdatedDateTime { get; set; }
    public DateTime CreatedDateTime { get; set; }
    public short CreatedBy { get; set; }
    public string Subject { get; set; }
    public string Description { get; set; }
    public CYRODEX.Shared.Enum.MessageTemplateType Type { get; set; }
}
