namespace CYRODEX.Shared.Scoms;

public class DtoForGroupType
{
    public short GroupID { get; set; }
    public string GroupType { get; set; }
}
