/*
 * Contract for a map driven through JSInterop. Markers are keyed by device id, the map can follow
 * one device, and GPS history can be plotted and played back. InitializeMapAsync hands over a
 * DotNetObjectReference so script can call back into the .NET object.
 */
using Microsoft.JSInterop;
using CYRODEX.Shared.GPS;

namespace Allevik.Scoms.Shared.Interface.Map;

public interface IMapInteropService
{
    Task InitializeMapAsync<T>(DotNetObjectReference<T> dotnetRef,
        string mapId, double latitude, double longitude, int zoomLevel) where T : class;
    /// <summary>
    /// time and speed default to null, so a marker can be moved with only its position and vehicle
    /// number.
    /// </summary>
    Task UpdateMarkerAsync(string deviceId, double latitude, double longitude, string vehicleNo,
        string time = null, string speed = null);
    Task PlotHistoryAsync(string selectedDeviceId, string vehicleNo,
        List<GpsDataDto> historyPoints);
    Task FollowDeviceAsync(string deviceId);
    Task ClearFollowDeviceAsync();
    Task RemoveMarkerAsync(string deviceId);
    Task PlayHistoryAsync();
    Task PauseHistoryAsync();
    Task RestartHistory();
    Task ClearHistoryAsync();
    Task ClearAllMarkersExcept(string deviceId);
    Task ResizeMapAsync();
    Task DisposeMapAsync();
}
