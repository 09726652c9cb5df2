/*
 * Fetches accounting reports and dashboard series from the accounting API. Every method builds a
 * query string from its arguments and calls GetFromJsonOrAsync with an empty list as the 204
 * answer. It also catches a 404 and returns an empty list, so callers get a list rather than null
 * in both cases. Any other failed status, and any malformed JSON, still reaches the caller as an
 * exception. Dates are strings inserted as given, and bools print as True or False.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Shared.Accounting;
using System.Net.Http.Json;

namespace CYRODEX.Client.Services.Accounting;

public class ReportClient : IReportClient
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService localStorageService;

    public ReportClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
    }

    public async Task<List<RepTrialBalanceDto>> GetTrialBalanceReportsAsync(string fromDate, string toDate, short officeId, bool isOpening)
    {
        try
        {
            // With officeId 3 and isOpening true, the query ends "&officeId=3&isOpening=True",
            // because bool interpolation yields True or False.
            return await httpClient.GetFromJsonOrAsync<List<RepTrialBalanceDto>>($"accounting/api/1/Reports/trialbalance?fromDate={fromDate}&toDate={toDate}&officeId={officeId}&isOpening={isOpening}", new List<RepTrialBalanceDto>()).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                             ex.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            // A 404 lands here and yields a fresh empty list, matching the 204 answer from
            // GetFromJsonOrAsync.
            return new List<RepTrialBalanceDto>();
        }
    }

    public async Task<List<RepBalancesheetDto>> GetBalanceSheetReportsAsync(string fromDate, string toDate, short officeId, bool isOpening)
    {
        try
        {
            // Same parameters and fallback as the trial balance; only the endpoint differs.
            return await httpClient.GetFromJsonOrAsync<List<RepBalancesheetDto>>($"accounting/api/1/Reports/balancesheet?fromDate={fromDate}&toDate={toDate}&officeId={officeId}&isOpening={isOpening}", new List<RepBalancesheetDto>()).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                             ex.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return new List<RepBalancesheetDto>();
        }
    }

    public async Task<List<RepProfitLossDto>> GetBProfitLossReportsAsync(string fromDate, string toDate, short officeId, bool isOpening)
    {
        try
        {
            // Same parameters again, sent to the profitloss endpoint.
            return await httpClient.GetFromJsonOrAsync<List<RepProfitLossDto>>($"accounting/api/1/Reports/profitloss?fromDate={fromDate}&toDate={toDate}&officeId={officeId}&isOpening={isOpening}", new List<RepProfitLossDto>()).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                             ex.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return new List<RepProfitLossDto>();
        }
    }

    public async Task<List<RepMainLedgerDto>> GetMainLedgerReportsAsync(int mainLedgerId, string fromDate, string toDate, short officeId, bool isOpening)
    {
        try
        {
            // Adds mainLedgerId ahead of the date range, office and isOpening parameters shared
            // with the summary reports.
            return await httpClient.GetFromJsonOrAsync<List<RepMainLedgerDto>>($"accounting/api/1/Reports/mainledger?mainLedgerId={mainLedgerId}&fromDate={fromDate}&toDate={toDate}&officeId={officeId}&isOpening={isOpening}", new List<RepMainLedgerDto>()).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                             ex.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return new List<RepMainLedgerDto>();
        }
    }

    /// <summary>
    /// officeId is an int here rather than a short, and isOpening defaults to false, which sends
    /// isOpening=False when omitted.
    /// </summary>
    public async Task<List<RepSubLedgerDto>> GetSubLedgerReportsAsync(int accountId, string fromDate, string toDate, int officeId, bool isOpening = false)
    {
        try
        {
            return await httpClient.GetFromJsonOrAsync<List<RepSubLedgerDto>>($"accounting/api/1/Reports/subledger?accountId={accountId}&fromDate={fromDate}&toDate={toDate}&officeId={officeId}&isOpening={isOpening}", new List<RepSubLedgerDto>()).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                             ex.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return new List<RepSubLedgerDto>();
        }
    }

    public async Task<List<UserTransactionDto>> GetUserTransactionAsync(string saveDate, int userId, short officeId)
    {
        try
        {
            // Filters by a single saveDate string and a user id instead of a range, and sends no
            // isOpening flag.
            return await httpClient.GetFromJsonOrAsync<List<UserTransactionDto>>($"accounting/api/1/Reports/usertransactions?saveDate={saveDate}&userId={userId}&officeId={officeId}", new List<UserTransactionDto>()).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                             ex.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return new List<UserTransactionDto>();
        }
    }

    public async Task<List<DashboardFeesDto>> GetDashboardFeesAsync(int year, int officeId)
    {
        try
        {
            // Takes a year number, while the two dashboard calls below take a fiscal-year id.
            return await httpClient.GetFromJsonOrAsync<List<DashboardFeesDto>>($"accounting/api/1/Reports/dashboardfees?year={year}&officeId={officeId}", new List<DashboardFeesDto>()).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                             ex.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return new List<DashboardFeesDto>();
        }
    }

    public async Task<List<DashboardPlBlDto>> GetDashboardPlBlAsync(int fiscalYearId, int officeId)
    {
        try
        {
            // Both remaining dashboard calls send only fiscalYearId and officeId and share the
            // empty-list fallback.
            return await httpClient.GetFromJsonOrAsync<List<DashboardPlBlDto>>($"accounting/api/1/Reports/dashboardplbl?fiscalYearId={fiscalYearId}&officeId={officeId}", new List<DashboardPlBlDto>()).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                             ex.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return new List<DashboardPlBlDto>();
        }
    }

    public async Task<List<DashboardCbDto>> GetDashboardCbAsync(int fiscalYearId, int officeId)
    {
        try
        {
            // A new list is built on every call, so callers may change the result without
            // affecting later calls.
            return await httpClient.GetFromJsonOrAsync<List<DashboardCbDto>>($"accounting/api/1/Reports/dashboardcb?fiscalYearId={fiscalYearId}&officeId={officeId}", new List<DashboardCbDto>()).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                             ex.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return new List<DashboardCbDto>();
        }
    }
}
