/*
 * Wraps the purchase endpoints of a POS web API over one shared HttpClient, turning each call into
 * a JSON request and deserializing the JSON reply into purchase master, detail or Response
 * objects. Paths are relative, so the injected client must carry a base address.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.ScomsInventory;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Pos;
using System.Net.Http.Json;

namespace Allevik.Scoms.Shared.Services.Pos
{
    public class PurchaseClient : IPurchaseClient
    {
        /// <summary>
        /// Supplied by the caller and reused by every method here.
        /// </summary>
        private HttpClient httpClient;

        public PurchaseClient(HttpClient httpClient)
        {
            this.httpClient = httpClient;

        }

        public async Task<List<DtoForPurchaseMaster>> GetPurchaseMasterAsync(string fromDate, string toDate)
        {
            // GetFromJsonAsync throws HttpRequestException when the reply status is not a success.
            return await httpClient.GetFromJsonAsync<List<DtoForPurchaseMaster>>($"pos/api/1/Purchase/getpurchasemasters?fromDate=" + fromDate + "&toDate=" + toDate).ConfigureAwait(false);
        }



        public async Task<List<DtoForPurchaseMaster>> GetPurchaseMasterAsync(PurchaseFilter purchaseFilter)
        {
            // Sends the filter as a JSON body to the same path the date-based overload queries by
            // GET.
            var response = await httpClient.PostAsJsonAsync($"pos/api/1/Purchase/getpurchasemasters", purchaseFilter).ConfigureAwait(false);
            // The status is not checked here, so an error reply's body is still read as a list.
            return await response.Content.ReadFromJsonAsync<List<DtoForPurchaseMaster>>().ConfigureAwait(false);
            
        }


  

        public async Task<List<DtoForPurchaseDetail>> GetPurchaseDetailsAsync(int masterId)
        {
            return await httpClient.GetFromJsonAsync<List<DtoForPurchaseDetail>>($"pos/api/1/Purchase/getpurchasedetails?masterId={masterId}").ConfigureAwait(false);
        }
        public async Task<DtoForPurchaseMaster> GetPurchaseAsync(int masterId)
        {
            return await httpClient.GetFromJsonAsync<DtoForPurchaseMaster>($"pos/api/1/Purchase/getpurchasesummary?masterId={masterId}").ConfigureAwait(false);
        }

        public async Task<Response> SubmitPurchaseAsync(DtoForPurchaseMaster purchase)
        { 
            var response = await httpClient.PostAsJsonAsync($"pos/api/1/Purchase/submitpurchase",purchase).ConfigureAwait(false);
            // As with the filter overload, the server's Response is returned whatever the HTTP
            // status.
            return await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false); 
        }

        public async Task<Response> PurchaseReturnAsync(DtoForPurchaseReturn purchaseReturn)
        { 
            var response = await httpClient.PostAsJsonAsync($"pos/api/1/Purchase/purchasereturn",purchaseReturn).ConfigureAwait(false);
            return await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false); 
        }
    }
}
