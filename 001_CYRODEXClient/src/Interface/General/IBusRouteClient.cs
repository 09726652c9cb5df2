/*
 * Declares async calls to save a bus route, fetch one by its short route id and list routes.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General;

public interface IBusRouteClient
{
    Task<Response> SubmitBusRouteAsync(DtoForBusRoute busRoute);
    Task<DtoForBusRoute> GetBusRouteAsync(short routeId);
    /// <summary>
    /// officeId defaults to 0 when omitted through this interface.
    /// </summary>
    Task<List<DtoForBusRoute>> GetBusRoutesAsync(short officeId = 0);
}
