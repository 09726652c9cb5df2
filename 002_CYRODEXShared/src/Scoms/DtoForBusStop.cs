namespace CYRODEX.Shared.Scoms;

public class DtoForBusStop
{
}
