/*
 * Fetches transaction summary rows for one vendor from pms/api/1/TransactionSummary through an
 * injected HttpClient, whose BaseAddress must be set because the URL is relative.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using CYRODEX.Shared.Trade.Dtos.Products.Reports;
using Allevik.Scoms.Shared.Interface;

namespace Allevik.Scoms.Shared.Services;

public class VendorTransactionsClient : IVendorTransactionsClient
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private HttpClient httpClient;

    public VendorTransactionsClient(HttpClient httpClient) => 
        this.httpClient = httpClient;

    public async Task<IEnumerable<DtoForTransactionSummaryGrid>> GetVendorTransactions(int vendorId, CYRODEX.Shared.Enum.CustomerTypes vendorType, int officeId)
    {
        // vendorType is interpolated by its enum name, and GetFromJsonAsync throws
        // HttpRequestException if the server answers with a non-success status.
        return await httpClient.GetFromJsonAsync<IEnumerable<DtoForTransactionSummaryGrid>>($"pms/api/1/TransactionSummary/gettransactionsummarybyvendorid?vendorId={vendorId}&vendorType={vendorType}&officeId={officeId}").ConfigureAwait(false);
    }
}
