/*
 * Wraps the HTTP calls for item rates. Each method builds a relative URI under
 * pos/api/1/ItemsRate, sends it through the injected HttpClient and deserializes the JSON reply.
 * Reads use GET with query parameters, while submits POST a DTO or list as a JSON body and read a
 * Response back.
 */
using Allevik.Scoms.Shared.Interface.Pos;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.ScomsInventory;
using System.Net.Http.Json;

namespace Allevik.Scoms.Shared.Services.Pos
{
    public class ItemsRateClient: IItemsRateClient
    {
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Every call goes through this one injected client, and relative paths resolve only if the
        /// client has a base address set.
        /// </summary>
        public ItemsRateClient(HttpClient httpClient) => _httpClient = httpClient;

        public async Task<IEnumerable<DtoForItemsRate>> GetRatesAsync(int officeId)
        {
            // The {1} placeholder interpolates the constant 1, so the path is always pos/api/1/…;
            // a non-success status makes GetFromJsonAsync throw.
            return await _httpClient.GetFromJsonAsync<IEnumerable<DtoForItemsRate>>($"pos/api/{1}/ItemsRate/getrates?officeId={officeId}").ConfigureAwait(false);
        }

        public async Task<IEnumerable<DtoForItemsRate>> GetRatesByItemAsync(int itemId)
        {
            return await _httpClient.GetFromJsonAsync<IEnumerable<DtoForItemsRate>>($"pos/api/{1}/ItemsRate/getratesbyitem?itemId={itemId}").ConfigureAwait(false);
        }

        public async Task<DtoForItemsRate> GetRateAsync(int rateId)
        {
            return await _httpClient.GetFromJsonAsync<DtoForItemsRate>($"pos/api/{1}/ItemsRate/getrate?rateId={rateId}").ConfigureAwait(false);
        }

        /// <summary>
        /// Calls the same getrate endpoint as the rateId overload, distinguished only by its query
        /// parameters.
        /// </summary>
        public async Task<DtoForItemsRate> GetRateAsync(int itemId, int typeId)
        {
            return await _httpClient.GetFromJsonAsync<DtoForItemsRate>($"pos/api/{1}/ItemsRate/getrate?itemId={itemId}&typeId={typeId}").ConfigureAwait(false);
        }

        public async Task<Response> SubmitRateAsync(DtoForItemsRate rate)
        {
            var response = await _httpClient.PostAsJsonAsync($"pos/api/{1}/ItemsRate/submitrate", rate).ConfigureAwait(false);
            // The status code is not checked, so an error reply's body is still deserialized as a
            // Response.
            return await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
        }

        public async Task<IEnumerable<DtoForBulkItemsRate>> GetBulkRatesAsync(int officeId)
        {
            return await _httpClient.GetFromJsonAsync<IEnumerable<DtoForBulkItemsRate>>($"pos/api/{1}/ItemsRate/getbulkrates?officeId={officeId}").ConfigureAwait(false);
        }

        public async Task<Response> SubmitBulkRateAsync(List<DtoForBulkItemsRate> rates)
        {
            var response = await _httpClient.PostAsJsonAsync($"pos/api/{1}/ItemsRate/submitbulkrate", rates).ConfigureAwait(false);
            return await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
        }
    }
}
