/*
 * Declares async calls for a tenant's users report and for one user's activity list, looked up by
 * user name.
 */
using CYRODEX.Shared.Dtos.Auth;

namespace CYRODEX.Client.Interface.Auth;

public interface IReportService
{
    public Task<DtoForUsersReport> GenerateReportAsync(string tenantId);
    public Task<List<DtoForUserActivity>> GetUserActivityReportAsync(string userName);
}
