/*
 * A student's evaluation entries with name, roll, class, section, office, year, evaluation name
 * and a grading flag.
 */
namespace CYRODEX.Shared.Scoms.Examinations;

public class DtoForStudentsEvaluationDetail
{
    /// <summary>
    /// Null until assigned, and each item has the same shape as in DtoForSubjectsWithMark.
    /// </summary>
    public List<DtoForEvaluationDetails> EvaluationDetails { get; set; }
    public bool IsGrade { get; set; }
    public string RollNo { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public string EvaluationName { get; set; }
    public int StudentId { get; set; }
    public string FullName { get; set; }
    public string ClassName { get; set; }
    public string SectionName { get; set; }
}
