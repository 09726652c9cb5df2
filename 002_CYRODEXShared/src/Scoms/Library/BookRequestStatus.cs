/*
 * Book request states: Pending through Cancelled take 1–5, the rest fixed at 6–11.
 */
namespace CYRODEX.Shared.Scoms.Library;
public enum BookRequestStatus
{
    Pending=1,
    Queued,
    Approved,
    Rejected,
    Cancelled,
    Issued = 6,
    NotFound = 7,
    Requested = 8,
    Approve = 9,
    Queue = 10,
    Reject = 11
}
