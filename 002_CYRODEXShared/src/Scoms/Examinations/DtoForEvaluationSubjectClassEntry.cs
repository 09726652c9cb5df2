namespace CYRODEX.Shared.Scoms.Examinations;

public class DtoForEvaluationSubjectClassEntry
{
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public decimal FullMark { get; set; }
    public bool IsActive { get; set; }
}
