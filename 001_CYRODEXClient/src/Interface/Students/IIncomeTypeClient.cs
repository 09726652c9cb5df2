using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.Students
{
    /// <summary>
    /// Client contract for income types. GetIncomeTypesAsync leaves out inactive types unless
    /// includeInactive is true. One submit method serves for types, and each is read back by int
    /// id.
    /// </summary>
    public interface IIncomeTypeClient
    {
        /// <summary>
        /// All income types
        /// </summary>
        /// <remarks>
        /// Route for client side : api/configuration/[controller]/[action]
        /// </remarks>
        /// <param name="includeInactive"></param>
        /// <returns></returns>
        Task<List<DtoForIncomeType>> GetIncomeTypesAsync(bool includeInactive = false);

        /// <summary>
        /// Income types
        /// </summary>
        /// <remarks>
        /// Route for client side : api/configuration/[controller]/[action]
        /// </remarks>
        /// <param name="incomeTypeId"></param>
        /// <returns></returns>
        Task<DtoForIncomeType> GetIncomeTypeAsync(int incomeTypeId);

        /// <summary>
        /// Submit Income Type
        /// </summary>
        /// <remarks>
        /// Route for client side : api/configuration/[controller]/[action]
        /// </remarks>
        /// <param name="incomeType"></param>
        /// <returns></returns>
        Task<Response> SubmitIncomeTypeAsync(DtoForIncomeType incomeType);
    }
}
