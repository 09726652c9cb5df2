/*
 * Declares async reads that feed a dashboard: student metrics, student lists, collection history
 * and summary rows, filtered by year and office or by a request object.
 */
using CYRODEX.Shared;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Client.Interface.Dashboard;

public interface IDashboardClient
{
    Task<DtoForStudentsDashMatrix> GetDashMatrixAsync(short yearId, short officeId);
    Task<List<DtoForStudentInfoDisplayInDashboard>> StudentListForDashboardAsync(StudentSearchModel searchModel);
    Task<List<DtoForCollectionHistory>> CollectionHistoryMatrixAsync(DtoForCollectionHistoryRequest request);
    Task<List<DtoForScomsDashboard>> ScomsDashboardAsync(short yearId, short officeId);
    /// <summary>
    /// This read takes no year or office filter, while the next call counts students for one year
    /// only.
    /// </summary>
    Task<IEnumerable<DtoForTenantBilling>> GetTotalNoOfStudentsAsync();
    Task<int> GetTotalNoOfStudentsByYearAsync(short yearId);
}
