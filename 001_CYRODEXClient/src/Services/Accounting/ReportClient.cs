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
            using var response = await httpClient.GetAsync($"accounting/api/1/Reports/trialbalance?fromDate={fromDate}&toDate={toDate}&officeId={officeId}&isOpening={isOpening}").ConfigureAwait(false);
            if (response.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                return new List<RepTrialBalanceDto>();
            }
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<List<RepTrialBalanceDto>>().ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                             ex.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return new List<RepTrialBalanceDto>();
        }
    }

    public async Task<List<RepBalancesheetDto>> GetBalanceSheetReportsAsync(string fromDate, string toDate, short officeId, bool isOpening)
    {
        try
        {
            using var response = await httpClient.GetAsync($"accounting/api/1/Reports/balancesheet?fromDate={fromDate}&toDate={toDate}&officeId={officeId}&isOpening={isOpening}").ConfigureAwait(false);
            if (response.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                return new List<RepBalancesheetDto>();
            }
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<List<RepBalancesheetDto>>().ConfigureAwait(false);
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
            using var response = await httpClient.GetAsync($"accounting/api/1/Reports/profitloss?fromDate={fromDate}&toDate={toDate}&officeId={officeId}&isOpening={isOpening}").ConfigureAwait(false);
            if (response.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                return new List<RepProfitLossDto>();
            }
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<List<RepProfitLossDto>>().ConfigureAwait(false);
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
            using var response = await httpClient.GetAsync($"accounting/api/1/Reports/mainledger?mainLedgerId={mainLedgerId}&fromDate={fromDate}&toDate={toDate}&officeId={officeId}&isOpening={isOpening}").ConfigureAwait(false);
            if (response.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                return new List<RepMainLedgerDto>();
            }
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<List<RepMainLedgerDto>>().ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                             ex.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return new List<RepMainLedgerDto>();
        }
    }

    public async Task<List<RepSubLedgerDto>> GetSubLedgerReportsAsync(int accountId, string fromDate, string toDate, int officeId, bool isOpening = false)
    {
        try
        {
            using var response = await httpClient.GetAsync($"accounting/api/1/Reports/subledger?accountId={accountId}&fromDate={fromDate}&toDate={toDate}&officeId={officeId}&isOpening={isOpening}").ConfigureAwait(false);
            if (response.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                return new List<RepSubLedgerDto>();
            }
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<List<RepSubLedgerDto>>().ConfigureAwait(false);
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
            using var response = await httpClient.GetAsync($"accounting/api/1/Reports/usertransactions?saveDate={saveDate}&userId={userId}&officeId={officeId}").ConfigureAwait(false);
            if (response.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                return new List<UserTransactionDto>();
            }
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<List<UserTransactionDto>>().ConfigureAwait(false);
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
            using var response = await httpClient.GetAsync($"accounting/api/1/Reports/dashboardfees?year={year}&officeId={officeId}").ConfigureAwait(false);
            if (response.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                return new List<DashboardFeesDto>();
            }
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<List<DashboardFeesDto>>().ConfigureAwait(false);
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
            using var response = await httpClient.GetAsync($"accounting/api/1/Reports/dashboardplbl?fiscalYearId={fiscalYearId}&officeId={officeId}").ConfigureAwait(false);
            if (response.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                return new List<DashboardPlBlDto>();
            }
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<List<DashboardPlBlDto>>().ConfigureAwait(false);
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
            using var response = await httpClient.GetAsync($"accounting/api/1/Reports/dashboardcb?fiscalYearId={fiscalYearId}&officeId={officeId}").ConfigureAwait(false);
            if (response.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                return new List<DashboardCbDto>();
            }
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<List<DashboardCbDto>>().ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                             ex.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return new List<DashboardCbDto>();
        }
    }
}
