using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms.StudentTransaction;

namespace CYRODEX.Client.Interface.Students
{
    /// <summary>
    /// Client contract for student deposits. All transactions are listed for an int studentId, and
    /// a single one is fetched by its own int id, which is a different key. Add and update both
    /// take DtoForStudentDeposit, so the caller chooses which call to make. GetDepositSummaryAsync
    /// has no filter arguments.
    /// </summary>
    public interface IStudentDepositClient
    {
        /// <summary>
        /// Deposit transactions
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentTransaction/[controller]/[action]
        /// </remarks>
        /// <param name="studentId"></param>
        /// <returns></returns>
        Task<IEnumerable<DtoForStudentDeposit>> GetTransactionsAsync(int studentId);

        /// <summary>
        /// Transaction with id
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentTransaction/[controller]/[action]
        /// </remarks>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<DtoForStudentDeposit> GetTransactionAsync(int id);

        /// <summary>
        /// Add Transaction
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentTransaction/[controller]/[action]
        /// </remarks>
        /// <param name="studentDeposit"></param>
        /// <returns></returns>
        Task<Response> AddTransactionAsync(DtoForStudentDeposit studentDeposit);
        
        /// <summary>
        /// Update Transaction
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentTransaction/[controller]/[action]
        /// </remarks>
        /// <param name="studentDeposit"></param>
        /// <returns></returns>
        Task<Response> UpdateTransactionAsync(DtoForStudentDeposit studentDeposit);

        /// <summary>
        /// Deposit Summary
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentTransaction/[controller]/[action]
        /// </remarks>
        /// <returns></returns>
        Task<IEnumerable<DtoForStudentDepositSummery>> GetDepositSummaryAsync();
    }
}
