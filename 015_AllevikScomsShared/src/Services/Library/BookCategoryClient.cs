/*
 * Calls the library API's BooksCategory endpoints through an injected HttpClient. Two GETs
 * deserialize either the full list or one category by id. A POST sends a category as JSON and
 * deserializes the reply into a Response. The paths are relative, so the HttpClient needs a
 * BaseAddress set.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms.Library;
using Allevik.Scoms.Shared.Interface.Library;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace Allevik.Scoms.Shared.Services.Library
{
    public class BookCategoryClient : IBookCategoryClient
    {
        private readonly HttpClient httpClient;
        public BookCategoryClient(HttpClient httpClient) => this.httpClient = httpClient;
        public async Task<List<DtoForBookCategory>> GetCategoriesAsync()
        {
            var result = await httpClient.GetFromJsonAsync<List<DtoForBookCategory>>($"library/api/1/BooksCategory/getbookcategories");
            return result!;
        }
        public async Task<DtoForBookCategory> GetCategoryAsync(int categoryId)
        {
            var result = await httpClient.GetFromJsonAsync<DtoForBookCategory>($"library/api/1/BooksCategory/getbookcategory?categoryId={categoryId}");
            return result!;
        }
        public async Task<Response> SubmitCategoryAsync(DtoForBookCategory category)
        {
            // The status code is not checked before reading, so an error reply is still parsed as
            // a Response, while a body that cannot be parsed as JSON throws.
            var formResponseMessage = await httpClient.PostAsJsonAsync($"library/api/1/BooksCategory/submitbookcategory", category);
            var response = await formResponseMessage.Content.ReadFromJsonAsync<Response>();
            return response!;
        }
    }
}
