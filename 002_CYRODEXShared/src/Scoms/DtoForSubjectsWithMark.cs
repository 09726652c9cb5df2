/*
 * Combines a student's entry for one subject with the subject's theory and practical limits,
 * evaluation entries, publication state, optional flag and practical absence flag.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForSubjectsWithMark
{
    public int SubjectId { get; set; }
    public string SubjectName { get; set; }
    public string EvaluationName { get; set; }
    public string EvalNo { get; set; }
    public bool IsGrade { get; set; }
    public string RollNo { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public int StudentId { get; set; }
    public string FullName { get; set; }
    /// <summary>
    /// Null until assigned, and each item is one DtoForEvaluationDetails.
    /// </summary>
    public List<CYRODEX.Shared.Scoms.Examinations.DtoForEvaluationDetails> EvaluationDetails { get; set; }
    public bool IsPublished { get; set; }
    /// <summary>
    /// PracticalMark is an int, while the theory and practical limits below are floats.
    /// </summary>
    public int PracticalMark { get; set; }
    public bool PrAbsent { get; set; }
    public bool IsOptional { get; set; }
    public float TheoryFm { get; set; }
    public float TheoryPm { get; set; }
    public float PracticalFm { get; set; }
    public float PracticalPm { get; set; }
    public string Title { get; set; }
}
