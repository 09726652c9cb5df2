/*
 * Carries a request id, its new BookRequestStatus, the ApprovedBy user id and remarks for a status
 * change.
 */
namespace CYRODEX.Shared.Scoms.Library;

public class DtoForUpdateBookRequestStatus
{
    public int RequestId { get; set; }
    public CYRODEX.Shared.Scoms.Library.BookRequestStatus RequestStatus { get; set; }
    public int ApprovedBy { get; set; }
    public string Remarks { get; set; }
}
