/*
 * Contract for borrowing limits per MemberType: list all limits, read the limit for one member
 * type, and submit a whole list in one call that returns one Response.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms.Library;

namespace Allevik.Scoms.Shared.Interface.Library;

public interface IBorrowingLimitsClient
{
    Task<IEnumerable<DtoForBookBorrowingLimits>?> GetBorrowingLimitsAsync();
    Task<DtoForBookBorrowingLimits?> GetBorrowingLimitAsync(MemberType memberType);
    Task<Response> SubmitBorrowingLimitsAsync(List<DtoForBookBorrowingLimits> borrowingLimits);
}
