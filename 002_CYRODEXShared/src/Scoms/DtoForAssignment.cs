/*
 * Plain settable-property record for an assignment entry, with no logic or validation of its own.
 * It holds ids, text, two enum selectors from CYRODEX.Shared.Enum and a list of image URLs.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Scoms;

public class DtoForAssignment
{
    public short ClassId { get; set; }
    public short SectionId { get; set; }
    public int AssignmentId { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public string Assignment { get; set; }
    public short StaffId { get; set; }
    public string UserId { get; set; }
    public string TenantId { get; set; }
    public FileRequestFor RequestFor { get; set; }
    public FileSubRequestType SubRequestType { get; set; }
    public DateTime USd { get; set; }
    public short SubjectId { get; set; }
    /// <summary>
    /// Not initialized, so it stays null until a caller assigns a list, and readers should check
    /// for null before iterating.
    /// </summary>
    public List<string> ImageUrls { get; set; }
    public string SaveDate { get; set; }
    public int LevelId { get; set; }
    public string SubjectName { get; set; }
    public string ClassName { get; set; }
    public string SectionName { get; set; }
}
