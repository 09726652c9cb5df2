/*
 * Request to move marks from FromSubjectId to ToSubjectId for listed students in a class, section
 * and exam type.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForMoveSubjectMark
{
    public int FromSubjectId { get; set; }
    public int ToSubjectId { get; set; }
    public int ExamTypeId { get; set; }
    public int ClassId { get; set; }
    public int SectionId { get; set; }
    public int StaffId { get; set; }
    /// <summary>
    /// Null until a caller assigns the student ids.
    /// </summary>
    public List<int> StudentIds { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public bool IsOptional { get; set; }
}
