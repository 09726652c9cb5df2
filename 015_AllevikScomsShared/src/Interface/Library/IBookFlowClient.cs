/*
 * Contract for issuing and returning books and for reading their flow history. Date ranges are
 * passed as fromDate and toDate strings. Member-based queries take a member id together with a
 * MemberType.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms.Library;

namespace Allevik.Scoms.Shared.Interface.Library;

public interface IBookFlowClient
{
    Task<List<DtoForBookFlowDashboard>?> GetBookFlowsAsync(string fromDate, string toDate);
    Task<List<DtoForBookFlowDashboard>?> GetAllBooksIssuedAsync(string fromDate, string toDate);
    /// <summary>
    /// An issue record can be found either by int book id or, below, by a string identifier.
    /// </summary>
    Task<DtoForBookFlow?> GetBookIssueByBookIdAsync(int bookId);
    Task<DtoForBookFlow?> GetBookIssueByBookIdentifierAsync(string identifier);
    Task<List<DtoForBookFlowDashboard>?> GetBookFlowsByMemberIdAsync(int memberId, MemberType memberType);
    Task<List<DtoForBookFlowDashboard>?> GetBookIssuesByMemberIdAsync(int memberId, MemberType memberType);
    Task<IEnumerable<DtoForBookFlowDashboard>?> GetBookFlowsByMemberAsync(int memberId, MemberType memberType, string fromDate, string toDate);
    Task<Response> IssueBookAsync(DtoForBookFlow bookFlow);
    /// <summary>
    /// Returning needs only the book id, whereas issuing takes a full DtoForBookFlow.
    /// </summary>
    Task<Response> ReturnBookAsync(int bookId);
}
