namespace CYRODEX.Shared.Scoms;

public class DtoForBusRoute
{
}
