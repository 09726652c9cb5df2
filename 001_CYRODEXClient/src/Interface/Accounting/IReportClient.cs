/*
 * Contract for accounting reports and dashboard figures, each filtered by office and by either a
 * date range or a fiscal year. Date arguments are strings that ReportClient passes through
 * unchanged.
 */
using CYRODEX.Shared.Accounting;

namespace CYRODEX.Client.Interface.Accounting;

public interface IReportClient
{
    Task<List<RepTrialBalanceDto>> GetTrialBalanceReportsAsync(string fromDate, string toDate, short officeId, bool isOpening);
    Task<List<RepBalancesheetDto>> GetBalanceSheetReportsAsync(string fromDate, string toDate, short officeId, bool isOpening);
    Task<List<RepProfitLossDto>> GetBProfitLossReportsAsync(string fromDate, string toDate, short officeId, bool isOpening);
    Task<List<RepMainLedgerDto>> GetMainLedgerReportsAsync(int mainLedgerId, string fromDate, string toDate, short officeId, bool isOpening);
    /// <summary>
    /// isOpening defaults to false only on the sub-ledger report, so it is the one call that may
    /// omit it.
    /// </summary>
    Task<List<RepSubLedgerDto>> GetSubLedgerReportsAsync(int accountId, string fromDate, string toDate, int officeId, bool isOpening = false);
    Task<List<UserTransactionDto>> GetUserTransactionAsync(string saveDate, int userId, short officeId);
    Task<List<DashboardFeesDto>> GetDashboardFeesAsync(int year, int officeId);
    Task<List<DashboardPlBlDto>> GetDashboardPlBlAsync(int fiscalYearId, int officeId);
    Task<List<DashboardCbDto>> GetDashboardCbAsync(int fiscalYearId, int officeId);
}
