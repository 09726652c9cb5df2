/*
 * A member's request for a book, with status, remarks, issue flag, audit ids and display fields
 * such as title, category, publisher and approver.
 */
namespace CYRODEX.Shared.Scoms.Library;

public class DtoForBookRequest
{
    public int Id { get; set; }
    /// <summary>
    /// Uses the same BookRequestStatus type that BookRequestFilter filters on.
    /// </summary>
    public BookRequestStatus RequestStatus { get; set; }
    public string Remarks { get; set; }
    public string BookTitle { get; set; }
    public int BookId { get; set; }
    public int MemberId { get; set; }
    public CYRODEX.Shared.Enum.MemberType MemberType { get; set; }
    public string MemberName { get; set; }
    public bool Issued { get; set; }
    public int CreatedBy { get; set; }
    public int LastUpdatedBy { get; set; }
    public int DetailId { get; set; }
    /// <summary>
    /// Repeated on every row rather than held once for the whole set.
    /// </summary>
    public int TotalCount { get; set; }
    public string Volume { get; set; }
    public string Edition { get; set; }
    public string CategoryName { get; set; }
    public string RequestDate { get; set; }
    public string ApprovedByName { get; set; }
    public string PublisherName { get; set; }
}
