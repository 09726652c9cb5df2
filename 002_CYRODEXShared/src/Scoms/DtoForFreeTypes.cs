namespace CYRODEX.Shared.Scoms;

public class DtoForFreeTypes
{
}
