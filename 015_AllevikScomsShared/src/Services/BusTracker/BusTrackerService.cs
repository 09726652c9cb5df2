/*
 * Wraps the bus tracker HTTP API: each method sends one request to a path relative to the injected
 * HttpClient and turns the JSON reply into a DTO. Lookups use GET, while commands and GPS queries
 * POST their argument as JSON. Several queries return null on a 204 No Content reply and throw on
 * other failure codes, while the command methods read the body as a Response whatever the status.
 * No state is shared beyond the client.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.GPS;
using Allevik.Scoms.Shared.Dtos.BusTracker;
using Allevik.Scoms.Shared.Interface.BusTracker;
using System.Net;
using System.Net.Http.Json;

namespace Allevik.Scoms.Shared.Services.BusTracker
{
    /// <summary>
    /// The HttpClient is injected, so its base address, headers and lifetime come from whoever
    /// registers this service; the relative paths below need BaseAddress to be set.
    /// </summary>
    public class BusTrackerService(HttpClient httpClient) : IBusTrackerService
    {
        private readonly HttpClient _httpClient = httpClient; 
        public async Task<BusTrackingDto?> GetBusTrackingDetailsAsync(int routeId)
        {
            var response = await _httpClient.GetAsync($"bustracker/api/1/BusTracker/getbustrackingdetails?routeId={routeId}").ConfigureAwait(false);
            // A 204 reply has no body to parse, so it is returned as null before
            // EnsureSuccessStatusCode runs; any other failure status throws HttpRequestException.
            if (response.StatusCode == HttpStatusCode.NoContent)
            {
                return null;
            }
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<BusTrackingDto>().ConfigureAwait(false);
        }
        public async Task<BusTrackingDto?> GetBusTrackingAsync(int routeId, int staffId)
        {
            // Same flow as the route-only lookup with staffId added, e.g. routeId 3 and staffId 12
            // give ?routeId=3&staffId=12.
            var response = await _httpClient.GetAsync($"bustracker/api/1/BusTracker/getbustracking?routeId={routeId}&staffId={staffId}").ConfigureAwait(false);
            if (response.StatusCode == HttpStatusCode.NoContent)
            {
                return null;
            }
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<BusTrackingDto>().ConfigureAwait(false);
        }
        public async Task<Response> StartTrackingAsync(StartTrackingDto startTracking)
        {
            // Serialize the startTracking object before sending the request
            var response = await _httpClient.PostAsJsonAsync("bustracker/api/1/BusTracker/starttracking", startTracking).ConfigureAwait(false);
            // No status check: the body is read as Response whatever the status code, so callers
            // learn the outcome only from the returned Response.
            return await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
        }

        public async Task<Response?> StopTrackingAsync(int routeId)
        {
            // The route id is posted as a bare JSON number, e.g. routeId 7 sends the body 7, not
            // an object.
            var response = await _httpClient.PostAsJsonAsync("bustracker/api/1/BusTracker/stoptracking", routeId).ConfigureAwait(false);
            return await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
        }

        public async Task<Response> SubmitLocationAsync(BusLocationsTrackingDto busLocation)
        {
            var response = await _httpClient.PostAsJsonAsync("bustracker/api/1/BusTracker/submitlocation", busLocation).ConfigureAwait(false);
            return await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
        }
        /// <summary>
        /// The whole batch goes in one request as a JSON array; an empty list still posts [].
        /// </summary>
        public async Task<Response> SubmitLocationsAsync(List<BusLocationsTrackingDto> busLocations)
        {
            var response = await _httpClient.PostAsJsonAsync("bustracker/api/1/BusTracker/submitlocations", busLocations).ConfigureAwait(false);
            return await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
        }

        public async Task<Dictionary<string, IEnumerable<GpsDataDto>>?> GetRealTimeGpsDataAsync(RealTimeGpsRequest gpsRequest)
        {
            var response = await _httpClient.PostAsJsonAsync("bustracker/api/1/BusTracker/getrealtimegpsdata", gpsRequest).ConfigureAwait(false);
            // The result groups GPS points under string keys.
            if (response.StatusCode == HttpStatusCode.NoContent)
            {
                return null;
            }
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<Dictionary<string, IEnumerable<GpsDataDto>>>().ConfigureAwait(false);
        }

        public async Task<IEnumerable<GpsDataDto>?> GetGpsDataHistoryAsync(GpsHistoryRequestDto gpsHistoryRequest)
        {
            // Unlike the other queries, 204 is not treated specially and the status is not checked
            // before the body is parsed.
            var response = await _httpClient.PostAsJsonAsync("bustracker/api/1/BusTracker/getgpsdatahistory", gpsHistoryRequest).ConfigureAwait(false);
            return await response.Content.ReadFromJsonAsync<IEnumerable<GpsDataDto>>().ConfigureAwait(false);
        }
        public async Task<GpsOverviewDto?> GetGpsOverviewAsync()
        {
            // GetFromJsonAsync checks the status itself and throws HttpRequestException on a
            // failure code.
            return await _httpClient.GetFromJsonAsync<GpsOverviewDto>($"bustracker/api/1/BusTracker/getgpsoverview").ConfigureAwait(false);
        }

        public Task<IEnumerable<OverSpeedLogDto>?> GetOverSpeedLogAsync()
        {
            // The request task is returned without awaiting, so errors surface where the caller
            // awaits it, and no ConfigureAwait(false) is applied.
            return _httpClient.GetFromJsonAsync<IEnumerable<OverSpeedLogDto>>($"bustracker/api/1/BusTracker/getgpsoverspeedlog");
        }
    }
}
