/*
 * Submits board marks for one office, year and class: a list of per-student marks, the created and
 * updated user ids, and TheoryFm and PracticalFm values held once for the whole list rather than
 * per student.
 */
namespace CYRODEX.Shared.Dtos.Scoms.UgcReport;

public class DtoForBoardMarksEntry
{
    public System.Collections.Generic.List<CYRODEX.Shared.Dtos.Scoms.UgcReport.DtoForBoardStudentMark> BoardStudentMarks { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public int ClassId { get; set; }
    public int CreatedBy { get; set; }
    public int LastUpdatedBy { get; set; }
    public decimal PracticalFm { get; set; }
    public decimal TheoryFm { get; set; }
}
