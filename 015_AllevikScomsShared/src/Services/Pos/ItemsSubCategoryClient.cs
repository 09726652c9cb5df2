/*
 * Wraps the POS sub-category HTTP endpoints: three GETs deserialize JSON bodies into sub-category
 * DTOs, and one POST sends a DTO and reads the server's Response. Every call goes through the
 * injected HttpClient with a relative path, so that client needs a BaseAddress.
 */
using Allevik.Scoms.Shared.Interface.Pos;
using System.Net.Http.Json;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.ScomsInventory;

namespace Allevik.Scoms.Shared.Services.Pos;

public class ItemsSubCategoryClient(HttpClient httpClient) : IItemsSubCategoryClient
{
    public async Task<IEnumerable<DtoForItemsSubCategory>> GetSubCategoriesAsync()
    {


        // GetFromJsonAsync throws HttpRequestException on a non-success status, and returns null
        // when the body is the JSON literal null, so callers can get null rather than an empty
        // list.
        var subCategories = await httpClient
                                    .GetFromJsonAsync<IEnumerable<DtoForItemsSubCategory>>("pos/api/1/ItemsSubCategory/getsubcategories")
                                    .ConfigureAwait(false);


        return subCategories;
    }

    public async Task<IEnumerable<DtoForItemsSubCategory>> GetSubCategoriesAsync(int categoryId)
    {
        // The integer is placed straight into the query string, so categoryId 7 requests
        // getsubcategoriesbycategory?categoryId=7.
        var subCategories = await httpClient
                                    .GetFromJsonAsync<IEnumerable<DtoForItemsSubCategory>>(
                                        $"pos/api/1/ItemsSubCategory/getsubcategoriesbycategory?categoryId={categoryId}")
                                    .ConfigureAwait(false);


        return subCategories;
    }

    public async Task<DtoForItemsSubCategory> GetSubCategoryAsync(int subCategoryId)
    {
        var subCategories = await httpClient
                                    .GetFromJsonAsync<DtoForItemsSubCategory>($"pos/api/1/ItemsSubCategory/getsubcategory?subCategoryId={subCategoryId}")
                                    .ConfigureAwait(false);


        return subCategories;
    }

    public async Task<Response> SubmitSubCategoryAsync(DtoForItemsSubCategory subCategory)
    {

        // Unlike the reads, PostAsJsonAsync does not throw on an error status, so the body is
        // parsed as Response whatever the status code is.
        var response = await httpClient
                                .PostAsJsonAsync("pos/api/1/ItemsSubCategory/submitsubcategory", subCategory)
                                .ConfigureAwait(false);

      return await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
    }
}
