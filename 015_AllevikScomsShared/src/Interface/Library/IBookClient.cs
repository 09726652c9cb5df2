/*
 * Contract to list books, read one by int id and submit a book; the reads are nullable.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms.Library;

namespace Allevik.Scoms.Shared.Interface.Library;

public interface IBookClient
{
    Task<List<DtoForBook>?> GetBooksAsync();
    Task<DtoForBook?> GetBookAsync(int bookId);
    Task<Response> SubmitBookAsync(DtoForBook book);
}
