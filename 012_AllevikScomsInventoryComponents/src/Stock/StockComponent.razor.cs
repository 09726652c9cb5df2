/*
 * Blazor code-behind that loads a stock summary for a Nepali date range, shows it in a grid and
 * exports what the grid shows. Initialization resolves the submenu, asks JavaScript for a page
 * size, then loads stocks through RefreshStocksAsync, which the date-change handlers also reuse
 * after updating FromDate or ToDate. Export methods read the columns and rows the grid currently
 * shows through the StockGridView reference. ShowSpinner is shared state that both initialization
 * and refresh set and clear.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Pos;
using Allevik.Scoms.Shared.Services;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.ScomsInventory;
using NepDate.Extensions;
using CYRODEX.Client.Interface.Auth;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;
namespace Allevik.Scoms.Inventory.Components.Stock;
public partial class StockComponent
{
    #region Parameters
    [Inject] public IExportService ExportService { get; set; } = default!;
    [Inject] public IStockClient StockClient { get; set; } = default!;
    [Inject] public IJSRuntime JsRuntime { get; set; } = default!;
    [Inject] public IToastService ToastService { get; set; } = default!;
    [Parameter] public Guid SubMenuId { get; set; } = default!;
    [Parameter] public string? ApplicationUrl { get; set; }
    [Parameter] public string? MenuUrl { get; set; }
    #endregion Parameters

    #region Variables
    public List<DtoForStockSummary>? Stocks { get; set; }
    public ScomsGridView<DtoForStockSummary> StockGridView { get; set; } = default!;
    public DtoForSubMenus? SubMenu { get; set; }
    public int PageSize { get; set; }
    public bool ShowSpinner { get; set; } = false;
    public string FromDate { get; set; } = StringHelper.FirstDateOfCurrentMonthInNepali().ToString();
    public string ToDate { get; set; } = DateTime.Now.ToNepaliDate().ToString();
    #endregion Variables

    #region Events
    protected override async Task OnInitializedAsync()
    {
        // Allows exactly one retry: the first HttpRequestException escaping the body sets both
        // flags, and a second one shows the error and breaks out.
        bool hasUnauthorizedRetry = false;
        bool retry = false;

        do
        {
            // Reset each pass so that success or any other exception type ends the loop.
            retry = false;
            try
            {
                ShowSpinner = true;

                SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);

                PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize");

                await RefreshStocksAsync();
            }
            catch (HttpRequestException ex)
            {
                if (hasUnauthorizedRetry)
                {
                    HandleException.HttpRequestException(ex, ToastService, null);
                    break;
                }
                retry = true;
                hasUnauthorizedRetry = true;
            }
            catch (Exception ex)
            {
                // Other exceptions leave retry false, so the loop ends after this toast.
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Runs before the loop condition is checked, and also on break, so the spinner is
                // cleared on every exit path.
                ShowSpinner = false;
            }
        } while (retry);
    }
    #endregion Events

    #region Methods

    private async Task RefreshStocksAsync()
    {
        try
        {
            ShowSpinner = true;

            // FromDate and ToDate are passed as the strings held in the properties, whether set by
            // the initializers or by a picker; the office id is cast to int for the client.
            Stocks = await StockClient.GetStockSummaryAsync(FromDate!, ToDate!, (int)ScomsConfig.OfficeId);

        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, null);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
            // Forces a re-render so the grid picks up the new Stocks list and the spinner
            // disappears, including when this method is awaited from event handlers.
            StateHasChanged();
        }
    }


    private async Task FromDateChangedAsync(string date)
    {
        FromDate = date;
        await RefreshStocksAsync();
    }

    private async Task ToDateChangedAsync(string date)
    {
        ToDate = date;
        await RefreshStocksAsync();
    }

    /// <summary>
    /// Both ends are set before a single reload, so a range change costs one request instead of
    /// two.
    /// </summary>
    private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
    {
        FromDate = dateRange.FromDate;
        ToDate = dateRange.ToDate;
        await RefreshStocksAsync();
    }

    private (List<string>? columns, List<object>? data) PrepareExportData()
    {
        // The null-conditionals yield nulls for both values when the grid reference is not yet
        // set.
        var columns = StockGridView?.GetVisibleColumns()?.Select(x => x.Heading).ToList();
        var data = StockGridView?.GetVisibleData();
        return (columns, data);
    }

    private async Task ExportToPdfAsync()
    {
        var (columns, data) = PrepareExportData();
        await ExportService.ExportToPdfAsync(columns!, data!);
    }

    private async Task ExportToExcelAsync()
    {
        var (columns, data) = PrepareExportData();
        // The file name embeds the range, for example Stocks_2081-01-01_2081-01-15 when those are
        // the date strings.
        await ExportService.ExportToExcelAsync(columns!, data!, $"Stocks_{FromDate}_{ToDate}");
    }

    private bool DisableExportBtn()
    {
        // Returns true (disabled) when the grid, its sorted source, or both are null, or when the
        // source is empty, so exporting needs at least one row.
        return StockGridView?.SortedDataSource?.Any() != true;
    }
    #endregion Methods
}
