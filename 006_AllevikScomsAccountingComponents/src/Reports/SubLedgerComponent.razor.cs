/*
 * Loads an account sub-ledger in a fixed order: first the date range, then the list of sub-ledger
 * accounts for the current office, then the report for AccountId when one is set. Changing the
 * account reruns only the report fetch, reusing the dates read at start.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Shared.Accounting;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Helper;

namespace Allevik.Scoms.Accounting.Components.Reports;

/// <summary>
/// Sub-ledger statement of one account, opened from a row of the main ledger, trial balance,
/// profit and loss and balance sheet reports over the range those reports store.
/// </summary>
public partial class SubLedgerComponent : ComponentBase
{
    [Inject] public IReportClient ReportClient { get; set; } = default!;
    [Inject] public IVoucherClient VoucherClient { get; set; } = default!;
    [Inject] public ILocalStorageService LocalStorageService { get; set; } = default!;
    [Inject] public IToastService ToastService { get; set; } = default!;

    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string? ApplicationUrl { get; set; }
    [Parameter] public string? MenuUrl { get; set; }
    [Parameter] public int? AccountId { get; set; }
    [Parameter] public bool DisableAccountSelectionDropDown { get; set; }

    public List<SubLedgerDto> SubLedgers { get; set; } = [];
    public List<RepSubLedgerDto> SubLedgerReports { get; set; } = [];
    public string FromDate { get; set; } = string.Empty;
    public string ToDate { get; set; } = string.Empty;
    public bool ShowSpinner { get; set; }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            // When nothing is stored, the range falls back to
            // StringHelper.FirstDateOfCurrentMonthInNepali() as the start and today's date,
            // converted with ToNepaliDate, as the end.
            FromDate = await LocalStorageService.GetItemAsync<string>("acFromDate").ConfigureAwait(false) ?? StringHelper.FirstDateOfCurrentMonthInNepali().ToString();
            ToDate = await LocalStorageService.GetItemAsync<string>("acToDate").ConfigureAwait(false) ?? DateTime.Now.ToNepaliDate().ToString();
            SubLedgers = await VoucherClient.GetSubLedgerListAsync(0, ScomsConfig.VOfficeId).ConfigureAwait(false);
            // Must follow the date reads, since the report call passes FromDate and ToDate as they
            // stand.
            await GetSubLedgerReportsAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
        }
        finally
        {
            ShowSpinner = false;
        }
    }

    private async Task GetSubLedgerReportsAsync()
    {
        // Null, zero and negative ids all skip the call, leaving SubLedgerReports as it was; for
        // AccountId 5 the report for account 5 is fetched.
        if (AccountId is not > 0) return;
        SubLedgerReports = await ReportClient.GetSubLedgerReportsAsync(AccountId.Value, FromDate, ToDate, ScomsConfig.VOfficeId).ConfigureAwait(false);
    }

    private async Task OnAccountChangedAsync(int accountId)
    {
        // Only HTTP failures are caught here; other exceptions pass to the caller.
        try
        {
            AccountId = accountId;
            await GetSubLedgerReportsAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
    }
}
