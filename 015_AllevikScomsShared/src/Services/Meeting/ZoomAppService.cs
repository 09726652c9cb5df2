/*
 * Maps create, delete, list and single-record reads of Zoom app records onto
 * communication/api/1/zoom endpoints through the injected HttpClient, sending and receiving JSON.
 * None of these methods catch exceptions, so failures go straight to the caller.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using CYRODEX.Shared.Meeting;
using Allevik.Scoms.Shared.Interface.Meeting;

namespace Allevik.Scoms.Shared.Services.Meeting
{
    public class ZoomAppService : IZoomAppService
    {
        HttpClient httpClient;

        public ZoomAppService(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        public async Task<DtoForResponse> SubmitZoomAppAsync(DtoForZoomApp zoomApp) {

            // PostAsJsonAsync does not throw on an error status, and the body is parsed as
            // DtoForResponse whatever the status.
            HttpResponseMessage response = await httpClient.PostAsJsonAsync("communication/api/1/zoom/submitzoomapp", zoomApp).ConfigureAwait(false);
            return await response.Content.ReadFromJsonAsync<DtoForResponse>().ConfigureAwait(false);
        }

        public async Task<DtoForResponse> DeleteZoomAppAsync(long zoomAppId)
        {
            // Sends an HTTP DELETE and parses its JSON reply; unlike the POST above, a non-success
            // status throws.
            return await httpClient.DeleteFromJsonAsync<DtoForResponse>($"communication/api/1/zoom/deletezoomapp?zoomAppId={zoomAppId}").ConfigureAwait(false);
        }

        public async Task<IEnumerable<DtoForZoomApp>> GetZoomAppsAsync()
        {
            return await httpClient.GetFromJsonAsync<IEnumerable<DtoForZoomApp>>("communication/api/1/zoom/getzoomapps").ConfigureAwait(false);
        }

        public async Task<DtoForZoomApp> GetZoomAppAsync(long zoomAppId)
        {
            return await httpClient.GetFromJsonAsync<DtoForZoomApp>($"communication/api/1/zoom/getzoomapp?zoomAppId={zoomAppId}").ConfigureAwait(false);
        }
    }
}
