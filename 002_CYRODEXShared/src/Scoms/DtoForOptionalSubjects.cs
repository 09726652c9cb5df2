/*
 * Pairs a student, class, section and group with one subject and an optional flag, along with the
 * subjects the student already has as optional.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForOptionalSubjects
{
    public int StudentId { get; set; }
    public bool IsOptional { get; set; }
    public string RecNo { get; set; }
    public int ClassId { get; set; }
    public int SectionID { get; set; }
    public int SubjectId { get; set; }
    public int GroupID { get; set; }
    public string StudentName { get; set; }
    public string RollNo { get; set; }
    /// <summary>
    /// Null until a caller assigns it, and each entry is a DtoForSubject.
    /// </summary>
    public List<DtoForSubject> ExistingOptionalSubjects { get; set; }
    public string SubjectName { get; set; }
}
