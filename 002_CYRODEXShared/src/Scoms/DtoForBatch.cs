namespace CYRODEX.Shared.Scoms;

public class DtoForBatch
{
    public int Id { get; set; }
    public string Batch { get; set; }
    public string Description { get; set; }
    public string CreatedBy { get; set; }
    public string UpdatedBy { get; set; }
}
