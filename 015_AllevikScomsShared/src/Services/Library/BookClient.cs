/*
 * Wraps the book endpoints of a library web API: each method sends one request through the
 * injected HttpClient to a path under library/api/1/Book, resolved against the client's
 * BaseAddress, and deserializes the JSON reply.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms.Library;
using Allevik.Scoms.Shared.Interface.Library;
using System.Net.Http.Json;

namespace Allevik.Scoms.Shared.Services.Library
{
    public class BookClient : IBookClient
    {
        private readonly HttpClient httpClient;

        public BookClient(HttpClient httpClient) => this.httpClient = httpClient;
        public async Task<List<DtoForBook>> GetBooksAsync()
        {
            return await httpClient.GetFromJsonAsync<List<DtoForBook>>("library/api/1/Book/getbooks");
        }

        public async Task<DtoForBook> GetBookAsync(int bookId)
        {
            return await httpClient.GetFromJsonAsync<DtoForBook>($"library/api/1/Book/getbook?bookid={bookId}");
        }

        /// <summary>
        /// PostAsJsonAsync does not throw on an error status, so the reply body is read as a
        /// Response whatever the status code.
        /// </summary>
        public async Task<Response> SubmitBookAsync(DtoForBook book)
        {
            HttpResponseMessage result = await httpClient.PostAsJsonAsync("library/api/1/Book/submitbook", book);
            return await result.Content.ReadFromJsonAsync<Response>();
        }
    }
}
