/*
 * Describes one subject as set for a class, level, exam type and year, with theory and practical
 * Fm, Pm and CrHr values, a code and grade and active flags.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForSubject
{
    public bool IsActive { get; set; }
    public bool IsGrade { get; set; }
    /// <summary>
    /// These Fm, Pm and CrHr values are strings here, while DtoForUpdateClassSubect holds the same
    /// names as ints, so callers convert between the two.
    /// </summary>
    public string TheoryFm { get; set; }
    public int CsId { get; set; }
    public string CrHrPr { get; set; }
    public string CrHrTh { get; set; }
    public string PracticalFm { get; set; }
    public string PracticalPm { get; set; }
    public string TheoryPm { get; set; }
    public int ClassId { get; set; }
    public int SubjectId { get; set; }
    public int Id { get; set; }
    public int LevelId { get; set; }
    public string LevelName { get; set; }
    public string ClassName { get; set; }
    public string SubjectName { get; set; }
    public string ExamType { get; set; }
    public int ExamTypeID { get; set; }
    public string SCode { get; set; }
    public int AyearId { get; set; }
}
