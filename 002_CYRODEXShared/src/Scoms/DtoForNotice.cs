/*
 * A notice with title, text, images, audience, publish and pop-up flags, an expiry, and creation
 * and update audit fields.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForNotice
{
    public bool IsPublished { get; set; }
    public CYRODEX.Shared.Enum.Audience Audience { get; set; }
    public string Title { get; set; }
    public DateTime CreatedDateTime { get; set; }
    public string Notice { get; set; }
    /// <summary>
    /// Not initialized, so it stays null until a caller assigns it.
    /// </summary>
    public List<string> ImageUrls { get; set; }
    public int TypeId { get; set; }
    public int LevelId { get; set; }
    public int ClassID { get; set; }
    public int ParentId { get; set; }
    public int StaffId { get; set; }
    public int NoticeId { get; set; }
    public bool AllowPopUp { get; set; }
    /// <summary>
    /// ExpiredOn and SaveDate are strings, unlike the DateTime audit fields.
    /// </summary>
    public string ExpiredOn { get; set; }
    public string UserId { get; set; }
    public string SaveDate { get; set; }
    public int CreatedBy { get; set; }
    /// <summary>
    /// CUserID is a short and MUserId a string, kept beside the int CreatedBy and LastUpdatedBy,
    /// and nothing here keeps them consistent.
    /// </summary>
    public short CUserID { get; set; }
    public string MUserId { get; set; }
    public DateTime MDate { get; set; }
    public DateTime LastUpdatedDateTime { get; set; }
    public int LastUpdatedBy { get; set; }
    public int YearId { get; set; }
    public int OfficeId { get; set; }
}
