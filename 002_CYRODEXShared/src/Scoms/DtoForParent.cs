namespace CYRODEX.Shared.Scoms;

public class DtoForParent
{
    public int ParentId { get; set; }
    public bool ProfileUpdated { get; set; }
}
