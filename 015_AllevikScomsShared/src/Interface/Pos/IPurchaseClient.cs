/*
 * Declares async reads of purchase masters by date strings or by filter, of a single purchase and
 * of its detail lines, plus submit and return operations that each yield a Response.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.ScomsInventory;

namespace Allevik.Scoms.Shared.Interface.Pos;

public interface IPurchaseClient
{
    Task<List<DtoForPurchaseMaster>> GetPurchaseMasterAsync(string fromDate, string toDate);
    Task<List<DtoForPurchaseMaster>> GetPurchaseMasterAsync(PurchaseFilter purchaseFilter);
    Task<List<DtoForPurchaseDetail>> GetPurchaseDetailsAsync(int masterId);
    Task<DtoForPurchaseMaster> GetPurchaseAsync(int masterId);
    Task<Response> SubmitPurchaseAsync(DtoForPurchaseMaster purchase);
    Task<Response> PurchaseReturnAsync(DtoForPurchaseReturn purchaseReturn);
}
