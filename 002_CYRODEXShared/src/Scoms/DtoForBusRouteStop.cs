namespace CYRODEX.Shared.Scoms;

public class DtoForBusRouteStop
{
}
