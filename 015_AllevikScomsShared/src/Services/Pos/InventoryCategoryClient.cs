using CYRODEX.Shared.ScomsInventory;
using Allevik.Scoms.Shared.Interface.Pos;
using System.Net.Http.Json;

namespace Allevik.Scoms.Shared.Services.Pos;

/// <summary>
/// Routes use "api/1" rather than the "api/v1" used by the document client. BaseAddress must be
/// set, because the paths are relative.
/// </summary>
public class InventoryCategoryClient(HttpClient httpClient) : IInventoryCategoryClient
{
    /// <summary>
    /// Retrieves a list of categories asynchronously.
    /// </summary>
    /// <returns>A task that represents the asynchronous operation. The task result contains a list of categories.</returns>
    public async Task<List<DtoForCategory>> GetCategoriesAsync()
    {
        // The result is null if the body is JSON null. A non-success status throws
        // HttpRequestException.
        var res = await httpClient.GetFromJsonAsync<List<DtoForCategory>>("pos/api/1/Categories/GetAllCategories").ConfigureAwait(false);
        return res;
    }

    /// <summary>
    /// Retrieves the category with the specified category ID asynchronously.
    /// </summary>
    /// <param name="categoryId">The ID of the category to retrieve.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the category with the specified category ID.</returns>
    public async Task<DtoForCategory> GetCategoryAsync(int categoryId)
    {
        // The id goes into the query string as a plain integer.
        var res = await httpClient.GetFromJsonAsync<DtoForCategory>($"pos/api/1/Categories/GetCategory?categoryId={categoryId}").ConfigureAwait(false);
        return res;
    }

    /// <summary>
    /// Submits a category asynchronously.
    /// </summary>
    /// <param name="category">The category to be submitted.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    public async Task<ApiResponse> SubmitCategoryAsync(DtoForCategory category)
    {
        var response = await httpClient.PostAsJsonAsync("pos/api/1/Categories/SubmitCategory", category).ConfigureAwait(false);
        // The body is read as ApiResponse whatever the status is. A body that is not JSON makes
        // the read throw.
        return await response.Content.ReadFromJsonAsync<ApiResponse>().ConfigureAwait(false);
    }

}
