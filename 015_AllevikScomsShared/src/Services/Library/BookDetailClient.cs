/*
 * Wraps the BookDetail endpoints of the same API: each call sends one request through the injected
 * HttpClient and maps the JSON reply to DtoForBookDetail items or a Response. The two
 * GetBookDetailsAsync overloads reach different endpoints, one filtered by a numeric nameId, the
 * other by free-text search.
 */
using System.Net.Http.Json;
using Allevik.Scoms.Shared.Interface.Library;
using CYRODEX.Shared.Scoms.Library;
using CYRODEX.Shared.Dtos.Response;

namespace Allevik.Scoms.Shared.Services.Library
{
    /// <summary>
    /// Client for BookDetail
    /// </summary>
    public class BookDetailClient : IBookDetailClient
    {
        private readonly HttpClient httpClient;

        public BookDetailClient(HttpClient httpClient) => this.httpClient = httpClient;

        public async Task<Response> SubmitBookDetailAsync(DtoForBookDetail bookDetail)
        {
            // ConfigureAwait(false) lets the rest of this method resume off the caller's context;
            // as with books, the reply is read as a Response whatever the status code.
            HttpResponseMessage result = await httpClient.PostAsJsonAsync($"library/api/1/BookDetail/submitbookdetail", bookDetail).ConfigureAwait(false);
            return await result.Content.ReadFromJsonAsync<Response>();
        }

        public async Task<DtoForBookDetail> GetBookDetailAsync(int bookDetailId)
        {
            return await httpClient.GetFromJsonAsync<DtoForBookDetail>($"library/api/1/BookDetail/getbookdetail?bookDetailId={bookDetailId}");
            
        }

        public async Task<IEnumerable<DtoForBookDetail>> GetBookDetailsAsync(int nameId)
        {
            return await httpClient.GetFromJsonAsync<IEnumerable<DtoForBookDetail>>($"library/api/1/BookDetail/getbookdetails?nameId={nameId}");
        }

        public async Task<IEnumerable<DtoForBookDetail>> GetBookDetailsAsync(string searchValue)
        {
            // A null search is sent as an empty value, and escaping keeps characters such as &
            // inside the parameter: "a&b" is sent as "a%26b".
            return await httpClient.GetFromJsonAsync<IEnumerable<DtoForBookDetail>>($"library/api/1/BookDetail/getallbookdetails?searchValue=" + Uri.EscapeDataString(searchValue ?? string.Empty));

        }
    }
}
