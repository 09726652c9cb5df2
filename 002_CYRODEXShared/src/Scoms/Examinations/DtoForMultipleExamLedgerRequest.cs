namespace CYRODEX.Shared.Scoms.Examinations;

public class DtoForMultipleExamLedgerRequest
{
    public string ExamTypeIds { get; set; }
    public int ClassId { get; set; }
    public int SectionId { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
}
