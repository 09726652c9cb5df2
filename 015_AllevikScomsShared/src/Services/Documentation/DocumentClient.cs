using System.Net.Http.Json;
using Allevik.Scoms.Shared.Interface.Documentation;
using CYRODEX.Shared.Dtos.Documentation;
using CYRODEX.Shared.Dtos.Response;

namespace Allevik.Scoms.Shared.Services.Documentation;

/// <summary>
/// Client for document and document content operations
/// </summary>
public class DocumentClient(HttpClient httpClient) : IDocumentClient
{
    #region Document Chapter Operations
    
    /// <summary>
    /// Gets all document chapters
    /// </summary>
    /// <param name="isLms">Whether to get LMS chapters</param>
    /// <returns>List of document chapters</returns>
    public async Task<List<DocumentChapterDto>> GetDocumentChaptersAsync(bool isLms = false)
    {
        // GetFromJsonAsync throws HttpRequestException on a non-success status, so callers see
        // failures as exceptions, not as an empty list. The bool is interpolated as "True" or
        // "False".
        var chapters = await httpClient.GetFromJsonAsync<List<DocumentChapterDto>>(
            $"documents/api/v1/DocumentChapters/chapters?isLms={isLms}").ConfigureAwait(false);
        // A body of JSON null still comes back as null here. The ! only silences the compiler
        // warning.
        return chapters!;
    }
    
    /// <summary>
    /// Gets document chapters filtered by class ID
    /// </summary>
    /// <param name="classId">Class ID to filter by</param>
    /// <param name="isLms">Whether to get LMS chapters</param>
    /// <returns>List of document chapters for the specific class</returns>
    public async Task<List<DocumentChapterDto>> GetDocumentChaptersByClassAsync(int classId, bool isLms = false)
    {
        var chapters = await httpClient.GetFromJsonAsync<List<DocumentChapterDto>>(
            $"documents/api/v1/DocumentChapters/getchaptersbyclass?classId={classId}&isLms={isLms}").ConfigureAwait(false);
        return chapters!;
    }

    /// <summary>
    /// Gets a specific document chapter by ID
    /// </summary>
    /// <param name="id">Chapter ID</param>
    /// <param name="isLms">Whether to search in LMS chapters</param>
    /// <returns>Document chapter</returns>
    public async Task<DocumentChapterDto?> GetChapterAsync(string id, bool isLms = false)
    {
        // The id string goes into the query as given, so it must already be a valid query value.
        var chapter = await httpClient.GetFromJsonAsync<DocumentChapterDto>(
            $"documents/api/v1/DocumentChapters/chapter?id={id}&isLms={isLms}").ConfigureAwait(false);
        // Unlike the list calls, this one keeps the nullable type, so a null body reaches the
        // caller as null.
        return chapter;
    }

    /// <summary>
    /// Submits a single document chapter
    /// </summary>
    /// <param name="documentChapterDto">Document chapter to submit</param>
    /// <returns>Response indicating success or failure</returns>
    public async Task<Response> SubmitDocumentChapterAsync(DocumentChapterDto documentChapterDto)
    {
        var response = await httpClient.PostAsJsonAsync("documents/api/v1/DocumentChapters/chapter", documentChapterDto).ConfigureAwait(false);
        // The body is read whatever the status code, so an error reply is returned as a Response
        // only if its body parses as one; a non-JSON body makes ReadFromJsonAsync throw instead.
        var result = await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
        return result!;
    }

    /// <summary>
    /// Deletes a document chapter
    /// </summary>
    /// <param name="chapterId">Chapter ID to delete</param>
    /// <param name="isLms">Whether the chapter is in LMS</param>
    /// <returns>Response indicating success or failure</returns>
    public async Task<Response> DeleteDocumentChapterAsync(Guid chapterId, bool isLms = false)
    {
        // Guid interpolates in its hyphenated 36-character form, for example
        // 00000000-0000-0000-0000-000000000000.
        var response = await httpClient.DeleteAsync($"documents/api/v1/DocumentChapters/chapter?id={chapterId}&isLms={isLms}").ConfigureAwait(false);
        var result = await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
        return result!;
    }

    #endregion

    #region Document Content Operations

    /// <summary>
    /// Gets document content for a specific chapter
    /// </summary>
    /// <param name="chapterId">Chapter ID</param>
    /// <param name="isLms">Whether the chapter is in LMS</param>
    /// <returns>Document content</returns>
    public async Task<DocumentContentDto> GetDocumentContentAsync(Guid chapterId, bool isLms = false)
    {
        // Content is fetched per chapter, so chapterId is the only key the request needs besides
        // isLms.
        var content = await httpClient.GetFromJsonAsync<DocumentContentDto>(
            $"documents/api/v1/DocumentContent/content?chapterId={chapterId}&isLms={isLms}").ConfigureAwait(false);
        return content!;
    }

    /// <summary>
    /// Creates new document content
    /// </summary>
    /// <param name="documentContentDto">Document content to create</param>
    /// <returns>Response indicating success or failure</returns>
    public async Task<Response> CreateDocumentContentAsync(DocumentContentDto documentContentDto)
    {
        var response = await httpClient.PostAsJsonAsync("documents/api/v1/DocumentContent/content", documentContentDto).ConfigureAwait(false);
        var result = await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
        return result!;
    }

    /// <summary>
    /// Updates existing document content
    /// </summary>
    /// <param name="documentContentDto">Document content to update</param>
    /// <returns>Response indicating success or failure</returns>
    public async Task<Response> UpdateDocumentContentAsync(DocumentContentDto documentContentDto)
    {
        // Update uses PUT on the same route that create POSTs to, so the HTTP method alone tells
        // the two operations apart.
        var response = await httpClient.PutAsJsonAsync("documents/api/v1/DocumentContent/content", documentContentDto).ConfigureAwait(false);
        var result = await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
        return result!;
    }

    /// <summary>
    /// Deletes document content
    /// </summary>
    /// <param name="chapterId">Chapter ID of the content to delete</param>
    /// <param name="isLms">Whether the content is in LMS</param>
    /// <returns>Response indicating success or failure</returns>
    public async Task<Response> DeleteDocumentContentAsync(Guid chapterId, bool isLms = false)
    {
        // Content is addressed by chapter ID, so this deletes the content of that chapter, not the
        // chapter itself.
        var response = await httpClient.DeleteAsync($"documents/api/v1/DocumentContent/content?chapterId={chapterId}&isLms={isLms}").ConfigureAwait(false);
        var result = await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
        return result!;
    }

    #endregion
}
