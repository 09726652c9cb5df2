using CYRODEX.Shared.Dtos.Response;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Interface;
using System.Net.Http.Json;

namespace Allevik.Scoms.Shared.Services;

/// <summary>
/// All paths are relative, so the injected HttpClient must have BaseAddress set to the gateway
/// root.
/// </summary>
public class DocumentClient(HttpClient httpClient) : IDocumentClient
{
    /// <summary>
    /// Gets the document chapters asynchronous.
    /// </summary>
    /// <param name="isLms">if set to <c>true</c> [is LMS].</param>
    /// <returns>System.Threading.Tasks.Task&lt;System.Collections.Generic.List&lt;Allevik.Scoms.Shared.Dtos.DocumentChapterDto&gt;&gt;.</returns>
    public async Task<List<DocumentChapterDto>> GetDocumentChaptersAsync(bool isLms = false)
    {
        // GetFromJsonAsync throws HttpRequestException on a non-success status. The bool goes into
        // the query as "True" or "False".
        return await httpClient.GetFromJsonAsync<List<DocumentChapterDto>>($"documents/api/v1/DocumentChapters/chapters?isLms={isLms}");
    }

    /// <summary>
    /// Gets the documents chapters by class asynchronous.
    /// </summary>
    /// <param name="classId">The class identifier.</param>
    /// <param name="isLms">if set to <c>true</c> [is LMS].</param>
    /// <returns>System.Threading.Tasks.Task&lt;System.Collections.Generic.List&lt;Allevik.Scoms.Shared.Dtos.DocumentChapterDto&gt;&gt;.</returns>
    public async Task<List<DocumentChapterDto>> GetDocumentChaptersByClassAsync(int classId, bool isLms = false)
    {
        // Both values go straight into the query string. For example, classId 5 gives
        // "?classId=5&isLms=False".
        return await httpClient.GetFromJsonAsync<List<DocumentChapterDto>>($"documents/api/v1/DocumentChapters/getchaptersbyclass?classId={classId}&isLms={isLms}");
    }

    /// <summary>
    /// Submits the document chapter asynchronous.
    /// </summary>
    /// <param name="documentChapterDto">The document chapter dto.</param>
    /// <returns>System.Threading.Tasks.Task&lt;CYRODEX.Shared.Dtos.Response.Response&gt;.</returns>
    public async Task<Response> SubmitDocumentChapterAsync(DocumentChapterDto documentChapterDto)
    {
        var response = await httpClient.PostAsJsonAsync("documents/api/v1/DocumentChapters/chapter", documentChapterDto);
        // PostAsJsonAsync does not throw on an error status. The body is read as Response whatever
        // the status is, and a body that is not JSON makes this read throw.
        return await response.Content.ReadFromJsonAsync<Response>();

    }

    /// <summary>
    /// Deletes the document chapter asynchronous.
    /// </summary>
    /// <param name="chapterId">The chapter identifier.</param>
    /// <param name="isLms">if set to <c>true</c> [is LMS].</param>
    /// <returns>System.Threading.Tasks.Task&lt;CYRODEX.Shared.Dtos.Response.Response&gt;.</returns>
    public async Task<Response> DeleteDocumentChapterAsync(Guid chapterId, bool isLms = false)
    {
        // The Guid is written in its default 36-character hyphenated form.
        var response = await httpClient.DeleteAsync($"documents/api/v1/DocumentChapters/chapter?id={chapterId}&isLms={isLms}");
        return await response.Content.ReadFromJsonAsync<Response>();
    }

    /// <summary>
    /// Gets the document content asynchronous.
    /// </summary>
    /// <param name="chapterId">The chapter identifier.</param>
    /// <returns>System.Threading.Tasks.Task&lt;Allevik.Scoms.Shared.Dtos.DocumentContentDto&gt;.</returns>
    public Task<DocumentContentDto> GetDocumentContentAsync(Guid chapterId, bool isLms = false)
    {
        // Returns the task without awaiting it, so failures surface only when the caller awaits.
        return httpClient.GetFromJsonAsync<DocumentContentDto>($"documents/api/v1/DocumentContent/content?chapterId={chapterId}&isLms={isLms}");
    }

    /// <summary>
    /// Creates the document content asynchronous.
    /// </summary>
    /// <param name="documentContentDto">The document content dto.</param>
    /// <returns>System.Threading.Tasks.Task&lt;CYRODEX.Shared.Dtos.Response.Response&gt;.</returns>
    public async Task<Response> CreateDocumentContentAsync(DocumentContentDto documentContentDto)
    {
        var response =await httpClient.PostAsJsonAsync("documents/api/v1/DocumentContent/content", documentContentDto);
        return await response.Content.ReadFromJsonAsync<Response>();
    }

    /// <summary>
    /// Updates the document content asynchronous.
    /// </summary>
    /// <param name="documentContentDto">The document content dto.</param>
    /// <returns>System.Threading.Tasks.Task&lt;CYRODEX.Shared.Dtos.Response.Response&gt;.</returns>
    public async Task<Response> UpdateDocumentContentAsync(DocumentContentDto documentContentDto)
    {
        var response = await httpClient.PutAsJsonAsync("documents/api/v1/DocumentContent/content", documentContentDto);
        return await response.Content.ReadFromJsonAsync<Response>();
    }
    
    /// <summary>
    /// Deletes the document content asynchronous.
    /// </summary>
    /// <param name="chapterId">The chapter identifier.</param>
    /// <param name="isLms">if set to <c>true</c> [is LMS].</param>
    /// <returns>System.Threading.Tasks.Task&lt;CYRODEX.Shared.Dtos.Response.Response&gt;.</returns>
    public async Task<Response> DeleteDocumentContentAsync(Guid chapterId, bool isLms = false)
    {
        // Content is deleted by its chapter id, not by the content's own Id.
        var response = await httpClient.DeleteAsync($"documents/api/v1/DocumentContent/content?chapterId={chapterId}&isLms={isLms}");
        return await response.Content.ReadFromJsonAsync<Response>();
    }

}
