/*
 * Contract for individual book copies. Lists can be selected by nameId, by detail id, by filter or
 * with no argument. A single copy is read by its int id or its string identifier. Barcodes can be
 * generated for existing books.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms.Library;

namespace Allevik.Scoms.Shared.Interface.Library;

public interface IIndividualBookClient
{
    Task<List<DtoForIndividualBook>?> GetIndividualBooksAsync(int nameId);
    Task<List<DtoForIndividualBook>?> GetIndividualBooksByDetailIdAsync(int detailId);
    Task<IEnumerable<DtoForIndividualBook>?> GetIndividualBooksAsync(IndividualBookFilter individualBookFilter);
    Task<DtoForIndividualBook?> GetIndividualBookAsync(int bookId);
    Task<DtoForIndividualBook?> GetIndividualBookAsync(string identifier);
    Task<List<DtoForIndividualBook>?> GetIndividualBooksAsync();
    /// <summary>
    /// Submit and update both take DtoForIndividualBookSubmit rather than the DTO returned by the
    /// reads.
    /// </summary>
    Task<Response> SubmitIndividualBookAsync(DtoForIndividualBookSubmit individualBook);
    Task<Response> UpdateIndividualBookAsync(DtoForIndividualBookSubmit individualBook);
    Task<IEnumerable<DtoForTodayBookEntry>?> GetTodayBookEntriesAsync();
    Task<Response>? GenerateBarCodeForExistingBooksAsync();
}
