/*
 * Declares async queries over leave requests, plus submission and status update. Requests are
 * fetched by Guid, or filtered by requester, approver, status or string date range, singly or in
 * the combinations offered.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM.Leave;

namespace CYRODEX.Client.Interface.General;

public interface ILeaveRequestClient
{
    Task<List<DtoForLeaveRequest>> GetLeaveRequestsAsync();
    Task<DtoForLeaveRequest> GetLeaveRequestAsync(Guid requestId);
    Task<Response> SubmitLeaveRequestAsync(DtoForLeaveRequest leaveRequest);
    Task<Response> RequestStatusUpdateAsync(DtoForLeaveRequest leaveRequest);
    /// <summary>
    /// requesterType defaults to RequesterType.Teacher only here; every other requester-filtered
    /// method in this interface needs it passed explicitly.
    /// </summary>
    Task<List<DtoForApplicableLeaves>> GetApplicableLeavesAsync(int requesterId, RequesterType requesterType = RequesterType.Teacher);
    Task<List<DtoForLeaveRequest>> GetLeaveRequestsByRequesterAsync(int requesterId, RequesterType requesterType);
    Task<List<DtoForLeaveRequest>> GetLeaveRequestsByApproverAsync(int approverId);
    Task<List<DtoForLeaveRequest>> GetLeaveRequestsByStatusAsync(LeaveStatus status);
    /// <summary>
    /// Date bounds are strings whose format this interface leaves to the caller and the
    /// implementation.
    /// </summary>
    Task<List<DtoForLeaveRequest>> GetLeaveRequestsByDateRangeAsync(string fromDate, string toDate);
    Task<List<DtoForLeaveRequest>> GetLeaveRequestsByDateRangeAndStatusAsync(string fromDate, string toDate, LeaveStatus status);
    Task<List<DtoForLeaveRequest>> GetLeaveRequestsByDateRangeAndRequesterAsync(string fromDate, string toDate, int requesterId, RequesterType requesterType);
    Task<List<DtoForLeaveRequest>> GetLeaveRequestsByDateRangeAndApproverAsync(string fromDate, string toDate, int approverId);
}
