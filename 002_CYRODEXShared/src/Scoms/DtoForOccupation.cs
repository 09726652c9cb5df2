namespace CYRODEX.Shared.Scoms;

public class DtoForOccupation
{
    public int OccupationID { get; set; }
    public string Occupation { get; set; }
}
