/*
 * Contract to list, read and submit GPS devices, where a single device can be read by its int id
 * or its string device id.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.GPS;

namespace Allevik.Scoms.Shared.Interface.BusTracker;

public interface IGpsDeviceClient
{
    Task<IEnumerable<GpsDeviceDto>?> GetGpsDevicesAsync();
    Task<GpsDeviceDto?> GetGpsDeviceAsync(int id);
    Task<GpsDeviceDto?> GetGpsDeviceAsync(string deviceId);
    Task<Response> SubmitGpsDeviceAsync(GpsDeviceDto gpsDevice);
}
