namespace CYRODEX.Shared.Scoms;

public class DtoForLevels
{
}
