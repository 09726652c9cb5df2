/*
 * Declares asynchronous reads and submissions for salary setup by year, fund and allowance
 * definitions, their account list, and per-staff fund allowances. Most writes send a whole list
 * and get back one Response.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.Scoms;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CYRODEX.Client.Interface.HRM
{
    public interface ISalarySetUpClient
    {
        Task<List<SalarySetUpDataDto>> GetSalarySetUpListAsync(short yearId);
        Task<Response> SubmitSalarySetUpAsync( List<SalarySetUpDataDto> salary );
        Task<List<FundAllowDto>> GetFundAllowListAsync();
        Task<Response> SubmitFundAllowAsync( FundAllowDto fundAllows );
        Task<List<FundAllowAcListDto>> GetFundAllowAcListAsync();
        /// <summary>
        /// Reads by short staffId, while the next method reads by short accountId.
        /// </summary>
        Task<List<DtoForStaffFA>> GetFundAllowanceByStaffAsync( short staffId );
        Task<List<FundAllowFormDto>> GetStaffFundAllowByAcIdAsync( short accountId );
        /// <summary>
        /// Submits the list in a single call with one Response.
        /// </summary>
        Task<Response> SubmitStaffFundAllowAsync( List<FundAllowFormDto> funds );
        }
}
