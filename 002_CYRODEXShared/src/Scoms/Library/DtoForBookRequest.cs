namespace CYRODEX.Shared.Scoms.Library;

public class DtoForBookRequest
{
    public int Id { get; set; }
    public string RequestStatus { get; set; }
    public string Remarks { get; set; }
    public string BookTitle { get; set; }
    public int BookId { get; set; }
    public int MemberId { get; set; }
    public string MemberType { get; set; }
    public string MemberName { get; set; }
    public string Issued { get; set; }
    public string CreatedBy { get; set; }
    public string LastUpdatedBy { get; set; }
    public int DetailId { get; set; }
}
