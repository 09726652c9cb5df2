/*
 * Contract to list, read and submit book requests and to change their status through a dedicated
 * DTO.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms.Library;

namespace Allevik.Scoms.Shared.Interface.Library;

public interface IBookRequestClient
{
    Task<IEnumerable<DtoForBookRequest>?> GetBookRequestsAsync(int memberId, MemberType memberType);
    /// <summary>
    /// Overload that selects requests through a BookRequestFilter instead of a single member id and
    /// type.
    /// </summary>
    Task<IEnumerable<DtoForBookRequest>?> GetBookRequestsAsync(BookRequestFilter requestFilter);
    Task<DtoForBookRequest?> GetBookRequestAsync(int requestId);
    Task<Response> SubmitBookRequestAsync(DtoForBookRequest bookRequest);
    Task<Response> UpdateBookRequestStatusAsync(DtoForUpdateBookRequestStatus bookRequestStatus);
}
