namespace CYRODEX.Shared.Scoms.Examinations;

public class DtoForEvaluationSubjectClassEntry
{
}
