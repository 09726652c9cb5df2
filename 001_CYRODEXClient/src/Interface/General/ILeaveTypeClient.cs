/*
 * Declares async calls to save a leave type, list leave types, fetch one by int id and list leave
 * categories.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.HRM.Leave;

namespace CYRODEX.Client.Interface.General;

public interface ILeaveTypeClient
{
    Task<Response> SubmitLeaveTypeAsync(DtoForLeaveType leaveType);
    Task<List<DtoForLeaveType>> GetLeaveTypesAsync();
    Task<DtoForLeaveType> GetLeaveTypeAsync(int leaveTypeId);
    Task<List<DtoForLeaveCategory>> GateLeaveCategoryAsync();
}
