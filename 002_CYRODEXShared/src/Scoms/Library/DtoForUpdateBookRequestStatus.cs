namespace CYRODEX.Shared.Scoms.Library;

public class DtoForUpdateBookRequestStatus
{
    public int RequestId { get; set; }
    public string RequestStatus { get; set; }
    public string ApprovedBy { get; set; }
    public string Remarks { get; set; }
}
