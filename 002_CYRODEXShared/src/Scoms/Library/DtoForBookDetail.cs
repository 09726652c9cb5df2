namespace CYRODEX.Shared.Scoms.Library;

public class DtoForBookDetail
{
    public int NameId { get; set; }
    public string RecDate { get; set; }
    public string CurSymbol { get; set; }
    public int DetailId { get; set; }
    public string Authors { get; set; }
    public string BillNo { get; set; }
    public int PublisherId { get; set; }
    public string InternalBook { get; set; }
    public int SupplierId { get; set; }
}
