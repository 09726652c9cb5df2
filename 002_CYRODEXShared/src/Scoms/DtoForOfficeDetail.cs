namespace CYRODEX.Shared.Scoms;

public class DtoForOfficeDetail
{
    public short OfficeId { get; set; }
    public string Name { get; set; }
    public string Address { get; set; }
    public string PhoneNo { get; set; }
    public CYRODEX.Shared.Enum.AcademicOfficeType TypeId { get; set; }
}
