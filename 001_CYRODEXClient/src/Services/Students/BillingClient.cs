/*
 * Sends the client's student billing calls to endpoints under scomsbilling. These cover account
 * and fee-rate setup, billed months, invoice generation and reprocessing, and payment updates. The
 * constructor stores one HttpClient and hands it, with the optional local storage, to
 * HttpClientHelper.SetTokenInHeader once, so every later request goes out through that same
 * client. Reads use GetFromJsonAsync or GetFromJsonOrAsync, and some of them turn 404 or 204 into
 * null or an empty result. Writes send JSON and deserialize the reply body case-insensitively
 * without checking the status. UpdateBilledMonthAsync rewrites the client's default headers, and
 * every call made afterwards on the same client shares that change.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.StudentTransaction;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.Students
{
    public class BillingClient : IBillingClient
    {
        /// <summary>
        /// Shared by every method of this instance, so a default header changed on it, as in
        /// UpdateBilledMonthAsync, stays in force for all later calls.
        /// </summary>
        private readonly HttpClient httpClient;
        /// <summary>
        /// Null when the caller omits it; it is used only by the constructor's call to
        /// HttpClientHelper and is never read again by the methods here.
        /// </summary>
        private readonly ILocalStorageService? localStorageService;
        public BillingClient(HttpClient httpClient , ILocalStorageService? localStorageService = null)
        {
            this.httpClient = httpClient;
            this.localStorageService = localStorageService;
            // Runs once per instance, before any method can send, so whatever it prepares is what
            // every request starts from until UpdateBilledMonthAsync clears the default headers.
            HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
        }

        /// <summary>
        /// Numbers go into the query as plain decimal text; for example, studentId 42 and classId 5
        /// give studentId=42&amp;classId=5. GetFromJsonAsync throws HttpRequestException on any
        /// non-success status, and nothing here turns that into an empty result.
        /// </summary>
        public async Task<List<DtoForStudentAccountSetup>?> AccountSetupAsync(int studentId, short classId, short yearId, short groupId, short shiftId, short officeId)
        {
            return await httpClient.GetFromJsonAsync<List<DtoForStudentAccountSetup>>($"scomsbilling/api/1/Setup/billsettings?studentId={studentId}&classId={classId}&yearId={yearId}&groupId={groupId}&shiftId={shiftId}&officeId={officeId}").ConfigureAwait(false);
        }

        /// <summary>
        /// The status is not checked: an error reply is deserialized exactly like a success reply.
        /// PropertyNameCaseInsensitive lets camelCase names bind to PascalCase properties. A body
        /// that is empty or not valid JSON makes JsonSerializer throw JsonException.
        /// </summary>
        public async Task<Response?> SubmitAccountSetupAsync(List<DtoForStudentAccountSetup> accountSetups)
        {
            var response = await httpClient.PostAsJsonAsync("/scomsbilling/api/1/Setup/submitsettings", accountSetups).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        /// <summary>
        /// Overload resolution picks this version for 3 or 4 arguments and the class-wide version
        /// below for exactly 5. When officeId is left out, it is sent as officeId=0.
        /// </summary>
        public async Task<List<DtoForUpCommingBilledMonth>?> GetUpCommingBilledMonthsAsync(int studentId, short yearId, short levelId, short officeId = 0)
        {
            return await httpClient.GetFromJsonAsync<List<DtoForUpCommingBilledMonth>>($"scomsbilling/api/1/Setup/upcommingbilledmonth?studentId={studentId}&yearId={yearId}&levelId={levelId}&officeId={officeId}").ConfigureAwait(false);
        }

        /// <summary>
        /// This one takes five shorts and has no student id, so it only runs when all five
        /// arguments are given; with four arguments, the student version above is chosen even if
        /// every value is a short.
        /// </summary>
        public async Task<List<DtoForUpCommingBilledMonth>?> GetUpCommingBilledMonthsAsync(short classId, short shiftId, short officeId, short groupId, short levelId)
        {
            return await httpClient.GetFromJsonAsync<List<DtoForUpCommingBilledMonth>>($"scomsbilling/api/1/Setup/upcommingbilledmonthforclass?classId={classId}&shiftId={shiftId}&officeId={officeId}&groupId={groupId}&levelId={levelId}").ConfigureAwait(false);
        }

        /// <summary>
        /// Posts one transaction to misinvoiceprocessing; the list overload below posts to
        /// misinvoicesprocessing, a path that differs by one letter.
        /// </summary>
        public async Task<Response?> MiscInvoiceAsync(DtoForTransactionProcessing transactionProcessing)
        {
            var response = await httpClient.PostAsJsonAsync("/scomsbilling/api/1/Invoice/misinvoiceprocessing", transactionProcessing).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        /// <summary>
        /// The whole list goes in one request body, and the reply is read the same way as the
        /// single-item version.
        /// </summary>
        public async Task<Response?> MiscInvoiceAsync(List<DtoForTransactionProcessing> transactionProcessings)
        {
            var response = await httpClient.PostAsJsonAsync("/scomsbilling/api/1/Invoice/misinvoicesprocessing", transactionProcessings).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public async Task<Response?> MonthlyInvoiceAsync(DtoForTransactionProcessing transactionProcessing)
        {
            var response = await httpClient.PostAsJsonAsync("/scomsbilling/api/1/Invoice/monthlyinvoiceprocessing", transactionProcessing).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        /// <summary>
        /// Sent as PUT rather than POST; the reply body is read without a status check, like the
        /// posts.
        /// </summary>
        public async Task<Response?> UpdateInvoiceAsync(DtoForTransactionProcessing transactionProcessing)
        {
            var response = await httpClient.PutAsJsonAsync("/scomsbilling/api/1/Invoice/updateinvoice", transactionProcessing).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public async Task<List<DtoForBulkInvocieRequests>?> GetBulkInvoiceRequestsAsync(short officeId, short year)
        {
            return await httpClient.GetFromJsonAsync<List<DtoForBulkInvocieRequests>>($"/scomsbilling/api/1/Invoice/bulkinvoicerequests?officeId={officeId}&year={year}").ConfigureAwait(false);
        }

        /// <summary>
        /// requestId is appended as it is, without escaping; a null value sends requestId= with an
        /// empty value.
        /// </summary>
        public async Task<List<DtoForBulkInvoiceRequestDetails>?> GetBulkInvoiceRequestDetailsAsync(string? requestId)
        {
            return await httpClient.GetFromJsonAsync<List<DtoForBulkInvoiceRequestDetails>>("scomsbilling/api/1/Invoice/bulkinvoicerequestdetails?requestId=" + requestId).ConfigureAwait(false);
        }

        /// <summary>
        /// Class-wide form of AccountSetupAsync: the same query without studentId, sent to
        /// billsettingsforclass.
        /// </summary>
        public async Task<List<DtoForStudentAccountSetup>?> AccountSetupForClassAsync(short classId, short yearId, short groupId, short shiftId, short officeId)
        {
            return await httpClient.GetFromJsonAsync<List<DtoForStudentAccountSetup>>($"scomsbilling/api/1/Setup/billsettingsforclass?classId={classId}&yearId={yearId}&groupId={groupId}&shiftId={shiftId}&officeId={officeId}").ConfigureAwait(false);
        }

        public async Task<Response?> BulkInvoiceAsync(DtoForTransactionProcessing invoiceProcessings, string tenantId)
        {
            var response = await httpClient.PostAsJsonAsync("/scomsbilling/api/1/Invoice/bulkinvoiceprocessing", invoiceProcessings).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public async Task<Response?> AddOrRemoveTransportationAsync(DtoForStudentBusRouteStop transportation)
        {
            var response = await httpClient.PostAsJsonAsync("/scomsbilling/api/1/Setup/addorremovetransportation", transportation).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }


        /// <summary>
        /// Posts the billed-month record; the reply is read as a Response with the status
        /// unchecked.
        /// </summary>
        public async Task<Response?> SetBilledMonthAsync(DtoForLastBilledMonth lastBilledMonth)
        {
            var response = await httpClient.PostAsJsonAsync("/scomsbilling/api/1/Setup/setbilledmonth", lastBilledMonth).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        /// <summary>
        /// Every fee rate in the list goes in a single request body.
        /// </summary>
        public async Task<Response?> SubmitFeeRateAsync(List<DtoForFeeRate> feeRates)
        {
            var response = await httpClient.PostAsJsonAsync("/scomsbilling/api/1/Rate/submitfeerate", feeRates).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public async Task<List<DtoForFeeRate>?> GetFeeRatesAsync(short groupId, short classId, short shiftId, short yearId, short officeId)
        {
            return await httpClient.GetFromJsonAsync<List<DtoForFeeRate>>($"scomsbilling/api/1/Rate/getfeerate?groupId={groupId}&classId={classId}&shiftId={shiftId}&yearId={yearId}&officeId={officeId}").ConfigureAwait(false);
        }

        /// <summary>
        /// Unlike GetBusStopsRateAsync, a 404 here yields an empty object rather than null.
        /// </summary>
        public async Task<DtoForStudentsBulkAccountSetup?> GetBulkStudentAccountSetupAsync(short yearId, short classId, short groupId, short sectionId, short shiftId, short officeId)
        {
            // This new, empty instance is what a 404 returns, so callers get an object with
            // default fields instead of null.
            var response = new DtoForStudentsBulkAccountSetup();
            try
            {
                // On success the placeholder is replaced; if the body is the JSON literal null,
                // the result becomes null, which the nullable return allows.
                response = await httpClient.GetFromJsonAsync<DtoForStudentsBulkAccountSetup>($"scomsbilling/api/1/Setup/bulkbillsettings?yearId={yearId}&classId={classId}&groupId={groupId}&sectionId={sectionId}&shiftId={shiftId}&officeId={officeId}").ConfigureAwait(false);

            }
            catch (HttpRequestException ex)
            {
                if (ex.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    return response;
                }
                // Every other status, and a failure with no status at all (StatusCode null, as for
                // a connection error), is rethrown with its original stack.
                throw;
            }
            return response;
        }

        public async Task<Response?> SubmitBulkStudentAccountSetupAsync(BatchRequestForStudentsAccountSetup batchStudentsAccountSetup)
        {
            try
            {
                // A non-success status does not throw here, because the body is deserialized
                // without a check. Only an HttpRequestException from the send itself reaches the
                // catch, which passes it on unchanged.
                var response = await httpClient.PostAsJsonAsync("/scomsbilling/api/1/Setup/submitbulksettings", batchStudentsAccountSetup).ConfigureAwait(false);
                var context = await response.Content.ReadAsStringAsync();
                return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

            }
            catch (HttpRequestException)
            {
                throw;
            }
        }

        /// <summary>
        /// A 404 gives null rather than an empty list, so callers must check for null before
        /// iterating.
        /// </summary>
        public async Task<List<DtoForFeeRate>?> GetBusStopsRateAsync(short yearId, short officeId)
        {
            try
            {
                return await httpClient.GetFromJsonAsync<List<DtoForFeeRate>>($"scomsbilling/api/1/Rate/getbusstopsrate?yearId={yearId}&officeId={officeId}").ConfigureAwait(false);

            }
            catch (HttpRequestException ex)
            {
                if (ex.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    return null;
                }
                throw;
            }
        }
        /// <summary>
        /// Bulk and individual reprocessing take the same DTO type and differ only in the path they
        /// post to.
        /// </summary>
        public async Task<Response?> ReProcessBulkInvoiceAsync(DtoForBulkInvoiceReProcess invoiceRequest)
        {
            var response = await httpClient.PostAsJsonAsync("/scomsbilling/api/1/Invoice/reprocessbulkinvoice", invoiceRequest).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }
        public async Task<Response?> ReProcessIndividualInvoiceAsync(DtoForBulkInvoiceReProcess invoiceRequest)
        {
            var response = await httpClient.PostAsJsonAsync("/scomsbilling/api/1/Invoice/reprocessindividualinvoice", invoiceRequest).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        /// <summary>
        /// The bool is interpolated through bool.ToString; for example, masterId 10, userId 3 and
        /// the default give masterId=10&amp;userId=3&amp;isInvoice=True. The reply is read from the
        /// DELETE response body like the other writes.
        /// </summary>
        public async Task<Response?> DeleteInvoiceAsync(int masterId, int userId, bool isInvoice = true)
        {
            var response = await httpClient.DeleteAsync($"/scomsbilling/api/1/Invoice/deleteinvoice?masterId={masterId}&userId={userId}&isInvoice={isInvoice}").ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        /// <summary>
        /// PUT to the PaymentProcessing controller rather than the Invoice or Setup controllers
        /// used elsewhere.
        /// </summary>
        public async Task<Response?> UpdateFeeReceivedAsync(DtoForFeeReceivedUpdate feeReceivedUpdate)
        {
            var response = await httpClient.PutAsJsonAsync("/scomsbilling/api/1/PaymentProcessing/updatefeepayment", feeReceivedUpdate).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public async Task<DtoForIncomeType?> GetIncomeTypeAsync(string tenantId, IncomeType incomeType)
        {
            try
            {
                // incomeType is written as the enum member's name, or as its number if the value
                // is not a defined member. The null passed here is the value GetFromJsonOrAsync
                // falls back to.
                return await httpClient.GetFromJsonOrAsync<DtoForIncomeType>($"scomsbilling/api/1/IncomeTypes/incometypebytype?incomeType={incomeType}", null).ConfigureAwait(false);

            }
            catch (HttpRequestException ex)
            {
                // A 204 is answered with null above, before the empty body is read; a 404 becomes
                // null here as well.
                if (ex.StatusCode == System.Net.HttpStatusCode.NotFound || ex.StatusCode == System.Net.HttpStatusCode.NoContent)
                {
                    return null;
                }
                throw;
            }
        }

        public async Task<Response?> ResetStudentsBilledMonthAsync(List<DtoForBilledMonthReset> billedMonthResets)
        {
            // All resets go in one request; the reply is read without a status check.
            var response = await httpClient.PostAsJsonAsync("/scomsbilling/api/1/Setup/resetstudentsbilledmonth", billedMonthResets).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public async Task<Response?> UpdateBilledMonthAsync(DtoForBilledMonth billedMonth)
        {
            // Clear removes every default header on the shared client, not just TenantID: anything
            // set earlier by the constructor's helper call or by other code is gone for this and
            // every later request on this instance.
            httpClient.DefaultRequestHeaders.Clear();
            // HttpHeaders.Add validates the value and can add a second value under the same name;
            // the Clear above keeps only this one.
            httpClient.DefaultRequestHeaders.Add("TenantID", billedMonth.TenantId);
            var response = await httpClient.PostAsJsonAsync("/scomsbilling/api/1/IndividualInvoice/updatebilledmonth", billedMonth).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public async Task<List<DtoForBilledMonthReset>?> GetStudentsLastBilledMonthAsync(short yearId, short classId, short sectionId)
        {
            try
            {
                // The fallback [] and the catch both yield an empty list for 404 and 204, so
                // callers get an empty list rather than null in those cases; other statuses are
                // rethrown unchanged.
                return await httpClient.GetFromJsonOrAsync<List<DtoForBilledMonthReset>>($"/scomsbilling/api/1/Setup/studentslastbilledmonth?yearId={yearId}&classId={classId}&sectionId={sectionId}", []).ConfigureAwait(false);

            }
            catch (HttpRequestException ex)
            {
                if (ex.StatusCode == System.Net.HttpStatusCode.NotFound || ex.StatusCode == System.Net.HttpStatusCode.NoContent)
                {
                    return [];
                }
                throw;
            }
        }

        public async Task<List<DtoForClassBilledMonth>?> GetClassesBilledMonthAsync(short levelId)
        {
            return await httpClient.GetFromJsonAsync<List<DtoForClassBilledMonth>>($"scomsbilling/api/1/Setup/classesbilledmonth?levelId={levelId}").ConfigureAwait(false);
        }

        /// <summary>
        /// The reply is read as InvoiceGenerationResponse rather than Response; the status is
        /// unchecked, and the catch only rethrows.
        /// </summary>
        public async Task<InvoiceGenerationResponse?> GenerateEstimateInvoiceAsync(DtoForTransactionProcessing transactionProcessing)
        {
            try
            {
                var response = await httpClient.PostAsJsonAsync("/scomsbilling/api/1/Invoice/generateestimatedinvoice", transactionProcessing).ConfigureAwait(false);
                var context = await response.Content.ReadAsStringAsync();
                return JsonSerializer.Deserialize<InvoiceGenerationResponse>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            }
            catch (HttpRequestException)
            {
                throw;
            }
        }

        /// <summary>
        /// The expression-bodied writes from here on go through PostAsync, which behaves the same
        /// as the inline post-and-read blocks above.
        /// </summary>
        public async Task<Response?> UpComingMonthForMiscBillInvoiceGenerateAsync(DtoForUpcomingMonthInvoice upcomingMonth) =>
            await PostAsync<Response>("/scomsbilling/api/1/Invoice/upcomingmonthformiscbillinvoicegenerate", upcomingMonth).ConfigureAwait(false);

        public async Task<Response?> MiscBillInsertAsync(DtoForTransactionProcessing transactionProcessing) =>
            await PostAsync<Response>("/scomsbilling/api/1/Invoice/miscbillinsert", transactionProcessing).ConfigureAwait(false);

        /// <summary>
        /// A misc bill kept as due, without receiving its amount.
        /// </summary>
        public async Task<Response?> MiscInsertWithoutReceiveAsync(DtoForTransactionProcessing transactionProcessing, int studentId, short yearId) =>
            await PostAsync<Response>($"/scomsbilling/api/1/Invoice/miscinsertwithoutreceive?studentId={studentId}&yearId={yearId}", transactionProcessing).ConfigureAwait(false);

        /// <summary>
        /// T is an enum here, so the reply body must be a JSON number; for example, a body of 1
        /// yields the member whose value is 1. A quoted name or null makes Deserialize throw
        /// JsonException.
        /// </summary>
        public async Task<EnumIndividualBillGenerate> GenerateIndividualBillAsync(DtoForTransactionProcessing transactionProcessing) =>
            await PostAsync<EnumIndividualBillGenerate>("/scomsbilling/api/1/Invoice/generateindividualbill", transactionProcessing).ConfigureAwait(false);

        public async Task<EnumIndividualBillGenerate> GenerateIndividualEstimatedBillAsync(DtoForTransactionProcessing transactionProcessing) =>
            await PostAsync<EnumIndividualBillGenerate>("/scomsbilling/api/1/Invoice/generateindividualestimatedbill", transactionProcessing).ConfigureAwait(false);

        /// <summary>
        /// The same enum rules as GenerateIndividualBillAsync apply, with EnumPaymentTransaction as
        /// the target.
        /// </summary>
        public async Task<EnumPaymentTransaction> PaymentBillInsertAsync(DtoForTransactionProcessing transactionProcessing) =>
            await PostAsync<EnumPaymentTransaction>("/scomsbilling/api/1/PaymentProcessing/paymentbillinsert", transactionProcessing).ConfigureAwait(false);

        /// <summary>
        /// Like the other write calls: the status is not checked and the body is read case-insensitively.
        /// </summary>
        private async Task<T?> PostAsync<T>(string path, object body)
        {
            var response = await httpClient.PostAsJsonAsync(path, body).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            // For a reference type T, a body of null returns null; for a value type T, the same
            // body throws JsonException.
            return JsonSerializer.Deserialize<T>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }
    }
}
