/*
 * Exam-type record that also holds class, section, subject, mark, group and schedule values in one
 * flat object with no logic.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForExamType
{
    public int TypeId { get; set; }
    public int LevelId { get; set; }
    public int ClassId { get; set; }
    public int SectionID { get; set; }
    public bool IsActive { get; set; }
    /// <summary>
    /// AyearId and YearId are separate ints, and both are 0 until set.
    /// </summary>
    public int AyearId { get; set; }
    public string SYear { get; set; }
    public string ClassName { get; set; }
    public string SectionName { get; set; }
    public string ExamType { get; set; }
    public string DetailData { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public bool IsGrade { get; set; }
    /// <summary>
    /// Marks and credit hours are strings here, unlike the ints in DtoForClassSubject, so parsing
    /// them is the caller's job.
    /// </summary>
    public string TheoryFm { get; set; }
    public int CsId { get; set; }
    public string CrHrPr { get; set; }
    public string CrHrTh { get; set; }
    public string PracticalFm { get; set; }
    public string PracticalPm { get; set; }
    public string TheoryPm { get; set; }
    public int SubjectId { get; set; }
    public int Id { get; set; }
    public int ExamTypeId { get; set; }
    public string LevelName { get; set; }
    public string SubjectName { get; set; }
    public string GroupType { get; set; }
    public string StartTime { get; set; }
    public int GroupId { get; set; }
    public bool IsApplicable { get; set; }
    /// <summary>
    /// BsDate and StartTime are strings, and no format is enforced on them.
    /// </summary>
    public string BsDate { get; set; }
    public int DExamTypeId { get; set; }
    public string TemplateType { get; set; }
    public int MasterId { get; set; }
    /// <summary>
    /// A bool flag, not a picture path or URL.
    /// </summary>
    public bool ProfilePicture { get; set; }
    public string ExamSymbolNo { get; set; }
    public string Ch { get; set; }
    public string HouseName { get; set; }
}
