/*
 * Declares async reads of sales masters by date strings or by filter, of single masters and of
 * their detail lines, plus submit, return and print-count update operations.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.ScomsInventory;

namespace Allevik.Scoms.Shared.Interface.Pos
{
    public interface ISalesClient
    {
        Task<IEnumerable<DtoForSalesMaster>> GetSalesMastersAsync(string fromDate, string toDate);
        Task<IEnumerable<DtoForSalesMaster>> GetSalesMastersAsync(SalesFilter salesFilter);
        Task<DtoForSalesMaster> GetSalesMasterAsync(int masterId);
        Task<DtoForSalesMaster> GetSalesAsync(int masterId,string requestTenantId = "");
        Task<IEnumerable<DtoForSalesDetail>> GetSalesDetailsAsync(int masterId);
        Task<Response> SubmitSalesAsync(DtoForSalesMaster salesMaster);
        Task<Response> SalesReturnAsync(DtoForSalesReturn salesReturn);
        /// <summary>
        /// Returns a plain Task, so callers get no Response back from a print count update.
        /// </summary>
        Task UpdateSalesPrintCountAsync(DtoForSalesPrint salesPrint);

       
    }
}
