/*
 * Wraps a list of EvaluationDto rows under Data.
 */
namespace CYRODEX.Shared.Scoms.Examinations;

public class EvaluationWrapperDto
{
    public List<CYRODEX.Shared.Scoms.EvaluationDto> Data { get; set; }
}
