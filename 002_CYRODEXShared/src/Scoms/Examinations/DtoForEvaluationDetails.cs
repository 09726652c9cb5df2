/*
 * One evaluation entry for a subject: its name, number, id and full mark, with EvalNo and FullMark
 * kept as decimals.
 */
namespace CYRODEX.Shared.Scoms.Examinations;

public class DtoForEvaluationDetails
{
    public decimal EvalNo { get; set; }
    public int SubjectId { get; set; }
    public string SubjectName { get; set; }
    public string EvaluationName { get; set; }
    public decimal FullMark { get; set; }
    public int EvaluationId { get; set; }
}
