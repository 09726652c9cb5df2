namespace CYRODEX.Shared.Scoms;

public class DtoForParentShortProfile
{
    public int ParentId { get; set; }
}
