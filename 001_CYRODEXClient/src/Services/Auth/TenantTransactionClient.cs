/*
 * Wraps the authorization API's tenant transaction endpoints. Two reads fetch a tenant's
 * transactions, either by fiscal id or by a single transaction id. Two posts send a transaction to
 * invoice generation or to payment processing. Every call goes through the HttpClient prepared
 * once in the constructor, and both posts decode the reply through ReadResponseAsync.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.Auth;

public class TenantTransactionClient : ITenantTransactionClient
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService localStorageService;

    /// <summary>
    /// The token header is applied to the injected HttpClient here, before any method can send a
    /// request; localStorageService may be null and is passed on to the helper as given.
    /// </summary>
    public TenantTransactionClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
    }

    /// <summary>
    /// A 404 or 204 that surfaces as HttpRequestException becomes an empty list. Any other status
    /// or exception type reaches the caller. tenantId is written into the query in the Guid's
    /// hyphenated form, and fiscalId as a plain number.
    /// </summary>
    public async Task<List<DtoForClientTransaction>> GetTransactionDetailsAsync(Guid tenantId, short fiscalId)
    {
        try
        {
            return await httpClient.GetFromJsonOrAsync<List<DtoForClientTransaction>>($"authorization/api/1/TenantTransactions/transactions?tenantId={tenantId}&fiscalId={fiscalId}", new List<DtoForClientTransaction>()).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                             ex.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return new List<DtoForClientTransaction>();
        }
    }

    /// <summary>
    /// Follows the list read, but the not-found and no-content cases yield null instead of an empty
    /// object, so callers must null-check the result.
    /// </summary>
    public async Task<DtoForClientTransaction> GetTransactionDetailAsync(Guid tenantId, Guid transactionId)
    {
        try
        {
            return await httpClient.GetFromJsonOrAsync<DtoForClientTransaction>($"authorization/api/1/TenantTransactions/transaction?tenantId={tenantId}&transactionId={transactionId}", null).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                             ex.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return null;
        }
    }

    public async Task<Response> GenerateInvoiceAsync(DtoForClientTransaction clientTransaction)
    {
        var response = await httpClient.PostAsJsonAsync("authorization/api/1/TenantTransactions/generateinvoice", clientTransaction).ConfigureAwait(false);
        return await ReadResponseAsync(response).ConfigureAwait(false);
    }

    public async Task<Response> PaymentProcessingAsync(DtoForClientTransaction clientTransaction)
    {
        var response = await httpClient.PostAsJsonAsync("authorization/api/1/TenantTransactions/paymentprocessing", clientTransaction).ConfigureAwait(false);
        return await ReadResponseAsync(response).ConfigureAwait(false);
    }

    /// <summary>
    /// Reads the body whatever the status code, so an error reply still becomes a Response if its
    /// JSON fits that shape. Property names match case-insensitively, so "success" and "Success"
    /// bind alike. A body that is not valid JSON throws JsonException out of the calling method.
    /// </summary>
    private static async Task<Response> ReadResponseAsync(HttpResponseMessage response)
    {
        var responseContext = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        return JsonSerializer.Deserialize<Response>(responseContext, new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        });
    }
}
