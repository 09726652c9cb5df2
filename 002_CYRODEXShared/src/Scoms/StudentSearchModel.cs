namespace CYRODEX.Shared.Scoms;

public class StudentSearchModel
{
    public int YearId { get; set; }
    public int OfficeId { get; set; }
    public string Status { get; set; }
    public string FreeType { get; set; }
    public string BusStop { get; set; }
    public string DsBr { get; set; }
}
