/*
 * Request to issue grade sheets for a class, section and exam type, selecting the sheets by
 * MasterIds.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForGradeSheetIssue
{
    public int OfficeId { get; set; }
    public int ClassId { get; set; }
    public int ExamTypeId { get; set; }
    public int SectionId { get; set; }
    public int YearId { get; set; }
    /// <summary>
    /// Not initialized, so it stays null until a caller supplies the ids.
    /// </summary>
    public System.Collections.Generic.List<int> MasterIds { get; set; }
    public int StaffId { get; set; }
    public string IssueComments { get; set; }
}
