/*
 * Loads student deposit summaries into a grid report and exports that grid to PDF or Excel. On
 * initialization the component runs the base menu setup, then RefreshDepositsAsync fetches the
 * summaries from the deposit client into Deposits. Both steps turn HTTP failures and other
 * exceptions into toast messages instead of letting them escape, and clear ShowSpinner when done.
 * The export methods read the bound grid's sorted rows, so they need the grid to be rendered
 * first.
 */
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Scoms.StudentTransaction;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Dynamic;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using Microsoft.AspNetCore.Components;
using CYRODEX.UI.Components.Interface;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.Reports;

public partial class StudentDepositReportComponent : DynamicMenuComponent
{
    [Inject]
    public IStudentDepositClient StudentDepositClient { get; set; }

    [Inject]
    public ITransactionClient TransactionClient { get; set; }

    [Inject]
    public IExportService ExportService { get; set; }
    [Inject]
    public IToastService ToastService { get; set; }
    [Inject]
    public IMasterDataService MasterDataService { get; set; }

    /// <summary>
    /// Set only by RefreshDepositsAsync; it stays null if the fetch throws.
    /// </summary>
    private IEnumerable<DtoForStudentDepositSummery> Deposits { get; set; }
    /// <summary>
    /// Exports read this grid's SortedDataSource rather than Deposits, so the files follow the row
    /// order currently shown in the grid.
    /// </summary>
    private ScomsGridView<DtoForStudentDepositSummery> DepositsGridView { get; set; }

    private bool ShowSpinner { get; set; } = false;

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            // The base menu setup completes before the deposits are requested.
            await base.OnInitializedAsync().ConfigureAwait(false);
            await RefreshDepositsAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException httpRequestException) { HandleException.HttpRequestException(httpRequestException, ToastService); }
        catch (Exception ex) { ToastService.ShowError(ex.Message); }
        finally
        {
            ShowSpinner = false;
        }
    }

    private async Task RefreshDepositsAsync()
    {
        try
        {
            ShowSpinner = true;
            Deposits = await StudentDepositClient.GetDepositSummaryAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException httpRequestException)
        { HandleException.HttpRequestException(httpRequestException, ToastService); }
        catch (Exception ex)
        { ToastService.ShowError(ex.Message); }
        finally
        {
            ShowSpinner = false;
            // ConfigureAwait(false) may resume on another thread, so the re-render is dispatched
            // through InvokeAsync.
            InvokeAsync(StateHasChanged);
        }
    }

    private ExportDto<DtoForStudentDepositSummery> PrepareExportGridData()
    {
        // Both export formats share this payload, with the same title and file name.
        return new ExportDto<DtoForStudentDepositSummery>
        {
            Data = DepositsGridView.SortedDataSource.ToList(),
            Columns = DepositsGridView.GetExportColumns(),
            Note = "Student Deposit Report",
            FileName = "StudentDepositReport"
        };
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
    /// The button is disabled when the grid is not yet bound, its sorted source is null, or it has
    /// no rows; `!= true` treats a null result as disabled.
    /// </summary>
    private bool DisableExportBtn() => DepositsGridView?.SortedDataSource?.Any() != true;
}
