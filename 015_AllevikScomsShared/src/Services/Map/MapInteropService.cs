/*
 * Forwards map operations from .NET to a browser-side JavaScript object named mapInterop through
 * IJSRuntime, with one method per script function. Each call passes its arguments positionally and
 * awaits completion without returning data. InitializeMapAsync gives the script a
 * DotNetObjectReference, so JavaScript can call back into that .NET object, and this service never
 * disposes it.
 */
using Microsoft.JSInterop;
using CYRODEX.Shared.GPS;
using Allevik.Scoms.Shared.Interface.Map;

namespace Allevik.Scoms.Shared.Services.Map;

public class MapInteropService: IMapInteropService
{
    private readonly IJSRuntime _jsRuntime;

    public MapInteropService(IJSRuntime jsRuntime)
    {
        _jsRuntime = jsRuntime;
    }

    /// <summary>
    /// The generic constraint lets any class instance be wrapped. The arguments are matched to
    /// initializeMap's parameters by position, so their order must follow the script.
    /// </summary>
    public async Task InitializeMapAsync<T>(DotNetObjectReference<T> dotnetRef, string mapId, double latitude, double longitude, int zoomLevel) where T : class
    {
     
        // ConfigureAwait(false) lets the code after the await continue without returning to the
        // captured synchronization context.
        await _jsRuntime.InvokeVoidAsync("mapInterop.initializeMap",
            dotnetRef, mapId, latitude, longitude, zoomLevel).ConfigureAwait(false);
    }

    /// <summary>
    /// time and speed default to null and are still sent as JavaScript null, so the script always
    /// receives six arguments.
    /// </summary>
    public async Task UpdateMarkerAsync(string deviceId, double latitude, double longitude, string vehicleNo, string time = null, string speed = null)
    {
        await _jsRuntime.InvokeVoidAsync("mapInterop.updateMarker", deviceId, latitude, longitude, vehicleNo, time, speed).ConfigureAwait(false);
    }

    /// <summary>
    /// The JS runtime serializes historyPoints to JSON, so a long history means a large interop
    /// payload.
    /// </summary>
    public async Task PlotHistoryAsync(string selectedDeviceId, string vehicleNo, List<GpsDataDto> historyPoints)
    {
       
           await _jsRuntime.InvokeVoidAsync("mapInterop.plotHistory", selectedDeviceId, vehicleNo, historyPoints).ConfigureAwait(false);
    }

    public async Task FollowDeviceAsync(string deviceId)
    {
        await _jsRuntime.InvokeVoidAsync("mapInterop.followDevice", deviceId).ConfigureAwait(false);
    }

    public async Task ClearFollowDeviceAsync()
    {
        await _jsRuntime.InvokeVoidAsync("mapInterop.clearFollowDevices").ConfigureAwait(false);
    }

    public async Task RemoveMarkerAsync(string deviceId)
    {
        await _jsRuntime.InvokeVoidAsync("mapInterop.removeMarker", deviceId).ConfigureAwait(false);
    }

    public async Task PlayHistoryAsync()
    {
        await _jsRuntime.InvokeVoidAsync("mapInterop.playHistory").ConfigureAwait(false);
    }

    public async Task PauseHistoryAsync()
    {
        await _jsRuntime.InvokeVoidAsync("mapInterop.pauseHistory").ConfigureAwait(false);
    }

    public async Task RestartHistory()
    {
        await _jsRuntime.InvokeVoidAsync("mapInterop.restartHistory").ConfigureAwait(false);
    }

    public async Task ClearHistoryAsync()
    {
        await _jsRuntime.InvokeVoidAsync("mapInterop.clearHistory").ConfigureAwait(false);
    }

    public async Task ClearAllMarkersExcept(string deviceId)
    {
        // deviceId names the one marker the script keeps.
        await _jsRuntime.InvokeVoidAsync("mapInterop.clearAllMarkersExcept", deviceId).ConfigureAwait(false);
    }

    public async Task ResizeMapAsync()
    {
        await _jsRuntime.InvokeVoidAsync("mapInterop.resizeMap").ConfigureAwait(false);
    }

    public async Task DisposeMapAsync()
    {
        // This tears down only the script-side map. The IJSRuntime and any DotNetObjectReference
        // still belong to the caller.
        await _jsRuntime.InvokeVoidAsync("mapInterop.disposeMap").ConfigureAwait(false);
    }
}
