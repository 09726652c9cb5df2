/*
 * Declares async reads of items by filter or by id, an item submit that returns a Response, and a
 * lookup of salable items with stock.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.ScomsInventory;

namespace Allevik.Scoms.Shared.Interface.Pos
{
    public interface IItemClient
    {
        Task<IEnumerable<DtoForItems>> GetItemsAsync(ItemsFilter itemsFilter);
        Task<DtoForItems> GetItemAsync(int itemId);
        Task<Response> SubmitItemAsync(DtoForItems item);
        /// <summary>
        /// Takes an office id together with a transaction stock type.
        /// </summary>
        Task<IEnumerable<DtoForItems>> GetSalableItemsWithStockAsync(int officeId, TransactionStockType transactionStockType);
    }
}
