/*
 * Declares async reads of item rates by office, by item, by rate id, or by item and type id, plus
 * single and bulk submits.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.ScomsInventory;

namespace Allevik.Scoms.Shared.Interface.Pos
{
    public interface IItemsRateClient
    {
        Task<IEnumerable<DtoForItemsRate>> GetRatesAsync(int officeId);
        Task<IEnumerable<DtoForItemsRate>> GetRatesByItemAsync(int itemId);
        Task<DtoForItemsRate> GetRateAsync(int rateId);
        /// <summary>
        /// This overload is keyed by an item id and a type id rather than by a rate id.
        /// </summary>
        Task<DtoForItemsRate> GetRateAsync(int itemId,int typeId);      
        Task<Response> SubmitRateAsync(DtoForItemsRate rate);
        // For Bulk Items Rate
        Task<IEnumerable<DtoForBulkItemsRate>> GetBulkRatesAsync(int officeId);
        /// <summary>
        /// Takes the whole list of bulk rate DTOs in one call and returns a single Response.
        /// </summary>
        Task<Response> SubmitBulkRateAsync(List<DtoForBulkItemsRate> rates);
        
    }
}
