/*
 * Empty type with no properties, so an instance carries no data.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForBusRouteStopTracking
{
}
