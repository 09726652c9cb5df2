/*
 * Declares async calls to save a bus stop, list all bus stops and fetch one by its short id.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General;

public interface IBusStopClient
{
    Task<Response> SubmitBusStopAsync(DtoForBusStop busStop);
    Task<List<DtoForBusStop>> BusStopsAsync();
    Task<DtoForBusStop> BusStopAsync(short Id);
}
