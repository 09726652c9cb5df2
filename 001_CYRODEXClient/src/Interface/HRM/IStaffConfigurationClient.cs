/*
 * Declares asynchronous paired reads and list submissions for staff overtime, monthly extra
 * classes and income tax limits. The first two are filtered by level, office and a yearMonth
 * string, and tax limits by year.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.Scoms;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CYRODEX.Client.Interface.HRM
{
    public interface IStaffConfigurationClient
    {
        /// <summary>
        /// yearMonth is a plain string, so its format is set by the callers, not the type.
        /// </summary>
        Task<List<StaffOverTimeDto>> GetOverTimeListAsync(short levelId, short officeId, string yearMonth);
        Task<Response> SubmitOverTimeListAsync( List<StaffOverTimeDto> overTime );

        Task<List<MonthlyExtraClassDto>> GetMonthlyExtraClassListAsync(short levelId, short officeId, string yearMonth);
        Task<Response> SubmitMonthlyExtraClassListAsync( List<MonthlyExtraClassDto> overTime );

        /// <summary>
        /// Filtered only by a short yearId, unlike the two reads above.
        /// </summary>
        Task<List<IncomeTaxLimitDto>> GetIncomeTaxLimitListAsync(short yearId);
        Task<Response> SubmitIncomeTaxLimitListAsync( List<IncomeTaxLimitDto> taxLimit );
        }
}
