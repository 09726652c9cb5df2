/*
 * Fetches and submits language records as JSON through an injected HttpClient, using relative
 * library API paths that the client's base address completes.
 */
using System.Net.Http.Json;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms.Library;
using Allevik.Scoms.Shared.Interface.Library;

namespace Allevik.Scoms.Shared.Services.Library;

public class LanguageClient(HttpClient httpClient) : ILanguageClient
{
    public async Task<List<DtoForLanguage>> GetLanguagesAsync()
    {
        return await httpClient.GetFromJsonAsync<List<DtoForLanguage>>("library/api/1/Language/getlanguages");
    }
    
    public async Task<DtoForLanguage> GetLanguageAsync(int languageId)
    {
        // The integer id goes straight into the query string, so no escaping is needed.
        return await httpClient.GetFromJsonAsync<DtoForLanguage>($"library/api/1/Language/getlanguage?languageId={languageId}");
    }

    public async Task<Response> SubmitLanguageAsync(DtoForLanguage sector)
    {
        var responseData = await httpClient.PostAsJsonAsync("library/api/1/Language/submitlanguage", sector);
        // The reply body is parsed as Response whatever the HTTP status.
        return await responseData.Content.ReadFromJsonAsync<Response>();
    }
}
