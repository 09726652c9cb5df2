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
    public string EvaluationDetails { get; set; }
    public bool IsPublished { get; set; }
    public int PracticalMark { get; set; }
    public bool PrAbsent { get; set; }
    public bool IsOptional { get; set; }
    public string TheoryFm { get; set; }
    public string TheoryPm { get; set; }
    public string PracticalFm { get; set; }
    public string PracticalPm { get; set; }
    public string Title { get; set; }
}
