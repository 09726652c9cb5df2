/*
 * A Blazor report component that lists book flows for a Nepali-calendar date range, from the first
 * day of the current month to today by default. On start it resolves the submenu, asks JavaScript
 * for a grid page size and loads the flows. Each date-picker handler updates the range bounds and
 * reloads. Exports take the grid's visible columns and rows. ShowSpinner is shared by loading
 * steps and is cleared after each one.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms.Library;
using CYRODEX.UI.Components.Interface;
using NepDate;
using NepDate.Extensions;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Library;
using Allevik.Scoms.Shared.Services;
using System.Net.Http;

namespace Allevik.Scoms.Library.Components.Reports;

public partial class BookFlowsComponent : ComponentBase
{

    [Inject] public IJSRuntime JsRuntime { get; set; } = default!;
    [Inject] public IBookFlowClient BookFlowClient { get; set; } = default!;
    [Inject] public IToastService ToastService { get; set; } = default!;
    [Inject] public IExportService ExportService { get; set; } = default!;

    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; } = default!;
    [Parameter] public string MenuUrl { get; set; } = default!;

    public List<DtoForBookFlowDashboard> BookFlows { get; set; } = default!;
    public ScomsGridView<DtoForBookFlowDashboard> BookIssueListGridView { get; set; } = default!;
    public DtoForSubMenus SubMenu { get; set; } = default!;

    /// <summary>
    /// Both bounds are Nepali-date strings and are passed to the client exactly as stored.
    /// </summary>
    public string FromDate { get; set; } = StringHelper.FirstDateOfCurrentMonthInNepali().ToString();
    public string ToDate { get; set; } = DateTime.Now.ToNepaliDate().ToString();

    public bool ShowSpinner { get; set; }
    public int PageSize { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // Allows one full repeat of initialization after the first HttpRequestException that
        // escapes the try block. A second one goes to HandleException and ends the loop. Any other
        // exception shows a toast and ends it without a retry.
        bool hasUnauthorizedRetry = false;
        bool retry;

        do
        {
            retry = false;

            try
            {
                ShowSpinner = true;
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

                // Page size comes from the JavaScript function calculatePageSize, so it depends on
                // the browser rather than a fixed value.
                PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
                await RefreshBookFlowsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                if (hasUnauthorizedRetry)
                {
                    HandleException.HttpRequestException(ex, ToastService);
                    break;
                }

                retry = true;
                hasUnauthorizedRetry = true;
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowSpinner = false;
            }
        }
        while (retry);
    }

    /// <summary>
    /// Errors from the client are shown as toasts and not rethrown, so BookFlows keeps its previous
    /// value when a load fails.
    /// </summary>
    private async Task RefreshBookFlowsAsync()
    {
        try
        {
            ShowSpinner = true;
            BookFlows = await BookFlowClient.GetBookFlowsAsync(FromDate, ToDate).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
            // Re-rendering goes through the component's dispatcher, because after
            // ConfigureAwait(false) this code may be running off the renderer's context.
            InvokeAsync(StateHasChanged);
        }
    }

    private async Task OnFromDateSelectAsync(string fromDate)
    {
        FromDate = fromDate;
        await RefreshBookFlowsAsync().ConfigureAwait(false);
    }

    private async Task OnToDateSelectAsync(string toDate)
    {
        ToDate = toDate;
        await RefreshBookFlowsAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Export mirrors what the grid shows: headings of visible columns and the visible rows. If the
    /// grid reference is unset, both parts are null.
    /// </summary>
    private (List<string> columns, List<object> data) PrepareExportData()
    {
        var columns = BookIssueListGridView?.GetVisibleColumns()?.Select(x => x.Heading).ToList();
        var data = BookIssueListGridView?.GetVisibleData();

        return (columns, data);
    }

    private async Task ExportToPdfAsync()
    {
        var (columns, data) = PrepareExportData();
        await ExportService.ExportToPdfAsync(columns, data).ConfigureAwait(false);
    }

    private async Task ExportToExcelAsync()
    {
        var (columns, data) = PrepareExportData();
        // The Excel file name ends with today's Nepali date.
        await ExportService.ExportToExcelAsync(columns, data, $"BookFlowReports_{DateTime.Now.ToNepaliDate()}").ConfigureAwait(false);
    }

    /// <summary>
    /// Returns true when the grid, its sorted source, or its rows are missing. With three sorted
    /// rows, Any() is true, so the button is enabled.
    /// </summary>
    private bool DisableExportBtn()
    {
        return !(BookIssueListGridView?.SortedDataSource?.Any() == true);
    }


    /// <summary>
    /// Both bounds are set before a single reload, whereas the single-date handlers reload once per
    /// change.
    /// </summary>
    private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
    {
        FromDate = dateRange.FromDate;
        ToDate = dateRange.ToDate;
        await RefreshBookFlowsAsync().ConfigureAwait(false);
    }
}
