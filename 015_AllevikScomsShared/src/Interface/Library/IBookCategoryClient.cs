/*
 * Contract to list book categories, read one by int id and submit a category; the reads are
 * nullable.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms.Library;

namespace Allevik.Scoms.Shared.Interface.Library;

public interface IBookCategoryClient
{
    Task<List<DtoForBookCategory>?> GetCategoriesAsync();
    Task<DtoForBookCategory?> GetCategoryAsync(int categoryId);
    Task<Response> SubmitCategoryAsync(DtoForBookCategory category);
}
