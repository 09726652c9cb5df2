/*
 * Wraps the bus tracker GpsDevice REST endpoints, with each method making one HTTP call on the
 * injected client and turning the JSON body into shared DTOs. All paths are relative, so the
 * injected client needs a BaseAddress.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.GPS;
using Allevik.Scoms.Shared.Interface.BusTracker;

namespace Allevik.Scoms.Shared.Services.BusTracker;

public class GpsDeviceClient : IGpsDeviceClient
{
    private HttpClient httpClient;

    public GpsDeviceClient(HttpClient httpClient) => this.httpClient = httpClient;

    public async Task<IEnumerable<GpsDeviceDto>> GetGpsDevicesAsync()
    {
        return await httpClient
            .GetFromJsonAsync<IEnumerable<GpsDeviceDto>>("bustracker/api/1/GpsDevice/getgpsdevices").ConfigureAwait(false);
    }

    /// <summary>
    /// GetFromJsonAsync throws HttpRequestException on a non-success status, so such replies
    /// surface as exceptions rather than null results.
    /// </summary>
    public async Task<GpsDeviceDto> GetGpsDeviceAsync(int id)
    {
        return await this.httpClient.GetFromJsonAsync<GpsDeviceDto>($"bustracker/api/1/GpsDevice/getgpsdevice?id={id}").ConfigureAwait(false);
    }
    /// <summary>
    /// Overload keyed by the string device identifier, which is sent as a query parameter to its
    /// own endpoint.
    /// </summary>
    public async Task<GpsDeviceDto> GetGpsDeviceAsync(string deviceId)
    {
        return await this.httpClient.GetFromJsonAsync<GpsDeviceDto>($"bustracker/api/1/GpsDevice/getgpsdevicebydeviceid?deviceId={deviceId}").ConfigureAwait(false);
    }

    public async Task<Response> SubmitGpsDeviceAsync(GpsDeviceDto gpsDevice)
    {
        var response = await httpClient.PostAsJsonAsync("bustracker/api/1/GpsDevice/submitgpsdevice", gpsDevice).ConfigureAwait(false);

        // The reply body is read as Response whatever the status code.
        return await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
    }

}
