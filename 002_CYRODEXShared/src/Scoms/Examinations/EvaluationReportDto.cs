namespace CYRODEX.Shared.Scoms.Examinations;

public class EvaluationReportDto
{
    public string Data { get; set; }
}
