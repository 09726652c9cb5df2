/*
 * Contract for book details: submit one, read one by int id, and list them through two overloads,
 * one keyed by an int nameId and one by a search string.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms.Library;

namespace Allevik.Scoms.Shared.Interface.Library;

public interface IBookDetailClient
{
    Task<Response> SubmitBookDetailAsync(DtoForBookDetail bookDetail);
    Task<DtoForBookDetail?> GetBookDetailAsync(int bookDetailId);
    Task<IEnumerable<DtoForBookDetail>?> GetBookDetailsAsync(int nameId);
    Task<IEnumerable<DtoForBookDetail>?> GetBookDetailsAsync(string searchValue);
}
