/*
 * Requests a ledger across several exam types for one class, section, office and year.
 */
namespace CYRODEX.Shared.Scoms.Examinations;

public class DtoForMultipleExamLedgerRequest
{
    public System.Collections.Generic.List<short> ExamTypeIds { get; set; }
    public int ClassId { get; set; }
    public int SectionId { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
}
