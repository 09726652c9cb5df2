/*
 * Update request for one class-subject row keyed by CsId, holding CrHr, Fm and Pm values as ints
 * along with the IsGrade flag.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForUpdateClassSubect
{
    public int CsId { get; set; }
    public int CrHrPr { get; set; }
    public int CrHrTh { get; set; }
    public bool IsGrade { get; set; }
    public int PracticalFm { get; set; }
    public int PracticalPm { get; set; }
    public int TheoryFm { get; set; }
    public int TheoryPm { get; set; }
}
