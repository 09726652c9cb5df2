/*
 * Identifies the marks to delete by class, section, exam type, subject, office and year.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForDeleteMark
{
    public int ClassId { get; set; }
    public int SectionId { get; set; }
    public int ExamTypeId { get; set; }
    public int SubjectId { get; set; }
    public int YearId { get; set; }
    public int OfficeId { get; set; }
}
