/*
 * Keys for sorting book requests, numbered implicitly from BookId at 0.
 */
namespace CYRODEX.Shared.Scoms.Library;
public enum BookRequestSortBy
{
    BookId,
    BookTitle,
    Volume,
    Edition,
    CategoryName,
    MemberName,
    RequestDate,
    RequestStatus,
    ApprovedByName,
    MemberType
}
