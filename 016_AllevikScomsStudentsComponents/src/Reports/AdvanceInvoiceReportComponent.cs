/*
 * Shows advance generated invoices for one fiscal year in a paged, searchable grid that can be
 * exported to PDF or Excel. On initialization it loads the fiscal year list, selects the
 * configured fiscal year and fetches that year's invoices through the transaction client. Picking
 * another year in the dropdown stores the new id and fetches again. The render tree is built by
 * hand: a header card with submenu action buttons, the year dropdown and a search box, followed by
 * either a spinner or the grid. Search, export and the export-button check all act on the grid
 * instance captured when it renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components.Rendering;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Components.Dynamic;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using CYRODEX.Shared.Scoms.StudentTransaction;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.Reports;

public class AdvanceInvoiceReportComponent : DynamicMenuComponent
{
    [Inject]
    public ITransactionClient TransactionClient { get; set; } = default!;
    [Inject]
    public IExportService ExportService { get; set; } = default!;
    [Inject]
    public IToastService ToastService { get; set; } = default!;
    [Inject]
    public IMasterDataService MasterDataService { get; set; } = default!;

    /// <summary>
    /// Null until a fetch succeeds; a failed fetch leaves the previous rows in place.
    /// </summary>
    private IEnumerable<DtoForAdvanceGeneratedInvoices>? AdvanceGeneratedInvoices { get; set; }
    /// <summary>
    /// Null until the grid has rendered once, and then set by the reference capture in
    /// BuildRenderTree.
    /// </summary>
    private ScomsGridView<DtoForAdvanceGeneratedInvoices>? AdvanceGeneratedInvoicesGridView { get; set; }

    private List<DtoForFiscalYear>? FiscalYears { get; set; }
    /// <summary>
    /// Decides whether BuildRenderTree emits the spinner or the grid.
    /// </summary>
    private bool ShowSpinner { get; set; } = false;

    /// <summary>
    /// Passed to the invoice fetch and bound to the dropdown's SelectedValue.
    /// </summary>
    public int FiscalYearId { get; set; } = 0;

    /// <summary>
    /// Each pair becomes one GridColumn, in this order, and Field is passed to the grid unchanged.
    /// </summary>
    private static readonly (string Heading, string Field)[] GridColumnDefinitions =
    {
        ("Date", "SaveDate"),
        ("Student Name", "StudentName"),
        ("Class", "ClassName"),
        ("Month", "MonthName"),
        ("Account", "AccountName"),
        ("Dr. Amount", "DrAmount"),
        ("Cr. Amount", "CrAmount"),
        ("Discount", "Discount"),
        ("Fine", "Fine"),
    };

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            await base.OnInitializedAsync().ConfigureAwait(false);
            FiscalYears = await MasterDataService.GetFiscalYearsAsync().ConfigureAwait(false);
            // The selected year starts from the configured value, not from the fetched list.
            FiscalYearId = ScomsConfig.FiscalYearId;
            // Refresh catches its own errors and shows them as toasts, so only failures from base
            // initialization or the year list reach the handlers below.
            await RefreshAdvanceInvoiceReportAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            // HTTP failures go to the shared handler, and any other exception shows its message as
            // a toast.
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // The framework renders again once OnInitializedAsync completes, which picks up the
            // cleared flag.
            ShowSpinner = false;
        }
    }

    public async Task RefreshAdvanceInvoiceReportAsync()
    {
        try
        {
            // Set before the fetch so that any render during the call shows the spinner in place
            // of the grid.
            ShowSpinner = true;
            // Reads the FiscalYearId field, so callers must set it before calling this method.
            AdvanceGeneratedInvoices = await TransactionClient.GetAdvanceGeneratedInvoicesAsync(FiscalYearId).ConfigureAwait(false);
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
            // ConfigureAwait(false) can resume off the renderer's context, so the render request
            // is routed through InvokeAsync; its task is not awaited.
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Takes rows from the grid's SortedDataSource so the export follows the grid's current order,
    /// and takes the columns from the grid. The grid must already have been captured.
    /// </summary>
    private ExportDto<DtoForAdvanceGeneratedInvoices> PrepareExportGridData()
    {
        var exportData = new ExportDto<DtoForAdvanceGeneratedInvoices>
        {
            Data = AdvanceGeneratedInvoicesGridView.SortedDataSource.ToList(),
            Columns = AdvanceGeneratedInvoicesGridView.GetExportColumns(),
            Note = "Advance Generated Invoice Report",
            FileName = "Advance_Generated_Invoice_Report",
        };

        return exportData;
    }

    /// <summary>
    /// Shares the prepared data with the Excel export and differs from it only in the service call.
    /// </summary>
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
    private bool DisableExportBtn()
    {
        // Comparing with true turns a null grid, a null source or an empty source into a disabled
        // state. For example, before capture the comparison is null == true, which is false, so
        // the method returns true.
        return !(AdvanceGeneratedInvoicesGridView?.SortedDataSource?.Any() == true);
    }

    /// <summary>
    /// The field is stored first because the refresh reads it rather than taking a parameter.
    /// </summary>
    private async Task OnFiscalYearChangedAsync(int fiscalYearId)
    {
        FiscalYearId = fiscalYearId;
        await RefreshAdvanceInvoiceReportAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Sequence numbers are literals, so loops repeat the same number for each item, and the gaps
    /// in the numbering are harmless.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card mt-1");
        builder.AddAttribute(2, "style", "border-top: 3px solid #002a5c");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "card-header py-1 px-2");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "d-flex gap-1 flex-wrap align-items-center");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "mt-auto");
        // A null SubMenu renders no buttons. ActionService resolves each button's click and
        // disabled state from the action's Function and Method against this component.
        foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
        {
            builder.OpenComponent<ScomsButton>(9);
            builder.AddComponentParameter(10, "Title", action.Title);
            builder.AddComponentParameter(11, "ButtonClass", action.ButtonClass);
            builder.AddComponentParameter(12, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
            builder.AddComponentParameter(14, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
            // The action's icon class is rendered as the button's child content.
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(16, "i");
                content.AddAttribute(17, "class", action?.Icon);
                content.CloseElement();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.OpenElement(19, "div");
        builder.OpenComponent<ScomsDropdownList<int, DtoForFiscalYear>>(20);
        builder.AddComponentParameter(21, "EnableFilter", true);
        builder.AddComponentParameter(22, "Label", "Fiscal Year");
        // Items are keyed by FYearId and display FBsYear.
        builder.AddComponentParameter(23, "GetItemValue", new Func<DtoForFiscalYear, int>(item => item.FYearId));
        builder.AddComponentParameter(24, "GetItemText", new Func<DtoForFiscalYear, string>(item => item.FBsYear));
        builder.AddComponentParameter(25, "SelectedValue", FiscalYearId);
        builder.AddComponentParameter(26, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnFiscalYearChangedAsync));
        builder.AddComponentParameter(27, "Placeholder", "Year");
        builder.AddComponentParameter(28, "DataSource", (IEnumerable<DtoForFiscalYear>?)FiscalYears);
        builder.CloseComponent();
        builder.CloseElement();

        // In the flex row this empty auto-margin spacer pushes the search box to the right.
        builder.AddMarkupContent(29, "<div class=\"mx-auto\"></div>");

        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "mt-auto");
        builder.OpenElement(32, "div");
        builder.OpenComponent<ScomsTextBox>(33);
        builder.AddComponentParameter(34, "Placeholder", "Search");
        // Each input string goes to the grid's Search, and nothing happens before the grid is
        // captured.
        builder.AddComponentParameter(35, "OnInput", EventCallback.Factory.Create<string>(this, (string e) => AdvanceGeneratedInvoicesGridView?.Search(e)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // While loading, the grid is left out of the tree entirely.
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(36);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<ScomsGridView<DtoForAdvanceGeneratedInvoices>>(37);
            builder.AddComponentParameter(38, "DataSource", AdvanceGeneratedInvoices);
            // PageSize comes from the base class.
            builder.AddComponentParameter(39, "PageSize", PageSize);
            builder.AddComponentParameter(40, "EnablePagination", true);
            builder.AddComponentParameter(41, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<GridColumns>(42);
                grid.AddAttribute(43, "ChildContent", (RenderFragment)(columns =>
                {
                    foreach (var column in GridColumnDefinitions)
                    {
                        columns.OpenComponent<GridColumn>(44);
                        columns.AddComponentParameter(45, "Heading", column.Heading);
                        columns.AddComponentParameter(46, "Field", column.Field);
                        columns.CloseComponent();
                    }
                }));
                grid.CloseComponent();
            }));
            // The reference is reassigned each time the grid is rendered.
            builder.AddComponentReferenceCapture(79, value => AdvanceGeneratedInvoicesGridView = (ScomsGridView<DtoForAdvanceGeneratedInvoices>)value);
            builder.CloseComponent();
        }
    }
}
