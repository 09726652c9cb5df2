namespace CYRODEX.Shared.Scoms;

public class DtoForSymbolNo
{
    public string Status { get; set; }
    public string SymbolNo { get; set; }
    public string Heading { get; set; }
    public int ExamTypeID { get; set; }
    public int OfficeID { get; set; }
    public int AyearID { get; set; }
    public int ClassId { get; set; }
}
