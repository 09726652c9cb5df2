/*
 * Declares async calls to save, list, fetch and delete bus route stops; pickup and drop-off
 * updates accept either a list or a single stop.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General;

public interface IBusRouteStopClient
{
    Task<Response> SubmitBusRouteStopAsync(List<DtoForBusRouteStop> routeStops);
    Task<Response> UpdatePickupAndDropOffAsync(List<DtoForBusRouteStop> routeStops);
    Task<Response> UpdatePickupAndDropOffAsync(DtoForBusRouteStop routeStops);
    Task<List<DtoForBusRouteStop>> BusRouteStopsAsync();
    Task<List<DtoForBusRouteStop>> BusRouteStopsAsync(short officeId);
    /// <summary>
    /// BusRouteStopAsync and BusRouteStopByBusStopAsync both take one short, so the method chosen,
    /// not the argument, decides which lookup runs.
    /// </summary>
    Task<DtoForBusRouteStop> BusRouteStopAsync(short Id);
    Task<DtoForBusRouteStop> BusRouteStopByBusStopAsync(short Id);
    Task<List<DtoForBusRouteStop>> BusStopsByRouteAsync(short routeId);
    Task<Response> DeleteBusRouteStopAsync(short id);
}
