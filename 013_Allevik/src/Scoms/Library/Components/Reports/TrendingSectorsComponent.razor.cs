/*
 * Loads the top trending sectors for a Nepali-calendar date range and shows them as a grid or a
 * graph, with export to PDF or Excel. Initialization runs the base setup and then one fetch. After
 * that, every date-range or top-count change updates the shared FromDate, ToDate and Top values
 * and fetches again. HTTP failures go to a toast helper and any other exception shows its message
 * as a toast error.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Shared.Enum;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.Dynamic;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Library;
using Allevik.Scoms.Shared.Services;
using System.Net.Http;

namespace Allevik.Scoms.Library.Components.Reports;

public partial class TrendingSectorsComponent : DynamicMenuComponent
{
    [Inject]
    public ILibraryOverviewClient LibraryOverviewClient { get; set; } = default!;
    [Inject]
    public IExportService ExportService { get; set; } = default!;
    [Inject]
    public IToastService ToastService { get; set; } = default!;

    /// <summary>
    /// Null until the first fetch succeeds, and a failed fetch keeps the previous rows.
    /// </summary>
    private IEnumerable<CYRODEX.Shared.Scoms.Library.DtoForTrendingSectors> TrendingSectors { get; set; }
    /// <summary>
    /// Export reads its sorted rows and columns, and DisableExportBtn null-checks it before use.
    /// </summary>
    private ScomsGridView<CYRODEX.Shared.Scoms.Library.DtoForTrendingSectors> TrendingSectorsGridView { get; set; }
    /// <summary>
    /// Both OnInitializedAsync and RefreshTrendingSectorsAsync set this flag, and the refresh's
    /// finally clears it before the initializer's finally does.
    /// </summary>
    private bool ShowSpinner { get; set; }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            await base.OnInitializedAsync().ConfigureAwait(false);
            await RefreshTrendingSectorsAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException hre)
        {
            // This extension method reports the failed request through the toast service.
            hre.HttpRequestException(ToastService);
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

    private async Task RefreshTrendingSectorsAsync()
    {
        try
        {
            ShowSpinner = true;
            TrendingSectors = await LibraryOverviewClient.GetTopTrendingSectorsAsync(Top, FromDate, ToDate).ConfigureAwait(false);
        }
        catch (HttpRequestException hre)
        {
            hre.HttpRequestException(ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
            // The awaits above use ConfigureAwait(false), so this code may run off the renderer's
            // context; InvokeAsync moves the re-render back onto it, and the call is not awaited.
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Exports what the grid currently holds in its sorted order, so TrendingSectorsGridView must
    /// be set, which only happens in table view. In Graph view the rows are the current
    /// TrendingSectors, since the grid is no longer rendered.
    /// </summary>
    private ExportDto<CYRODEX.Shared.Scoms.Library.DtoForTrendingSectors> PrepareExportGridData() => new()
    {
        Data = ViewType == ViewType.Graph
            ? (TrendingSectors ?? Enumerable.Empty<CYRODEX.Shared.Scoms.Library.DtoForTrendingSectors>()).ToList()
            : TrendingSectorsGridView.SortedDataSource.ToList(),
        Columns = TrendingSectorsGridView.GetExportColumns(),
        Note = $@"Top {Top} Trending Sectors ({FromDate} to {ToDate})",
        FileName = $"Trending_Sectors_{FromDate}_{ToDate}"
    };

    private async Task ExportToPdfAsync()
    {
        var exportData = PrepareExportGridData();
        await ExportService.ExportToPdfAsync(exportData).ConfigureAwait(false);
    }

    private async Task ExportToExcelAsync()
    {
        var exportData = PrepareExportGridData();
        await ExportService.ExportToExcelAsync(exportData).ConfigureAwait(false);
    }

    /// <summary>
    /// The button stays disabled while the grid is null, its data is null or it has no rows.
    /// </summary>
    private bool DisableExportBtn() =>
        TrendingSectorsGridView?.SortedDataSource?.Any() != true;

    private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
    {
        FromDate = dateRange.FromDate;
        ToDate = dateRange.ToDate;
        await RefreshTrendingSectorsAsync().ConfigureAwait(false);
    }

    private async Task TopTypeChangedAsync(TopType topType)
    {
        TopType = topType;
        // Top takes the enum's numeric value even for Custom, but Custom skips the fetch and waits
        // for TopValueChangedAsync to supply a number.
        Top = (int)topType;
        if (TopType == TopType.Custom) return;
        await RefreshTrendingSectorsAsync().ConfigureAwait(false);
    }

    private async Task TopValueChangedAsync(int top)
    {
        Top = top;
        await RefreshTrendingSectorsAsync().ConfigureAwait(false);
    }

    private static string GetItemText(string item)
    {
        // Enum.Parse throws if item is not a TopType member name, so the picker must pass enum
        // names.
        var topType = (TopType)Enum.Parse(typeof(TopType), item);
        if (topType == TopType.Custom) return "Custom";
        // The label is the member's description followed by " Sectors"; Custom skips this and
        // reads just "Custom".
        return $"{EnumHelper.GetDescription((TopType)Enum.Parse(typeof(TopType), item))} Sectors";
    }

    /// <summary>
    /// This default and Top's default of 10 describe the same selection, so change them together.
    /// </summary>
    public TopType TopType { get; set; } = TopType.Top10;
    public ViewType ViewType { get; set; } = ViewType.Grid;
    public string ChartTypeName { get; set; } = "bar";
    public int Top { get; set; } = 10;
    /// <summary>
    /// Dates are held as strings and go to the client and the export file name unchanged; the range
    /// runs from the first day of the current Nepali month to today.
    /// </summary>
    private string FromDate { get; set; } = Shared.Helper.StringHelper.FirstDateOfCurrentMonthInNepali().ToString();
    private string ToDate { get; set; } = NepDate.NepaliDate.Now.ToString();
}
