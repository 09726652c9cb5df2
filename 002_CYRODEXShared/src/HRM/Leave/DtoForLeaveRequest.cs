/*
 * Carries one leave request, keyed by a Guid, from submission through review: requester, leave
 * type, dates as text, reasons, status, and the reviewer's identity and remarks.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.HRM.Leave;

public class DtoForLeaveRequest
{
    public Guid RequestId { get; set; }
    public string FromDate { get; set; }
    public string ToDate { get; set; }
    public int RequesterId { get; set; }
    /// <summary>
    /// Requester records what kind of requester RequesterId refers to, so the id should be read
    /// together with it.
    /// </summary>
    public RequesterType Requester { get; set; }
    public LeaveStatus RequestStatus { get; set; }
    public DateTime RequestedDate { get; set; }
    public int YearId { get; set; }
    public int OfficeId { get; set; }
    public int LeaveTypeId { get; set; }
    /// <summary>
    /// ReviewedDateTime is not nullable, so a request that has not been reviewed holds
    /// DateTime.MinValue unless it is set.
    /// </summary>
    public DateTime ReviewedDateTime { get; set; }
    public int ReviewedBy { get; set; }
    public int UpdatedBy { get; set; }
    public DateTime UpdatedDateTime { get; set; }
    public string Reasons { get; set; }
    public string LeaveType { get; set; }
    public string RequesterName { get; set; }
    public string RequesterContact { get; set; }
    public string RequesterEmail { get; set; }
    public string RequesterProfilePicture { get; set; }
    public string ReviewerName { get; set; }
    public string ReviewerContact { get; set; }
    public string ReviewerEmail { get; set; }
    public string ReviewedRemarks { get; set; }
}
