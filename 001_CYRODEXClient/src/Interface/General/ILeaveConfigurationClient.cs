/*
 * Declares async calls to save one leave configuration or create several in a single call, list
 * them for an int year id, and fetch one by id.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.HRM.Leave;

namespace CYRODEX.Client.Interface.General;

public interface ILeaveConfigurationClient
{
    Task<Response> SubmitAsync(DtoForLeaveConfiguration leaveConfiguration);
    Task<Response> BatchCreateAsync(List<DtoForLeaveConfiguration> leaveConfiguration);
    Task<List<DtoForLeaveConfiguration>> GetLeaveConfigurationsAsync(int yearId);
    Task<DtoForLeaveConfiguration> GetLeaveConfigurationAsync(int id);
}
