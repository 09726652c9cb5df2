/*
 * Wraps a list of StudentExamDto rows under Data.
 */
namespace CYRODEX.Shared.Scoms.Examinations;

public class EvaluationReportDto
{
    public List<StudentExamDto> Data { get; set; }
}
