using CYRODEX.Shared.ScomsInventory;

namespace Allevik.Scoms.Shared.Interface.Pos;

/// <summary>
/// Represents a client for accessing inventory categories.
/// </summary>
public interface IInventoryCategoryClient
{
    /// <summary>
    /// Retrieves a list of categories asynchronously.
    /// </summary>
    /// <returns>A task that represents the asynchronous operation. The task result contains a list of <see cref="DtoForCategory"/>.</returns>
    Task<List<DtoForCategory>> GetCategoriesAsync();

    /// <summary>
    /// Retrieves the category asynchronous.
    /// </summary>
    /// <param name="categoryId">The category identifier.</param>
    /// <returns>Task&lt;DtoForCategory&gt;.</returns>
    Task<DtoForCategory> GetCategoryAsync(int categoryId);

    /// <summary>
    /// Submits the category asynchronous.
    /// </summary>
    /// <param name="category">The category.</param>
    /// <returns>Task&lt;ApiResponse&gt;.</returns>
    Task<ApiResponse> SubmitCategoryAsync(DtoForCategory category);

}
