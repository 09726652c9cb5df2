/*
 * Declares asynchronous listing of a staff member's documents, fetching of one document by int id,
 * and adding, updating and deleting documents, each returning a Response.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.HRM.Staff;

namespace CYRODEX.Client.Interface.HRM;

public interface IDocumentsClient
{
    Task<IEnumerable<DtoForStaffDocument>> GetStaffDocumentsAsync(int staffId);
    Task<DtoForStaffDocument> GetDocumentAsync(int documentId);
    Task<Response> AddDocumentAsync(DtoForStaffDocument document);
    Task<Response> UpdateDocumentAsync(DtoForStaffDocument document);
    /// <summary>
    /// Deletes by document id alone, not by DTO.
    /// </summary>
    Task<Response> DeleteDocumentAsync(int documentId);
}
