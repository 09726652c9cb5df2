/*
 * Wraps the POS subscription HTTP endpoints as a typed client over the injected HttpClient, whose
 * base address must be set because every path here is relative. Read methods deserialize JSON
 * straight into subscription DTOs, and GetFromJsonAsync throws HttpRequestException on a
 * non-success status. Submit, payment-status update and delete instead read a Response body from
 * whatever status comes back. Every await uses ConfigureAwait(false), so continuations do not
 * return to the caller's synchronization context.
 */
using CYRODEX.Shared.ScomsInventory;
using CYRODEX.Shared.Dtos.Response;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http.Json;
using Allevik.Scoms.Shared.Interface.Pos;

namespace Allevik.Scoms.Shared.Services.Pos;

public class SubscriptionClient(HttpClient httpClient) : ISubscriptionClient
{

    public async Task<IEnumerable<DtoForSubscriptionDetail>> GetSubscriptionsAsync(int accountId) =>
        await httpClient.GetFromJsonAsync<IEnumerable<DtoForSubscriptionDetail>>($"pos/api/1/Subscription/getsubscriptionsbyaccountid?accountId={accountId}").ConfigureAwait(false);

    /// <summary>
    /// When the caller omits the tenant, the query still carries the parameter name with an empty
    /// value.
    /// </summary>
    public async Task<IEnumerable<DtoForSubscriptionDetail>> GetSubscriptionsAsync(string requestTenantId = "") =>
        await httpClient.GetFromJsonAsync<IEnumerable<DtoForSubscriptionDetail>>($"pos/api/1/Subscription/getsubscriptions?requestTenantId={requestTenantId}").ConfigureAwait(false);

    /// <summary>
    /// A JSON null body yields null rather than an exception, and callers must handle that.
    /// </summary>
    public async Task<DtoForSubscriptionDetail> GetSubscriptionAsync(int subscriptionId) =>
        await httpClient.GetFromJsonAsync<DtoForSubscriptionDetail>($"pos/api/1/Subscription/getsubscription?subscriptionId={subscriptionId}").ConfigureAwait(false);

    public async Task<DtoForSubscriptionDetail> GetSubscriptionByTransactionIdAsync(string transactionId) =>
        await httpClient.GetFromJsonAsync<DtoForSubscriptionDetail>("pos/api/1/Subscription/getsubscriptionbytransactionid?transactionId=" + transactionId).ConfigureAwait(false);

    public async Task<Response> SubmitSubscriptionAsync(DtoForSubscriptionDetail subscriptionDetail)
    {
        // PostAsJsonAsync does not throw on an error status, so the next line reads the body
        // whatever the status is.
        var response = await httpClient.PostAsJsonAsync("pos/api/1/Subscription/submitsubscription", subscriptionDetail).ConfigureAwait(false);
        // ReadFromJsonAsync throws if the body is empty or not JSON.
        var apiResponse = await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
        return apiResponse;
    }

    public async Task<DtoForSubscriptionDetail> GetLastSubscriptionAsync(int accountId) =>
        await httpClient.GetFromJsonAsync<DtoForSubscriptionDetail>($"pos/api/1/Subscription/getlastsubscription?accountId={accountId}").ConfigureAwait(false);

    public async Task<DtoForSubscriptionDetail> GetLastCompletedSubscriptionAsync(int accountId) =>
        await httpClient.GetFromJsonAsync<DtoForSubscriptionDetail>($"pos/api/1/Subscription/getlastcompletedsubscription?accountId={accountId}").ConfigureAwait(false);

    public async Task<Response> UpdateSubscriptionPaymentStatusAsync(UpdatePaymentStatusRequestDto updatePaymentStatusRequest)
    {
        var response = await httpClient.PostAsJsonAsync("pos/api/1/Subscription/updatesubscriptionpaymentstatus", updatePaymentStatusRequest).ConfigureAwait(false);
        var apiResponse = await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
        return apiResponse;
    }

    public async Task<Response> DeleteSubscriptionAsync(int subscriptionId)
    {
        // The status code is not checked here. The caller sees the outcome only through the
        // returned Response.
        var response = await httpClient.DeleteAsync($"pos/api/1/Subscription/deletesubscription?subscriptionId={subscriptionId}").ConfigureAwait(false);
        var apiResponse = await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
        return apiResponse;
    }

    /// <summary>
    /// The dates go into the query exactly as the caller formats them, with no parsing or
    /// validation here.
    /// </summary>
    public async Task<IEnumerable<DtoForSubscriptionTransaction>> GetSubscriptionTransactions(string fromDate, string toDate) =>
        await httpClient.GetFromJsonAsync<IEnumerable<DtoForSubscriptionTransaction>>("pos/api/1/Subscription/getsubscriptiontransactions?fromDate=" + fromDate + "&toDate=" + toDate).ConfigureAwait(false);
}
