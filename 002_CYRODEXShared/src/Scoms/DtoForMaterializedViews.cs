namespace CYRODEX.Shared.Scoms;

public class DtoForMaterializedViews
{
    public bool IsBillActive { get; set; }
    public bool IsBillPrinted { get; set; }
    public int OfficeId { get; set; }
    public string Ref { get; set; }
    public string BillDate { get; set; }
    public string Key { get; set; }
}
