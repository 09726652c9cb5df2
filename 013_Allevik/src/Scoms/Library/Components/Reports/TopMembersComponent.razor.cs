/*
 * Loads the top members for a Nepali date range, shows them as a grid or a graph, and exports them
 * to PDF or Excel. Changes to the date range, the top type and the custom count all lead to
 * RefreshTrendingBooksAsync. That method sends Top, FromDate and ToDate to the overview client and
 * stores the result in TopMembers. Both exports share PrepareExportGridData. A member's book flows
 * are fetched separately, using that member's id and parsed member type.
 */
using Microsoft.AspNetCore.Components;

using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms.Library;
using CYRODEX.Shared.Validation;
using CYRODEX.UI.Components.Interface;

using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.Dynamic;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using CYRODEX.Shared.Enum;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Library;

namespace Allevik.Scoms.Library.Components.Reports;
public partial class TopMembersComponent : DynamicMenuComponent
{
    [Inject] public ILibraryOverviewClient LibraryOverviewClient { get; set; }
    [Inject] public IExportService ExportService { get; set; }
    [Inject] new public IToastService ToastService { get; set; }
    [Inject] public IBookFlowClient BookFlowClient { get; set; }
    /// <summary>
    /// The range starts on the first day of the current Nepali month and ends today. Both dates are
    /// kept as strings and passed unchanged to every client call and to the export texts.
    /// </summary>
    private string FromDate { get; set; } = StringHelper.FirstDateOfCurrentMonthInNepali().ToString();
    private string ToDate { get; set; } = NepDate.NepaliDate.Now.ToString();
    private IEnumerable<DtoForTopMembers> TopMembers { get; set; }
    public TopType TopType { get; set; } = TopType.Top10;
    public ViewType ViewType { get; set; } = ViewType.Grid;
    private ScomsGridView<DtoForTopMembers> TopMembersGridView { get; set; }
    private bool ShowSpinner { get; set; }
    public string ChartTypeName { get; set; } = "bar";
    /// <summary>
    /// Top is the count sent to the server. TopTypeChangedAsync sets it from the enum's numeric
    /// value, and TopValueChangedAsync sets it directly to the user's number.
    /// </summary>
    public int Top { get; set; } = 10;
    public List<DtoForBookFlowDashboard> BookFlows { get; set; }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            await base.OnInitializedAsync().ConfigureAwait(false);
            // RefreshTrendingBooksAsync catches its own errors, so these handlers mostly cover
            // failures in base initialisation.
            await RefreshTrendingBooksAsync().ConfigureAwait(false);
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

    private async Task RefreshTrendingBooksAsync()
    {
        try
        {

            ShowSpinner = true;

            // If this call fails, TopMembers keeps its previous value, which is null on the first
            // load.
            TopMembers = await LibraryOverviewClient.GetTopMembersAsync(Top, FromDate, ToDate).ConfigureAwait(false);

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
            // The re-render goes through InvokeAsync because ConfigureAwait(false) may have
            // resumed this method off the renderer's context.
            InvokeAsync(StateHasChanged);
        }
    }

    private ExportDto<DtoForTopMembers> PrepareExportGridData()
    {
        var exportData = new ExportDto<DtoForTopMembers>();
        // Exports the grid's sorted data source, so rows leave in the order the user sorted them;
        // in Graph view, where the grid is not rendered, the current TopMembers.
        exportData.Data = ViewType == ViewType.Graph
            ? (TopMembers ?? Enumerable.Empty<DtoForTopMembers>()).ToList()
            : TopMembersGridView.SortedDataSource.ToList();
        exportData.Columns = TopMembersGridView.GetExportColumns();
        exportData.Note = $"Top {Top} Members ({FromDate} to {ToDate})";
        exportData.FileName = $"Top_Members_{FromDate}_{ToDate}";
        return exportData;
    }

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
    /// Export is disabled when the grid reference is null, its sorted data is null, or it has no
    /// rows.
    /// </summary>
    private bool DisableExportBtn() => TopMembersGridView?.SortedDataSource?.Any() != true;

    private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
    {
        FromDate = dateRange.FromDate;
        ToDate = dateRange.ToDate;

        await RefreshTrendingBooksAsync().ConfigureAwait(false);
    }

    private async Task TopTypeChangedAsync(TopType topType)
    {
        TopType = topType;
        // The cast uses the enum member's underlying integer as the requested count.
        Top = (int)TopType;
        // Custom stores the type but does not fetch. The fetch waits for TopValueChangedAsync to
        // supply the user's number.
        if (topType == TopType.Custom) return;
        await RefreshTrendingBooksAsync().ConfigureAwait(false);

    }

    private async Task<IEnumerable<DtoForBookFlowDashboard>> GetBookFlowsAsync(DtoForTopMembers topMember)
    {
        try
        {
            // Enum.Parse throws if the member type string names no MemberType. The general catch
            // then shows a toast and returns no rows.
            return await BookFlowClient.GetBookFlowsByMemberAsync(topMember.MemberId, Enum.Parse<MemberType>(topMember.MemberType), FromDate, ToDate).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
            // An empty collection lets the caller render nothing instead of handling an exception.
            return [];
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
            return [];
        }
    }

    private async Task TopValueChangedAsync(int top)
    {
        Top = top;
        await RefreshTrendingBooksAsync().ConfigureAwait(false);
    }

    private static string GetItemText(string item)
    {
        // The item must be a TopType member name, or Enum.Parse throws.
        var topType = (TopType)Enum.Parse(typeof(TopType), item);
        if (topType == TopType.Custom)
            return "Custom";
        // Non-custom items show the enum's description followed by " Members".
        return $"{((TopType)Enum.Parse(typeof(TopType), item)).GetDescription()} Members";
    }
}
