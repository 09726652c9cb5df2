namespace CYRODEX.Shared.Scoms;

public class DtoForGroupType
{
}
