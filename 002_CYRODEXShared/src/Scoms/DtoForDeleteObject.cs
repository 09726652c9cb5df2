namespace CYRODEX.Shared.Scoms;

public class DtoForDeleteObject
{
}
