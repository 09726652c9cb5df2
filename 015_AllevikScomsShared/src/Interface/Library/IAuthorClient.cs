/*
 * Contract to list authors, read one by int id and submit an author; the reads are nullable.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms.Library;

namespace Allevik.Scoms.Shared.Interface.Library;

public interface IAuthorClient
{
    Task<List<DtoForAuthor>?> GetAuthorsAsync();
    Task<DtoForAuthor?> GetAuthorAsync(int authorId);
    Task<Response> SubmitAuthorAsync(DtoForAuthor author);
}
