/*
 * Subject settings for a class in an office and year. They cover marks, credit hours, codes, and
 * flags such as major, derived, extra and optional.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForClassSubject
{
    public int SubjectId { get; set; }
    public string SubjectName { get; set; }
    public int ClassId { get; set; }
    public bool IsActive { get; set; }
    public bool IsGrade { get; set; }
    /// <summary>
    /// Mark and credit-hour values are ints here, but DtoForExamType holds fields of the same names
    /// as strings, so moving data between the two needs conversion.
    /// </summary>
    public int TheoryFm { get; set; }
    public int CsId { get; set; }
    public int CrHrPr { get; set; }
    public int CrHrTh { get; set; }
    public int PracticalFm { get; set; }
    public int PracticalPm { get; set; }
    public int TheoryPm { get; set; }
    public int Id { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public bool IsMajor { get; set; }
    public bool IsDerived { get; set; }
    public int LevelId { get; set; }
    public string SCode { get; set; }
    public string PCode { get; set; }
    public bool IsExtra { get; set; }
    public bool IsOptional { get; set; }
}
