using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.StudentTransaction;

namespace CYRODEX.Client.Interface.Students
{
    public interface IBillingClient
    {
        /// <summary>
        /// Account Setup
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="studentId"></param>
        /// <param name="classId"></param>
        /// <param name="yearId"></param>
        /// <param name="groupId"></param>
        /// <param name="shiftId"></param>
        /// <param name="officeId"></param>
        /// <returns></returns>
        Task<List<DtoForStudentAccountSetup>> AccountSetupAsync(int studentId, short classId, short yearId, short groupId, short shiftId, short officeId);

        /// <summary>
        /// Submit Account Setup
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="accountSetups"></param>
        /// <returns></returns>
        Task<Response> SubmitAccountSetupAsync(List<DtoForStudentAccountSetup> accountSetups);

        /// <summary>
        /// Up Coming Billed Month
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="studentId"></param>
        /// <param name="yearId"></param>
        /// <param name="levelId"></param>
        /// <param name="officeId"></param>
        /// <returns></returns>
        Task<List<DtoForUpCommingBilledMonth>> GetUpCommingBilledMonthsAsync(int studentId, short yearId, short levelId, short officeId = 0);

        /// <summary>
        /// Up Coming Billed Month
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="classId"></param>
        /// <param name="shiftId"></param>
        /// <param name="officeId"></param>
        /// <param name="groupId"></param>
        /// <param name="levelId"></param>
        /// <returns></returns>
        Task<List<DtoForUpCommingBilledMonth>> GetUpCommingBilledMonthsAsync(short classId, short shiftId, short officeId, short groupId, short levelId);

        /// <summary>
        /// Misc Invoice
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="transactionProcessing"></param>
        /// <returns></returns>
        Task<Response> MiscInvoiceAsync(DtoForTransactionProcessing transactionProcessing);

        /// <summary>
        /// Misc Invoice
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="transactionProcessings"></param>
        /// <returns></returns>
        Task<Response> MiscInvoiceAsync(List<DtoForTransactionProcessing> transactionProcessings);

        /// <summary>
        /// Monthly Invoice
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="transactionProcessing"></param>
        /// <returns></returns>
        Task<Response> MonthlyInvoiceAsync(DtoForTransactionProcessing transactionProcessing);

        /// <summary>
        /// Update Invoice
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="transactionProcessing"></param>
        /// <returns></returns>
        Task<Response> UpdateInvoiceAsync(DtoForTransactionProcessing transactionProcessing);

        /// <summary>
        /// Bulk Invoice Requests
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="officeId"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        Task<List<DtoForBulkInvocieRequests>> GetBulkInvoiceRequestsAsync(short officeId, short year);

        /// <summary>
        /// Bulk Invoice Request Details
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="requestId"></param>
        /// <returns></returns>
        Task<List<DtoForBulkInvoiceRequestDetails>> GetBulkInvoiceRequestDetailsAsync(string requestId);

        /// <summary>
        /// Account Setup for class
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="classId"></param>
        /// <param name="yearId"></param>
        /// <param name="groupId"></param>
        /// <param name="shiftId"></param>
        /// <param name="officeId"></param>
        /// <returns></returns>
        Task<List<DtoForStudentAccountSetup>> AccountSetupForClassAsync(short classId, short yearId, short groupId, short shiftId, short officeId);

        /// <summary>
        /// Bulk Invoice
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="invoiceProcessings"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        Task<Response> BulkInvoiceAsync(DtoForTransactionProcessing invoiceProcessings, string tenantId);

        /// <summary>
        /// Add Or Remove Transportation
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="transportation"></param>
        /// <returns></returns>
        Task<Response> AddOrRemoveTransportationAsync(DtoForStudentBusRouteStop transportation);

        /// <summary>
        /// Set Billed Month
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="lastBilledMonth"></param>
        /// <returns></returns>
        Task<Response> SetBilledMonthAsync(DtoForLastBilledMonth lastBilledMonth);

        /// <summary>
        /// Submit Fee Rate
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="feeRates"></param>
        /// <returns></returns>
        Task<Response> SubmitFeeRateAsync(List<DtoForFeeRate> feeRates);

        /// <summary>
        /// Fee Rates
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="groupId"></param>
        /// <param name="classId"></param>
        /// <param name="shiftId"></param>
        /// <param name="yearId"></param>
        /// <param name="officeId"></param>
        /// <returns></returns>
        Task<List<DtoForFeeRate>> GetFeeRatesAsync(short groupId, short classId, short shiftId, short yearId, short officeId);

        /// <summary>
        /// Bulk Student Account Setup
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="yearId"></param>
        /// <param name="classId"></param>
        /// <param name="groupId"></param>
        /// <param name="sectionId"></param>
        /// <param name="shiftId"></param>
        /// <param name="officeId"></param>
        /// <returns></returns>
        Task<DtoForStudentsBulkAccountSetup> GetBulkStudentAccountSetupAsync(short yearId, short classId, short groupId, short sectionId, short shiftId, short officeId);

        /// <summary>
        /// Submit Bulk Student Account Setup
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="batchStudentsAccountSetup"></param>
        /// <returns></returns>
        Task<Response> SubmitBulkStudentAccountSetupAsync(BatchRequestForStudentsAccountSetup batchStudentsAccountSetup);

        /// <summary>
        ///  Bus Stops Rate
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="yearId"></param>
        /// <param name="officeId"></param>
        /// <returns></returns>
        Task<List<DtoForFeeRate>> GetBusStopsRateAsync(short yearId, short officeId);

        /// <summary>
        /// Re Process Bulk Invoice
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="invoiceRequest"></param>
        /// <returns></returns>
        Task<Response> ReProcessBulkInvoiceAsync(DtoForBulkInvoiceReProcess invoiceRequest);

        /// <summary>
        /// Re Process Individual Invoice
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="invoiceRequest"></param>
        /// <returns></returns>
        Task<Response> ReProcessIndividualInvoiceAsync(DtoForBulkInvoiceReProcess invoiceRequest);

        /// <summary>
        /// Delete Invoice
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="masterId"></param>
        /// <param name="userId"></param>
        /// <param name="isInvoice"></param>
        /// <returns></returns>
        Task<Response> DeleteInvoiceAsync(int masterId, int userId, bool isInvoice = true);

        /// <summary>
        /// Update Fee Received Account
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="feeReceivedUpdate"></param>
        /// <returns></returns>
        Task<Response> UpdateFeeReceivedAsync(DtoForFeeReceivedUpdate feeReceivedUpdate);

        /// <summary>
        /// Income Type
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="tenantId"></param>
        /// <param name="incomeType"></param>
        /// <returns></returns>
        Task<DtoForIncomeType> GetIncomeTypeAsync(string tenantId, IncomeType incomeType);

        /// <summary>
        /// Reset Students Billed Month
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="billedMonthResets"></param>
        /// <returns></returns>
        Task<Response> ResetStudentsBilledMonthAsync(List<DtoForBilledMonthReset> billedMonthResets);

        /// <summary>
        /// Update Billed Month
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="billedMonth"></param>
        /// <returns></returns>
        Task<Response> UpdateBilledMonthAsync(DtoForBilledMonth billedMonth);

        /// <summary>
        /// Student Billed Month Details
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="yearId"></param>
        /// <param name="classId"></param>
        /// <param name="sectionId"></param>
        /// <returns></returns>
        Task<List<DtoForBilledMonthReset>> GetStudentsLastBilledMonthAsync(short yearId, short classId, short sectionId);

        /// <summary>
        /// Class Billed Month Details
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="levelId"></param>
        /// <returns></returns>
        Task<List<DtoForClassBilledMonth>> GetClassesBilledMonthAsync(short levelId);

        /// <summary>
        /// Generate Estimate Invoice
        /// </summary>
        /// <remarks>
        /// Route for client side : api/billing/[controller]/[action]
        /// </remarks>
        /// <param name="transactionProcessing"></param>
        /// <returns></returns>
        Task<InvoiceGenerationResponse?> GenerateEstimateInvoiceAsync(DtoForTransactionProcessing transactionProcessing);

        Task<Response> UpComingMonthForMiscBillInvoiceGenerateAsync(DtoForUpcomingMonthInvoice upcomingMonth);

        Task<Response> MiscBillInsertAsync(DtoForTransactionProcessing transactionProcessing);

        Task<Response> MiscInsertWithoutReceiveAsync(DtoForTransactionProcessing transactionProcessing, int studentId, short yearId);

        Task<EnumIndividualBillGenerate> GenerateIndividualBillAsync(DtoForTransactionProcessing transactionProcessing);

        Task<EnumIndividualBillGenerate> GenerateIndividualEstimatedBillAsync(DtoForTransactionProcessing transactionProcessing);

        Task<EnumPaymentTransaction> PaymentBillInsertAsync(DtoForTransactionProcessing transactionProcessing);
    }
}
