/*
 * Requests a stock summary for one office and date range from a POS web endpoint using the
 * injected HttpClient, and returns the JSON response as a list of DTOs.
 */
using CYRODEX.Shared.ScomsInventory;
using Allevik.Scoms.Shared.Interface.Pos;
using System.Diagnostics;
using System.Net.Http.Json;

namespace Allevik.Scoms.Shared.Services.Pos
{
    public class StockClient: IStockClient
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        HttpClient httpClient;
        public StockClient(System.Net.Http.HttpClient httpClient) => this.httpClient = httpClient;

        public async Task<List<DtoForStockSummary>> GetStockSummaryAsync(string fromDate,string toDate, int officeId)
        {
            // The relative path resolves against the client's BaseAddress. A non-success status
            // throws HttpRequestException, and a JSON null body returns null.
            return await httpClient.GetFromJsonAsync<List<DtoForStockSummary>>($"pos/api/1/Stock/getstockssummary?startDate={fromDate}&endDate={toDate}&officeId={officeId}").ConfigureAwait(false);
        }
    }
}
