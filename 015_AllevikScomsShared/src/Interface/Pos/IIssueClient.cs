/*
 * Declares async reads of issue masters, of a single issue and of its detail lines, plus a submit
 * that returns a Response.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.ScomsInventory;

namespace Allevik.Scoms.Shared.Interface.Pos
{
    public interface IIssueClient
    {
        /// <summary>
        /// This overload takes its date bounds as strings, while the next one selects masters by
        /// student id instead.
        /// </summary>
        Task<List<DtoForIssueMasters>> GetIssueMasterAsync(string fromDate, string toDate);
        Task<List<DtoForIssueMasters>> GetIssueMasterAsync(int studentId);
        Task<DtoForIssueMasters> GetIssueAsync(int masterId);
        Task<List<DtoForIssueDetails>> GetIssueDetailsAsync(int masterId);
        Task<Response> SubmitIssueAsync(DtoForIssueMasters issue);
    }
}
