namespace CYRODEX.Shared.Scoms;

public class DtoForUpdateClassSubect
{
    public int CsId { get; set; }
    public string CrHrPr { get; set; }
    public string CrHrTh { get; set; }
    public bool IsGrade { get; set; }
    public string PracticalFm { get; set; }
    public string PracticalPm { get; set; }
    public string TheoryFm { get; set; }
    public string TheoryPm { get; set; }
}
