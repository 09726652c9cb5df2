namespace CYRODEX.Shared.Scoms;

public class DtoForUpdateDsBr
{
    public string DsBr { get; set; }
    public string LastUpdatedBy { get; set; }
    public DateTime LastUpdatedDateTime { get; set; }
}
