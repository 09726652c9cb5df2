/*
 * Contract for tracking buses on a route. It covers route-keyed tracking lookups, starting and
 * stopping tracking, submitting locations, and reading real-time GPS, GPS history, an overview and
 * over-speed logs. Reads return nullable results, so callers must handle null.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.GPS;
using Allevik.Scoms.Shared.Dtos.BusTracker;

namespace Allevik.Scoms.Shared.Interface.BusTracker;

public interface IBusTrackerService
{
    Task<BusTrackingDto?> GetBusTrackingDetailsAsync(int routeId);
    Task<BusTrackingDto?> GetBusTrackingAsync(int routeId, int staffId);
    Task<Response> StartTrackingAsync(StartTrackingDto startTracking);
    Task<Response> StopTrackingAsync(int routeId);
    Task<Response> SubmitLocationAsync(BusLocationsTrackingDto busLocation);
    /// <summary>
    /// Batch form of SubmitLocationAsync that returns one Response for the whole list.
    /// </summary>
    Task<Response> SubmitLocationsAsync(List<BusLocationsTrackingDto> busLocations);
    /// <summary>
    /// Each string key maps to its own sequence of GPS points.
    /// </summary>
    Task<Dictionary<string, IEnumerable<GpsDataDto>>?> GetRealTimeGpsDataAsync(RealTimeGpsRequest gpsRequest);
    Task<IEnumerable<GpsDataDto>?> GetGpsDataHistoryAsync(GpsHistoryRequestDto gpsHistoryRequest);
    Task<GpsOverviewDto?> GetGpsOverviewAsync();
    Task<IEnumerable<OverSpeedLogDto>?> GetOverSpeedLogAsync();
}
