/*
 * Notification record with a type, reference, text and audience. It targets recipients by class,
 * section, a global flag, or lists of parent and staff ids.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Scoms;

public class DtoForNotifications
{
    public NotificationTypes NotificationType { get; set; }
    public int RefId { get; set; }
    public string NotificationDetail { get; set; }
    public DateTime CreatedDateTime { get; set; }
    public CYRODEX.Shared.Enum.Audience Audience { get; set; }
    public string TenantId { get; set; }
    public bool AllowPopUp { get; set; }
    public string ExpiredOn { get; set; }
    /// <summary>
    /// INoticeService and INotificationsClient are plain strings despite their interface-like
    /// names.
    /// </summary>
    public string INoticeService { get; set; }
    public string INotificationsClient { get; set; }
    public int ClassId { get; set; }
    public bool AllSections { get; set; }
    public int SectionId { get; set; }
    public bool IsGlobalNotice { get; set; }
    /// <summary>
    /// Both lists start empty, so ids can be added without a null check.
    /// </summary>
    public List<int> ParentIds { get; set; } = new();
    public List<int> StaffIds { get; set; } = new();
    public int NotificationID { get; set; }
    public bool IsViewd { get; set; }
    public int OfficeId { get; set; }
    public int AyearId { get; set; }
}
