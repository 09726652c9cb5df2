/*
 * Fetches authors from the library API and posts an author to it through an injected HttpClient.
 * Paths are relative, so that HttpClient needs a BaseAddress. The two reads throw on a non-success
 * status. The submit reads the reply body as a Response whatever its status code.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Blazored.SessionStorage;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms.Library;
using Allevik.Scoms.Shared.Interface.Library;

namespace Allevik.Scoms.Shared.Services.Library
{
    public class AuthorClient : IAuthorClient
    {
        private readonly HttpClient httpClient;
        public AuthorClient(HttpClient httpClient) => this.httpClient = httpClient;

        public async Task<List<DtoForAuthor>> GetAuthorsAsync()
        {
            var result = await httpClient.GetFromJsonAsync<List<DtoForAuthor>>($"library/api/1/Author/getauthors");
            return result!;
        }
        public async Task<DtoForAuthor> GetAuthorAsync(int authorId)
        {
            // The id goes straight into the query string; for example, authorId 7 requests
            // getauthor?authorId=7.
            var result = await httpClient.GetFromJsonAsync<DtoForAuthor>($"library/api/1/Author/getauthor?authorId={authorId}");
            return result!;
        }
        public async Task<Response> SubmitAuthorAsync(DtoForAuthor author)
        {
            var formResponseMessage = await httpClient.PostAsJsonAsync($"library/api/1/Author/submitauthor", author);
            var response = await formResponseMessage.Content.ReadFromJsonAsync<Response>();
            return response!;
        }
    }
}
