/*
 * Declares async operations on subscription details: listing by account id or by tenant, fetching
 * by id, by transaction id, or as the last or last completed subscription of an account,
 * submitting, updating payment status and deleting.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.ScomsInventory;

namespace Allevik.Scoms.Shared.Interface.Pos;

public interface ISubscriptionClient
{
    Task<IEnumerable<DtoForSubscriptionDetail>> GetSubscriptionsAsync(int accountId);
     Task<IEnumerable<DtoForSubscriptionDetail>> GetSubscriptionsAsync(string requestTenantId = "");
    Task<DtoForSubscriptionDetail> GetSubscriptionAsync(int subscriptionId);
    Task<DtoForSubscriptionDetail> GetSubscriptionByTransactionIdAsync(string transactionId);
    Task<Response> SubmitSubscriptionAsync(DtoForSubscriptionDetail subscriptionDetail);
    Task<DtoForSubscriptionDetail> GetLastSubscriptionAsync(int accountId);
    Task<DtoForSubscriptionDetail> GetLastCompletedSubscriptionAsync(int accountId);
    Task<Response> UpdateSubscriptionPaymentStatusAsync(UpdatePaymentStatusRequestDto updatePaymentStatusRequest);
    Task<Response> DeleteSubscriptionAsync(int subscriptionId);

    
     /// <summary>
     /// Unlike the other members, this name has no Async suffix, though it still returns a Task; it
     /// lists transactions between two date strings.
     /// </summary>
     Task<IEnumerable<DtoForSubscriptionTransaction>> GetSubscriptionTransactions(string fromDate, string toDate);

}
