/*
 * Declares async reads of item subcategories, either all of them or those of one category id, a
 * fetch by id, and a submit that returns a Response.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.ScomsInventory;

namespace Allevik.Scoms.Shared.Interface.Pos
{
    public interface IItemsSubCategoryClient
    {
        Task<IEnumerable<DtoForItemsSubCategory>> GetSubCategoriesAsync();
        Task<IEnumerable<DtoForItemsSubCategory>> GetSubCategoriesAsync(int categoryId);
        Task<DtoForItemsSubCategory> GetSubCategoryAsync(int subCategoryId);
        Task<Response> SubmitSubCategoryAsync(DtoForItemsSubCategory subCategory);
    }
}
