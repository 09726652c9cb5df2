/*
 * Wraps an injected HttpClient as a stateless JSON client for category endpoints under
 * pos/api/1/ItemsCategory. The two reads are GET requests deserialized straight into category
 * DTOs. A submission POSTs the category as JSON and parses the reply body as a Response, and each
 * await skips the captured synchronization context.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.ScomsInventory;
using Allevik.Scoms.Shared.Interface.Pos;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http.Json;

namespace Allevik.Scoms.Shared.Services.Pos;

public class ItemsCategoryClient(HttpClient httpClient) : IItemsCategoryClient
{
    public async Task<IEnumerable<DtoForItemsCategory>?> GetCategoriesAsync()
    {
        var categories = await httpClient.GetFromJsonAsync<IEnumerable<DtoForItemsCategory>>("pos/api/1/ItemsCategory/getcategories").ConfigureAwait(false);

        return categories;
    }
    public async Task<DtoForItemsCategory?> GetCategoryAsync(int categoryId)
    {
        var category = await httpClient.GetFromJsonAsync<DtoForItemsCategory>($"pos/api/1/ItemsCategory/getcategory?categoryId={categoryId}").ConfigureAwait(false);

        return category;
    }
    public async Task<Response?> SubmitCategoryAsync(DtoForItemsCategory category)
    {
        var response = await httpClient.PostAsJsonAsync("pos/api/1/ItemsCategory/submitcategory", category).ConfigureAwait(false);
        // A reply body of JSON null yields a null result here rather than an exception.
        var result = await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);

        return result;
    }
}
