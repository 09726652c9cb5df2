using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.Students
{
    /// <summary>
    /// Client contract for fee payment. Payment takes DtoForTransactionProcessing, the same type
    /// billing uses for invoices, and returns FeePaymentResponse. Accounts are listed per short
    /// officeId. InitializePaymentAsync needs both a student and an office, and returns the setup
    /// data for a payment.
    /// </summary>
    public interface IFeePaymentClient
    {
        /// <summary>
        /// Fee Payment
        /// </summary>
        /// <remarks>
        /// Route for client side : api/FeePayment/[controller]/[action]
        /// </remarks>
        /// <param name="transactionProcessing"></param>
        /// <returns></returns>
        Task<FeePaymentResponse> FeePaymentProcessAsync(DtoForTransactionProcessing transactionProcessing);

        /// <summary>
        /// Accounts
        /// </summary>
        /// <remarks>
        /// Route for client side : api/FeePayment/[controller]/[action]
        /// </remarks>
        /// <param name="officeId"></param>
        /// <returns></returns>
        Task<List<DtoForFeeReceivedAccount>> GetAccountsAsync(short officeId);

        /// <summary>
        /// Scoms Initialization
        /// </summary>
        /// <remarks>
        /// Route for client side : api/FeePayment/[controller]/[action]
        /// </remarks>
        /// <param name="studentId"></param>
        /// <param name="officeId"></param>
        /// <returns></returns>
        Task<DtoForScomsPaymentInitialization> InitializePaymentAsync(int studentId, short officeId);

        Task<FeePaymentResponse> SubmitPaymentAsync(FeePaymentRequest request);

        Task<FeePaymentResponse> PaymentWithPosting(FeePaymentRequest request);
    }
}
