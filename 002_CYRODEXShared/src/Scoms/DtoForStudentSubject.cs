/*
 * Carries a request to set optional subjects for the students of one class, section, subject, year
 * and office, with a staff id and a list of students. Each student entry holds the subject being
 * set, its optional flag, and the subjects the student already has as DtoForStudentExistingSubject
 * rows.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForStudentSubject
{
    public int ClassId { get; set; }
    public short SectionId { get; set; }    
    public short SubjectId { get; set; }    
    public short YearId { get; set; }
    public short OfficeId { get; set; }
    public string? TenantId { get; set; }
    public int StaffId { get; set; }
    public List<StudentInfoForOptionalSubject>? StudentsInfo { get; set; }   
}

public class StudentInfoForOptionalSubject
{
    public int RecNo { get; set; }
    public short RollNo { get; set; }
    public int StudentId { get; set; }
    public string? SectionName { get; set; }
    public bool IsOptional { get; set; }
    public short SubjectId { get; set; }
    public string? SubjectName { get; set; }
    /// <summary>
    /// Starts as an empty list, unlike StudentsInfo above, which stays null until assigned.
    /// </summary>
    public List<DtoForStudentExistingSubject>? ExistingOptionalSubjects { get; set; } = new();
    public string? StudentName { get; set; }
}

public class DtoForStudentExistingSubject
{
    public int StudentId { get; set; }
    public short SubjectId { get; set; }
    public bool IsOptional { get; set; }
    public string? SubjectName { get; set; }
}
