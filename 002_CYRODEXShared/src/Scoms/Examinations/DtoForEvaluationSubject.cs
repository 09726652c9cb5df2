/*
 * Pairs an evaluation id with its display name.
 */
namespace CYRODEX.Shared.Scoms.Examinations;

public class DtoForEvaluationSubject
{
    public string EvaluationName { get; set; }
    public int EvaluationId { get; set; }
}
