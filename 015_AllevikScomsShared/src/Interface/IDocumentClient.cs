using CYRODEX.Shared.Dtos.Response;
using Allevik.Scoms.Shared.Dtos;

namespace Allevik.Scoms.Shared.Interface;

/// <summary>
/// Interface IDocumentClient
/// </summary>
public interface IDocumentClient
{
    /// <summary>
    /// Gets the document chapters asynchronous.
    /// </summary>
    /// <param name="isLms">if set to <c>true</c> [is LMS].</param>
    /// <returns>System.Threading.Tasks.Task&lt;System.Collections.Generic.List&lt;Allevik.Scoms.Shared.Dtos.DocumentChapterDto&gt;&gt;.</returns>
    Task<List<DocumentChapterDto>> GetDocumentChaptersAsync(bool isLms = false);

    /// <summary>
    /// Gets the documents chapters by class asynchronous.
    /// </summary>
    /// <param name="classId">The class identifier.</param>
    /// <param name="isLms">if set to <c>true</c> [is LMS].</param>
    /// <returns>System.Threading.Tasks.Task&lt;System.Collections.Generic.List&lt;Allevik.Scoms.Shared.Dtos.DocumentChapterDto&gt;&gt;.</returns>
    Task<List<DocumentChapterDto>> GetDocumentChaptersByClassAsync(int classId, bool isLms = false);

    /// <summary>
    /// Submits the document chapter asynchronous.
    /// </summary>
    /// <param name="documentChapterDto">The document chapter dto.</param>
    /// <returns>System.Threading.Tasks.Task&lt;CYRODEX.Shared.Dtos.Response.Response&gt;.</returns>
    Task<Response> SubmitDocumentChapterAsync(DocumentChapterDto documentChapterDto);
    /// <summary>
    /// Deletes the document chapter asynchronous.
    /// </summary>
    /// <param name="chapterId">The chapter identifier.</param>
    /// <param name="isLms">if set to <c>true</c> [is LMS].</param>
    /// <returns>System.Threading.Tasks.Task&lt;CYRODEX.Shared.Dtos.Response.Response&gt;.</returns>
    Task<Response> DeleteDocumentChapterAsync(Guid chapterId, bool isLms = false);
    /// <summary>
    /// Gets the document content asynchronous.
    /// </summary>
    /// <param name="chapterId">The chapter identifier.</param>
    /// <param name="isLms">if set to <c>true</c> [is LMS].</param>
    /// <returns>System.Threading.Tasks.Task&lt;Allevik.Scoms.Shared.Dtos.DocumentContentDto&gt;.</returns>
    Task<DocumentContentDto> GetDocumentContentAsync(Guid chapterId, bool isLms = false);
    /// <summary>
    /// Creates the document content asynchronous.
    /// </summary>
    /// <param name="documentContentDto">The document content dto.</param>
    /// <returns>System.Threading.Tasks.Task&lt;CYRODEX.Shared.Dtos.Response.Response&gt;.</returns>
    Task<Response> CreateDocumentContentAsync(DocumentContentDto documentContentDto);

    /// <summary>
    /// Updates the document content asynchronous.
    /// </summary>
    /// <param name="documentContentDto">The document content dto.</param>
    /// <returns>System.Threading.Tasks.Task&lt;CYRODEX.Shared.Dtos.Response.Response&gt;.</returns>
    Task<Response> UpdateDocumentContentAsync(DocumentContentDto documentContentDto);
    /// <summary>
    /// Deletes the document content asynchronous.
    /// </summary>
    /// <param name="chapterId">The chapter identifier.</param>
    /// <param name="isLms">if set to <c>true</c> [is LMS].</param>
    /// <returns>System.Threading.Tasks.Task&lt;CYRODEX.Shared.Dtos.Response.Response&gt;.</returns>
    Task<Response> DeleteDocumentContentAsync(Guid chapterId, bool isLms = false);
}
