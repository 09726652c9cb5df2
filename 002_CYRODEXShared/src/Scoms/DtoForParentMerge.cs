namespace CYRODEX.Shared.Scoms;

public class DtoForParentMerge
{
}
