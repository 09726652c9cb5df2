/*
 * Sends balance confirmation requests as JSON to a POS service through the injected HttpClient,
 * using one endpoint to fetch a confirmation and one to send it, and reads each reply body into a
 * typed result.
 */
using System.Net.Http;
using System.Net.Http.Json;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.ScomsInventory;
using Allevik.Scoms.Shared.Interface.Pos;

namespace Allevik.Scoms.Shared.Services.Pos
{
    public class BalanceConfirmationClient(HttpClient httpClient) : IBalanceConfirmationClient
    {
        public async Task<DtoForBalanceConfirmation?> GetBalanceConfirmationAsync(BalanceConfirmationRequest balanceConfirmationRequest)
        {
            // The path is relative, so the HttpClient must have a BaseAddress configured.
            var response = await httpClient.PostAsJsonAsync("pos/api/1/BalanceConfirmation/getbalanceconfirmation", balanceConfirmationRequest).ConfigureAwait(false);
            return await response.Content.ReadFromJsonAsync<DtoForBalanceConfirmation>().ConfigureAwait(false);
        }
        public async Task<Response?> SendBalanceConfirmationAsync(BalanceConfirmationRequest balanceConfirmationRequest)
        {
            // Takes the same request type as the fetch call; only the endpoint and the reply type
            // differ.
            var response = await httpClient.PostAsJsonAsync("pos/api/1/BalanceConfirmation/sendbalanceconfirmation", balanceConfirmationRequest).ConfigureAwait(false);
            return await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
        }
    }
}
