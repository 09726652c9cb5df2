/*
 * Contract for documentation chapters and for the content held under each chapter's Guid. Most
 * reads and deletes take an isLms flag that defaults to false, so leaving it out targets non-LMS
 * documentation.
 */
using CYRODEX.Shared.Dtos.Documentation;
using CYRODEX.Shared.Dtos.Response;

namespace Allevik.Scoms.Shared.Interface.Documentation;

public interface IDocumentClient
{
    #region CHAPTERS
    Task<List<DocumentChapterDto>?> GetDocumentChaptersAsync(bool isLms = false);
    Task<List<DocumentChapterDto>?> GetDocumentChaptersByClassAsync(int classId, bool isLms = false);
    /// <summary>
    /// A single chapter is read by a string id, while deletes take a Guid.
    /// </summary>
    Task<DocumentChapterDto?> GetChapterAsync(string id, bool isLms = false);
    Task<Response> SubmitDocumentChapterAsync(DocumentChapterDto documentChapterDto);
    Task<Response> DeleteDocumentChapterAsync(Guid chapterId, bool isLms = false);
    #endregion

    #region CONTENT
    Task<DocumentContentDto?> GetDocumentContentAsync(Guid chapterId, bool isLms = false);
    /// <summary>
    /// Content has separate create and update calls, unlike chapters, which use a single submit.
    /// </summary>
    Task<Response> CreateDocumentContentAsync(DocumentContentDto documentContentDto);
    Task<Response> UpdateDocumentContentAsync(DocumentContentDto documentContentDto);
    Task<Response> DeleteDocumentContentAsync(Guid chapterId, bool isLms = false);
    #endregion
}
