/*
 * Declares async list, fetch-by-id and submit operations for item categories, with the submit
 * returning a Response.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.ScomsInventory;

namespace Allevik.Scoms.Shared.Interface.Pos
{
    public interface IItemsCategoryClient
    {
        Task<IEnumerable<DtoForItemsCategory>> GetCategoriesAsync();
        Task<DtoForItemsCategory> GetCategoryAsync(int categoryId);
        Task<Response> SubmitCategoryAsync(DtoForItemsCategory category);
    }
}
