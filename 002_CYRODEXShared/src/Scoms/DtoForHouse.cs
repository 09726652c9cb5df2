namespace CYRODEX.Shared.Scoms;

public class DtoForHouse
{
}
