using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Trade.Dtos.Products.Reports;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.StudentTransaction;
using CYRODEX.Shared.Trade.Dtos.Products.Sales;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Trade.Pms;

namespace CYRODEX.Client.Interface.Students
{
    public interface ITransactionClient
    {
        /// <summary>
        /// Balance
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentTransaction/[controller]/[action]
        /// </remarks>
        /// <param name="studentId"></param>
        /// <returns></returns>
        Task<double?> GetBalanceAsync(int studentId);

        /// <summary>
        /// Transaction Overview
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentTransaction/[controller]/[action]
        /// </remarks>
        /// <param name="studentId"></param>
        /// <returns></returns>
        Task<List<DtoForTransactionOverview>> TransactionsOverviewAsync(int studentId);

        /// <summary>
        /// Student Transactions
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentTransaction/[controller]/[action]
        /// </remarks>
        /// <param name="studentId"></param>
        /// <param name="officeId"></param>
        /// <param name="requestType"></param>
        /// <returns></returns>
        Task<DtoForStudentTransaction> TransactionsAsync(int studentId, short officeId, RequestType requestType = RequestType.UI);
      
        /// <summary>
        /// Day Book Intimations
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentTransaction/[controller]/[action]
        /// </remarks>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <param name="officeId"></param>
        /// <returns></returns>
        Task<List<DtoForDayBook>> DayBookAsync(string? fromDate, string? toDate, short officeId);

        /// <summary>
        /// Intimations
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentTransaction/[controller]/[action]
        /// </remarks>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <param name="officeId"></param>
        /// <returns></returns>
        Task<List<DtoForDayBook>> IntimationsInfoAsync(string fromDate, string toDate, short officeId);

        /// <summary>
        /// Intimation Details
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentTransaction/[controller]/[action]
        /// </remarks>
        /// <param name="fromId"></param>
        /// <param name="toId"></param>
        /// <param name="intimationType"></param>
        /// <returns></returns>
        Task<DtoForIntimationInfo> GetTransactionDetailsAsync(int fromId, int toId, IntimationType intimationType, bool showDetails = false, int classId = 0, short officeId = 0);
        
        /// <summary>
        /// Update Re Print
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentTransaction/[controller]/[action]
        /// </remarks>
        /// <param name="rePrintUpdate"></param>
        /// <returns></returns>
        Task UpdateTransactionRePrintAsync(DtoForRePrintUpdate rePrintUpdate);

        /// <summary>
        /// Due List
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentTransaction/[controller]/[action]
        /// </remarks>
        /// <param name="yearId"></param>
        /// <param name="officeId"></param>
        /// <param name="classId"></param>
        /// <param name="sectionId"></param>
        /// <param name="groupId"></param>
        /// <param name="dueDate"></param>
        /// <returns></returns>
        Task<List<DtoForStudentDuesList>> GetDuesListAsync(short yearId, short officeId, short classId = 0, short sectionId = 0, short groupId = 0, string dueDate="");
        
        /// <summary>
        /// Not Admitted Bst Students
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentTransaction/[controller]/[action]
        /// </remarks>
        /// <param name="yearId"></param>
        /// <param name="officeId"></param>
        /// <param name="classId"></param>
        /// <param name="sectionId"></param>
        /// <param name="groupId"></param>
        /// <returns></returns>
        Task<List<DtoForStudentDuesList>> GetNotAdmittedStudentsAsync(short yearId, short officeId, short classId = 0, short sectionId = 0, short groupId = 0);
        
        /// <summary>
        /// Transactions
        /// </summary>
        /// <remarks>
        /// Route for client side : api/transaction/[controller]/[action]
        /// </remarks>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <param name="classId"></param>
        /// <param name="sectionId"></param>
        /// <returns></returns>
        Task<DtoForTransactions> GetStudentTransactionsAsync(string fromDate, string toDate, int classId, int sectionId, int officeId, int yearId);

        /// <summary>
        /// Student Scholarship
        /// </summary>
        /// <remarks>
        /// Route for client side : api/transaction/[controller]/[action]
        /// </remarks>
        /// <param name="yearId"></param>
        /// <param name="officeId"></param>
        /// <param name="classId"></param>
        /// <param name="sectionId"></param>
        /// <returns></returns>
        Task<DtoForStudentScholarshipWrapper> GetStudentScholarshipDetailsAsync(int yearId, int officeId, int classId, int sectionId);

        /// <summary>
        /// View MonthlyTransactions
        /// </summary>
        /// <remarks>
        /// Route for client side : api/transaction/[controller]/[action]
        /// </remarks>
        /// <param name="officeId"></param>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <returns></returns>
        Task<List<DtoForMaterializedViews>> GetMaterializedViewsAsync(int officeId, string fromDate, string toDate);

        /// <summary>
        /// Reverse Transaction
        /// </summary>
        /// <remarks>
        /// Route: api/transaction/transaction/reverse
        /// </remarks>
        /// <param name="invoiceReverse"></param>
        /// <returns></returns>
        Task<Response> ReverseTransactionAsync(DtoForInvoiceReverse invoiceReverse);

        /// <summary>
        /// Statement of Account
        /// </summary>
        /// <remarks>
        /// Route: api/transaction/transaction/statement
        /// </remarks>
        /// <param name="studentId"></param>
        /// <returns></returns>
        Task<List<DtoForStudentStatement>> GetStatementAsync(int studentId);

        /// <summary>
        /// Fee Payment Processs
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentTransaction/[controller]/[action]
        /// </remarks>
        /// <param name="feePaymentProcesssing"></param>
        /// <returns></returns>
        Task<FeePaymentResponse> FeePaymentProcessAsync(DtoForFeePaymentProcessing feePaymentProcesssing);

        /// <summary>
        /// Scholarship Summary
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentTransaction/[controller]/[action]
        /// </remarks>
        /// <param name="classId"></param>
        /// <param name="sectionId"></param>
        /// <returns></returns>
        Task<IEnumerable<DtoForScholarshipReport>> GenerateScholarshipSummaryAsync(short officeId, short yearId, short classId, int sectionId = 0);

        /// <summary>
        /// Student Discount report
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentTransaction/[controller]/[action]
        /// </remarks>
        /// <param name="studentId"></param>
        /// <returns></returns>
        Task<IEnumerable<DtoForStudentDiscountReport>> GetStudentDiscountReportAsync(int studentId);

        /// <summary>
        /// External Statement
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentTransaction/[controller]/[action]
        /// </remarks>
        /// <param name="filter"></param>
        /// <returns></returns>
        Task<IEnumerable<DtoForTransactionSummaryGrid>> GetExternalStatementAsync(TransactionSummaryGridFilter filter);

        /// <summary>
        /// Transaction
        /// </summary>
        /// <remarks>
        /// Route: api/studentTransaction/[controller]/[action]
        /// </remarks>
        /// <param name="transactionId"></param>
        /// <returns></returns>
        Task<IEnumerable<DtoforProductSales>> GetExternalStatementDetailsAsync(Guid transactionId);

        /// <summary>
        /// Advanced generated invoices
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentTransaction/[controller]/[action]
        /// </remarks>
        /// <param name="fiscalYearId"></param>
        /// <returns></returns>
        Task<IEnumerable<DtoForAdvanceGeneratedInvoices>> GetAdvanceGeneratedInvoicesAsync(int fiscalYearId);

        Task<DtoForTransactionProcessing> GetStudentTransactionDetailsAsync(short officeId, int masterId, IntimationType intimationType, int classId, bool showDetails, short? yearId);
    }
}
