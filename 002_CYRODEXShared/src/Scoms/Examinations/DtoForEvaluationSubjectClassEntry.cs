/*
 * Sets the full mark of one evaluation for a class and exam type within an office and year. An
 * active flag switches the entry on or off.
 */
namespace CYRODEX.Shared.Scoms.Examinations;

public class DtoForEvaluationSubjectClassEntry
{
    public int Id { get; set; }
    public int EvaluationId { get; set; }
    public string EvaluationName { get; set; }
    public short ClassId { get; set; }
    public short ExamTypeId { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public decimal FullMark { get; set; }
    public bool IsActive { get; set; }
}
