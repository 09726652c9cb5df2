/*
 * Exposes the POS sales endpoints of an HTTP API as typed async calls. Each method builds a
 * relative route under pos/api/1/Sales, sends a GET or a JSON POST through the injected
 * HttpClient, and deserializes the JSON reply. Since the routes are relative, the HttpClient needs
 * a BaseAddress.
 */
using System.Net.Http.Json;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.ScomsInventory;
using Allevik.Scoms.Shared.Interface.Pos;

namespace Allevik.Scoms.Shared.Services.Pos;

public class SalesClient(HttpClient httpClient) : ISalesClient
{
    /// <summary>
    /// GetFromJsonAsync throws HttpRequestException on a non-success status. Both dates go into the
    /// query text as given, without URL encoding.
    /// </summary>
    public async Task<IEnumerable<DtoForSalesMaster>> GetSalesMastersAsync(string fromDate, string toDate)
        => await httpClient.GetFromJsonAsync<IEnumerable<DtoForSalesMaster>>(
            $"pos/api/1/Sales/getsalesmasters?fromDate={fromDate}&toDate={toDate}").ConfigureAwait(false);
    
    /// <summary>
    /// Uses the same route as the date overload, but sends the filter as a JSON body in a POST.
    /// </summary>
    public async Task<IEnumerable<DtoForSalesMaster>> GetSalesMastersAsync(SalesFilter salesFilter)
    {

        var httpResponseMessage =
            await httpClient.PostAsJsonAsync("pos/api/1/Sales/getsalesmasters", salesFilter).ConfigureAwait(false);
        // The body is read whatever the status code, so an error reply does not raise
        // HttpRequestException here.
        return await httpResponseMessage.Content.ReadFromJsonAsync<IEnumerable<DtoForSalesMaster>>().ConfigureAwait(false);
    }


    public async Task<DtoForSalesMaster> GetSalesMasterAsync(int masterId)
        => await httpClient.GetFromJsonAsync<DtoForSalesMaster>(
            $"pos/api/1/Sales/getsalesmaster?masterId={masterId}").ConfigureAwait(false);
    
    
    /// <summary>
    /// requestTenantId is always appended, so the default sends the parameter with no value.
    /// </summary>
    public async Task<DtoForSalesMaster> GetSalesAsync(int masterId, string requestTenantId = "")
        => await httpClient.GetFromJsonAsync<DtoForSalesMaster>(
            $"pos/api/1/Sales/getsales?masterId={masterId}&requestTenantId={requestTenantId}").ConfigureAwait(false);

    public async Task<IEnumerable<DtoForSalesDetail>> GetSalesDetailsAsync(int masterId)
        => await httpClient.GetFromJsonAsync<IEnumerable<DtoForSalesDetail>>(
            $"pos/api/1/Sales/getsalesdetails?masterId={masterId}").ConfigureAwait(false);

    public async Task<Response> SubmitSalesAsync(DtoForSalesMaster salesMaster)
    {
        var httpResponseMessage =
            await httpClient.PostAsJsonAsync("pos/api/1/Sales/submitsales", salesMaster).ConfigureAwait(false);
        return await httpResponseMessage.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
    }

    public async Task<Response> SalesReturnAsync(DtoForSalesReturn salesReturn)
    {
        var httpResponseMessage  =
            await httpClient.PostAsJsonAsync("pos/api/1/Sales/salesreturn", salesReturn).ConfigureAwait(false);
        return await httpResponseMessage.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
    }

    /// <summary>
    /// The response is neither checked nor read, so the caller only sees transport failures.
    /// </summary>
    public async Task UpdateSalesPrintCountAsync(DtoForSalesPrint salesPrint)
        => await httpClient.PostAsJsonAsync("pos/api/1/Sales/updatesalesprintcount",
            salesPrint).ConfigureAwait(false);
}
