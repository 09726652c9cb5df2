/*
 * Client for the scomsbilling Transactions endpoints: student ledgers, balances, day books, dues
 * and statements, scholarship and discount reports, reversals and fee payments. Reads build a
 * query string from their arguments and call either GetFromJsonAsync or the GetFromJsonOrAsync
 * helper; writes post or put JSON. Failure handling differs from method to method. Some throw on
 * any error status, some map 404 and 204 to an empty list or null, and the day book swallows every
 * exception, so check which contract a method follows before changing its callers. The constructor
 * runs HttpClientHelper.SetTokenInHeader once before any call.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.StudentTransaction;
using CYRODEX.Shared.Trade.Dtos.Products.Reports;
using CYRODEX.Shared.Trade.Dtos.Products.Sales;
using CYRODEX.Shared.Trade.Pms;

namespace CYRODEX.Client.Services.Students
{
    public class TransactionClient : ITransactionClient
    {
        /// <summary>
        /// Required, because the constructor rejects null, so every method can use it without a
        /// check.
        /// </summary>
        private readonly HttpClient httpClient;
        private readonly ILocalStorageService localStorageService;

        public TransactionClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
        {
            // Unlike the sibling clients, a null HttpClient fails here at construction with an
            // ArgumentNullException that names the parameter.
            this.httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
            this.localStorageService = localStorageService;

            HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
        }

        public async Task<DtoForStudentTransaction> TransactionsAsync(int studentId, short officeId, RequestType requestType=RequestType.Admitted)
        {
            // requestType is written by its enum name, so the default sends requestType=Admitted.
            return await httpClient.GetFromJsonAsync<DtoForStudentTransaction>($"scomsbilling/api/1/Transactions/transactions?studentId={studentId}&officeId={officeId}&requestType={requestType}").ConfigureAwait(false);
        }

        public async Task<List<DtoForTransactionOverview>> TransactionsOverviewAsync(int studentId)
        {
            // Returns the overview rows for one student; an error status throws, because nothing
            // here catches it.
            return await httpClient.GetFromJsonAsync<List<DtoForTransactionOverview>>($"scomsbilling/api/1/Transactions/transactionoverview?studentId={studentId}").ConfigureAwait(false);
        }
        
        public async Task<double?> GetBalanceAsync(int studentId)
        {
            // The result is typed as double?, so a JSON null body comes back as null rather than
            // zero, and callers must handle that case.
            return await httpClient.GetFromJsonAsync<double?>($"scomsbilling/api/1/Transactions/getduebalance?studentId={studentId}").ConfigureAwait(false);
        }

        public async Task<List<DtoForDayBook>> DayBookAsync(string fromDate, string toDate, short officeId)
        {
            try
            {
                // The date strings are passed into the query unchanged.
                return await httpClient.GetFromJsonAsync<List<DtoForDayBook>>($"scomsbilling/api/1/transactions/daybook?fromDate={fromDate}&toDate={toDate}&officeId={officeId}").ConfigureAwait(false);
            }
            catch (Exception)
            {
                
                // Every exception is caught, including network, timeout, status and JSON errors,
                // so null here can mean a failure of any kind and not just missing data.
                return null;
            }
           
        }

        public async Task<List<DtoForDayBook>> IntimationsInfoAsync(string fromDate, string toDate, short officeId)
        {
            // Uses the same query shape as the day book but a different route, and has no catch,
            // so any error status or parse failure reaches the caller.
            return await httpClient.GetFromJsonAsync<List<DtoForDayBook>>($"scomsbilling/api/1/transactions/intimationdaybook?fromDate={fromDate}&toDate={toDate}&officeId={officeId}").ConfigureAwait(false);
        }

        public async Task<DtoForIntimationInfo> GetTransactionDetailsAsync(int fromId, int toId, IntimationType intimationType, bool showDetails = false, int classId = 0, short officeId=0)
        {
            // Optional values are still sent, so the defaults produce
            // showDetails=False&classId=0&officeId=0; a bool interpolates as True or False.
            return await httpClient.GetFromJsonAsync<DtoForIntimationInfo>($"scomsbilling/api/1/Transactions/transactiondetail?fromId={fromId}&toId={toId}&intimationType={intimationType}&showDetails={showDetails}&classId={classId}&officeId={officeId}").ConfigureAwait(false);
        }

        public async Task UpdateTransactionRePrintAsync(DtoForRePrintUpdate rePrintUpdate)
        {
            // The response is not read, so a failed status does not reach the caller.
            await httpClient.PutAsJsonAsync("scomsbilling/api/1/Transactions/reprintupdate", rePrintUpdate).ConfigureAwait(false);
        }

        public async Task<List<DtoForStudentDuesList>> GetDuesListAsync(short yearId, short officeId, short classId=0, short sectionId=0, short groupId=0, string dueDate="")
        {
            try
            {
                // dueDate defaults to an empty string, which sends dueDate= with no value, and the
                // zero defaults send classId=0, sectionId=0 and groupId=0.
                return await httpClient.GetFromJsonOrAsync<List<DtoForStudentDuesList>>($"scomsbilling/api/1/Transactions/dueslist?yearId={yearId}&officeId={officeId}&classId={classId}&sectionId={sectionId}&groupId={groupId}&dueDate={dueDate}", new List<DtoForStudentDuesList>()).ConfigureAwait(false);
            }
            catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound || ex.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                // App - 404, API - 204, both resolve to empty list
                return new List<DtoForStudentDuesList>();
            }
        }
        public async Task<List<DtoForStudentDuesList>> GetNotAdmittedStudentsAsync(short yearId, short officeId, short classId = 0, short sectionId=0, short groupId = 0)
        {
            try
            {
                // Takes the same filters as GetDuesListAsync but no due date; a 404 or 204 caught
                // below becomes a new empty list.
                return await httpClient.GetFromJsonOrAsync<List<DtoForStudentDuesList>>($"scomsbilling/api/1/Transactions/notadmittedstudents?yearId={yearId}&officeId={officeId}&classId={classId}&sectionId={sectionId}&groupId={groupId}", new List<DtoForStudentDuesList>()).ConfigureAwait(false);

            }
            catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound || ex.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                // App - 404, API - 204, both resolve to empty list
                return new List<DtoForStudentDuesList>();
            }
        }

        public async Task<DtoForTransactions> GetStudentTransactionsAsync(string fromDate, string toDate, int classId, int sectionId, int officeId, int yearId)
        {
            try
            {
                // Here the catch returns null for a 404 or 204 rather than an empty object, so
                // callers must null-check the result before reading it.
                return await httpClient.GetFromJsonOrAsync<DtoForTransactions>($"scomsbilling/api/1/transactions/getstudentransactions?fromDate={fromDate}&toDate={toDate}&classId={classId}&sectionId={sectionId}&officeId={officeId}&yearId={yearId}", null).ConfigureAwait(false);
            }
            catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                                  ex.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                return null;
            }
        }

        public async Task<DtoForStudentScholarshipWrapper> GetStudentScholarshipDetailsAsync(int yearId, int officeId,int classId, int sectionId)
        {
            try
            {
                // All four ids are required here, with no zero defaults as in the dues methods.
                return await httpClient.GetFromJsonOrAsync<DtoForStudentScholarshipWrapper>($"scomsbilling/api/1/transactions/getscholarshipdetail?yearId={yearId}&officeId={officeId}&classId={classId}&sectionId={sectionId}", null).ConfigureAwait(false);
            }
            catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                                  ex.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                return null;
            }
        }

        public async Task<List<DtoForMaterializedViews>> GetMaterializedViewsAsync(int officeId,string fromDate,string toDate)
        {
            try
            {
                // Like the two methods above, a 404 or 204 ends in null rather than an empty list,
                // even though the result type is a list.
                return await httpClient.GetFromJsonOrAsync<List<DtoForMaterializedViews>>($"scomsbilling/api/1/transactions/getmaterializedviews?officeId={officeId}&fromDate={fromDate}&toDate={toDate}", null).ConfigureAwait(false);
            }
            catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                                  ex.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                return null;
            }
        }

        public async Task<Response> ReverseTransactionAsync(DtoForInvoiceReverse invoiceReverse)
        {
            // Sent with POST; the body is parsed into a Response without checking the status, so
            // an error payload is read with the same case-insensitive options.
            var response = await httpClient.PostAsJsonAsync("/scomsbilling/api/1/transactions/reversetransaction", invoiceReverse).ConfigureAwait(false);
            string context = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions{PropertyNameCaseInsensitive = true});
        }

        public async Task<List<DtoForStudentStatement>> GetStatementAsync(int studentId)
        {
            try
            {
                // Each call builds its own empty list for the 404 and 204 case, so a caller may
                // add to the result without touching shared state.
                return await httpClient.GetFromJsonOrAsync<List<DtoForStudentStatement>>($"scomsbilling/api/1/Transactions/getstatement?studentId={studentId}", new List<DtoForStudentStatement>()).ConfigureAwait(false);

            }
            catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound || ex.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                // App - 404, API - 204, both resolve to empty list
                return new List<DtoForStudentStatement>();
            }
        }

        public async Task<IEnumerable<DtoForScholarshipReport>> GenerateScholarshipSummaryAsync(short officeId, short yearId, short classId, int sectionId = 0)
        {
            // sectionId defaults to 0 and is always sent; no errors are caught, so a 404 throws
            // HttpRequestException.
            return await httpClient.GetFromJsonAsync<IEnumerable<DtoForScholarshipReport>>($"scomsbilling/api/1/Transactions/scholarshipsummary?officeId={officeId}&yearId={yearId}&classId={classId}&sectionId={sectionId}").ConfigureAwait(false);
        }

        public async Task<IEnumerable<DtoForStudentDiscountReport>> GetStudentDiscountReportAsync(int studentId)
        {
            return await httpClient.GetFromJsonAsync<IEnumerable<DtoForStudentDiscountReport>>($"scomsbilling/api/1/Transactions/studentdiscountreport?studentId={studentId}").ConfigureAwait(false);
        }

        public async Task<IEnumerable<DtoForTransactionSummaryGrid>> GetExternalStatementAsync(TransactionSummaryGridFilter filter)
        {
            // The filter goes in a POST body rather than the query, and the reply is parsed as a
            // sequence whatever the status.
            var response = await httpClient.PostAsJsonAsync("scomsbilling/api/1/Transactions/externalstatement",filter).ConfigureAwait(false);
            string context = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<IEnumerable<DtoForTransactionSummaryGrid>>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public async Task<IEnumerable<DtoforProductSales>> GetExternalStatementDetailsAsync(Guid transactionId)
        {
            // A Guid interpolates in its default hyphenated 36-character form.
            return await httpClient.GetFromJsonAsync<IEnumerable<DtoforProductSales>>($"scomsbilling/api/1/Transactions/externalstatementdetails?transactionId={transactionId}").ConfigureAwait(false);
        }

        public async Task<IEnumerable<DtoForAdvanceGeneratedInvoices>> GetAdvanceGeneratedInvoicesAsync(int fiscalYearId)
        {
            return await httpClient.GetFromJsonAsync<IEnumerable<DtoForAdvanceGeneratedInvoices>>($"scomsbilling/api/1/Transactions/advanceGeneratedInvoices?fiscalYearId={fiscalYearId}").ConfigureAwait(false);
        }

        public async Task<FeePaymentResponse> FeePaymentProcessAsync(DtoForFeePaymentProcessing feePaymentProcesssing)
        {
            // The reply is parsed into a FeePaymentResponse rather than the shared Response type,
            // and the status code is not checked before parsing.
            var response = await httpClient.PostAsJsonAsync("scomsbilling/api/1/Transactions/feepaymentprocess", feePaymentProcesssing).ConfigureAwait(false);
            string context = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<FeePaymentResponse>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        /// <summary>
        /// One bill or receipt of a student, for the edit dialogs.
        /// </summary>
        public async Task<DtoForTransactionProcessing> GetStudentTransactionDetailsAsync(short officeId, int masterId, IntimationType intimationType, int classId, bool showDetails, short? yearId) =>
            await httpClient.GetFromJsonAsync<DtoForTransactionProcessing>($"scomsbilling/api/1/Transactions/studenttransactiondetails?officeId={officeId}&masterId={masterId}&intimationType={intimationType}&classId={classId}&showDetails={showDetails}&yearId={yearId}").ConfigureAwait(false);
    }
}
