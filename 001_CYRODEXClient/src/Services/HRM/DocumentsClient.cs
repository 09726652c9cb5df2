/*
 * Calls the HRM staff document endpoints. Reads list a staff member's documents or fetch one
 * document, and turn not-found or no-content errors into empty or null results. Add uses POST,
 * update uses PUT and delete uses DELETE with the id in the query. All writes decode their replies
 * through ReadResponseAsync, over the HttpClient prepared in the constructor.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.HRM.Staff;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.HRM;

public class DocumentsClient : IDocumentsClient
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService localStorageService;

    /// <summary>
    /// The header helper runs once per instance on the injected HttpClient; a null
    /// localStorageService is passed through unchanged.
    /// </summary>
    public DocumentsClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
    }

    /// <summary>
    /// A 404 or 204 raised as HttpRequestException yields an empty list, so callers can enumerate
    /// without a null check; other failures propagate.
    /// </summary>
    public async Task<IEnumerable<DtoForStaffDocument>> GetStaffDocumentsAsync(int staffId)
    {
        try
        {
            return await httpClient.GetFromJsonOrAsync<IEnumerable<DtoForStaffDocument>>($"allevikhrm/api/1/Documents/staffdocuments?staffId={staffId}", new List<DtoForStaffDocument>()).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                             ex.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return new List<DtoForStaffDocument>();
        }
    }

    /// <summary>
    /// For a missing document the result is null, so callers must check it before use.
    /// </summary>
    public async Task<DtoForStaffDocument> GetDocumentAsync(int documentId)
    {
        try
        {
            return await httpClient.GetFromJsonOrAsync<DtoForStaffDocument>($"allevikhrm/api/1/Documents/document?documentId={documentId}", null).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                             ex.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return null;
        }
    }

    public async Task<Response> AddDocumentAsync(DtoForStaffDocument document)
    {
        var response = await httpClient.PostAsJsonAsync("allevikhrm/api/1/Documents/adddocument", document).ConfigureAwait(false);
        return await ReadResponseAsync(response).ConfigureAwait(false);
    }

    /// <summary>
    /// Sends the full document with PUT; the id travels inside the JSON body, not the URL.
    /// </summary>
    public async Task<Response> UpdateDocumentAsync(DtoForStaffDocument document)
    {
        var response = await httpClient.PutAsJsonAsync("allevikhrm/api/1/Documents/updatedocument", document).ConfigureAwait(false);
        return await ReadResponseAsync(response).ConfigureAwait(false);
    }

    /// <summary>
    /// The document id is sent only as a query value, with no body, and the server's reply is still
    /// decoded into Response.
    /// </summary>
    public async Task<Response> DeleteDocumentAsync(int documentId)
    {
        var response = await httpClient.DeleteAsync($"allevikhrm/api/1/Documents/deletedocument?documentId={documentId}").ConfigureAwait(false);
        return await ReadResponseAsync(response).ConfigureAwait(false);
    }

    /// <summary>
    /// Reads the body regardless of status and binds Response case-insensitively; a non-JSON body
    /// throws JsonException.
    /// </summary>
    private static async Task<Response> ReadResponseAsync(HttpResponseMessage response)
    {
        var responseContext = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        return JsonSerializer.Deserialize<Response>(responseContext, new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        });
    }
}
