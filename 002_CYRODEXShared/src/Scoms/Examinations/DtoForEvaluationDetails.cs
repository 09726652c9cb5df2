namespace CYRODEX.Shared.Scoms.Examinations;

public class DtoForEvaluationDetails
{
    public int EvalNo { get; set; }
    public int SubjectId { get; set; }
    public string SubjectName { get; set; }
    public string EvaluationName { get; set; }
    public string FullMark { get; set; }
}
