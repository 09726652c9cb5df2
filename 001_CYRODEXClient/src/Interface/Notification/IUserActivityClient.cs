/*
 * Declares asynchronous audit dashboard reads over a tenant, application and DateTime range, plus
 * activity details by string id.
 */
using CYRODEX.Shared.Dtos.UserActivity;
using System.Threading.Tasks;

namespace CYRODEX.Client.Interface.Notification;

public interface IUserActivityClient
{
    Task<List<DtoForUserActivityDash>> AuditTrialDashAsync(Guid tenantId, Guid applicationId, DateTime fromDate, DateTime toDate);
    Task<DtoForUserActivityDetails> GetActivityDetailsAsync(string id);
}
