/*
 * Shows a server-paged, server-sorted statement of transactions for one reference over a Nepali
 * date range, and opens a side panel with the product sale lines of a row when it is clicked.
 * Initialization reads stored organisation info, measures a page size in the browser, fills one
 * shared filter object and fetches the first page. Search, sort, page and date-range changes each
 * update that same filter and call RefreshExternalStatements, which fetches and re-renders. The
 * render tree is built by hand, and the grid reference it captures decides which spinner a refresh
 * uses. Export fetches every row on a copy of the filter, reads them back through the grid in its
 * sort order, then puts the visible page back.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Trade.Dtos.Products.Reports;
using CYRODEX.Shared.Trade.Dtos.Products.Sales;
using CYRODEX.Shared.Trade.Pms;
using CYRODEX.UI.Components.Interface;
using NepDate;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Grid.Enum;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;
using static Allevik.Scoms.Shared.Components.Grid.ScomsGridView<CYRODEX.Shared.Trade.Dtos.Products.Reports.DtoForTransactionSummaryGrid>;

namespace Allevik.Scoms.Students.Components.Reports;

public class ExternalStatementsComponent : ComponentBase
{
    #region Injected Properties  
    [Inject] public DebounceService DebounceService { get; set; }
    [Inject] public JsInteropService JsInteropService { get; set; }
    [Inject] public IAuthService AuthService { get; set; }
    [Inject] public IExportService ExportService { get; set; }
    [Inject] public IToastService ToastService { get; set; }
    [Inject] public ITransactionClient TransactionClient { get; set; }
    [Inject] public ILocalStorageService LocalStorageService { get; set; }
    #endregion

    #region parameters  
    [Parameter] public int RefId { get; set; }
    [Parameter] public string FromDate { get; set; }
    [Parameter] public string ToDate { get; set; }
    #endregion
    #region Private Properties
    /// <summary>
    /// The single request object reused by every fetch except export; it carries office, reference,
    /// date range, search text, sort and page, so each handler changes only its own part and the
    /// rest carries over.
    /// </summary>
    private TransactionSummaryGridFilter TransactionSummaryGridFilter { get; set; } = new TransactionSummaryGridFilter();
    /// <summary>
    /// Mirrors the grid's last reported sort field and mode and is passed back to the grid on each
    /// render, so its headers keep showing that sort.
    /// </summary>
    private GridSort GridSort { get; set; } = new GridSort();
    /// <summary>
    /// Holds only the current page from the server; every row carries TotalCount for all matches,
    /// which is why the first row drives paging and export.
    /// </summary>
    private IEnumerable<DtoForTransactionSummaryGrid> TransactionSummaries { get; set; }
    private IEnumerable<DtoforProductSales> ProductSales { get; set; }
    /// <summary>
    /// Set by the reference capture during render, so it stays null until the grid has rendered
    /// once; RefreshExternalStatements and export branch on that.
    /// </summary>
    private ScomsGridView<DtoForTransactionSummaryGrid> TransactionSummariesGridView { get; set; }
    private ScomsGridView<DtoforProductSales> ProductSalesGridView { get; set; }
    private bool ShowSpinner { get; set; }
    private DtosForOrgnAuthResponse AuthResponse { get; set; }
    private bool ShowExportSpinner { get; set; }
    #endregion

    #region Public Properties
    public bool ShowDetailSpinner { get; set; }
    public bool ShowDetailsPanel { get; set; }
    /// <summary>
    /// Measured once in the browser at initialization and reused both for the server page size and
    /// for the detail grid.
    /// </summary>
    public int PageSize { get; set; }
    #endregion

    #region Columns
    /// <summary>
    /// Each Field string is passed unchanged to a GridColumn; OnTransactionSortAsync compares the
    /// sorted field with nameof(DtoForTransactionSummaryGrid.TransactionDate), so renaming
    /// "TransactionDate" here would stop that column from sorting on the server.
    /// </summary>
    private static readonly (string Heading, string Field)[] TransactionColumns =
    {
        ("Date", "TransactionDate"),
        ("Transaction Type", "TransactionType"),
        ("Dr. Amount", "DebitAmount"),
        ("Cr. Amount", "CreditAmount"),
        ("Balance", "Balance"),
        ("Remarks", "Remarks"),
        ("Transaction By", "TransactionByName"),
    };

    private static readonly (string Heading, string Field)[] ProductSalesColumns =
    {
        ("Invoice No.", "InvoiceNo"),
        ("Product", "ProductName"),
        ("Quantity", "Quantity"),
        ("Unit", "MeasurementUnit"),
        ("Unit Price", "UnitPrice"),
        ("Vat", "VAT"),
        ("Discount", "Discount"),
        ("Total", "LineTotal"),
    };
    #endregion

    #region protected methods
    /// <summary>
    /// The page size is read before the filter is filled, and the filter is complete before the
    /// first fetch. If a date string fails to parse, the general catch shows the message, no fetch
    /// runs and the grid renders with no rows and TotalRows 0.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
            PageSize = await JsInteropService.GetDynamicPageSize().ConfigureAwait(false);
            TransactionSummaryGridFilter.OfficeId = (int)ScomsConfig.OfficeId;
            TransactionSummaryGridFilter.RefId = RefId;
            TransactionSummaryGridFilter.RefType = TransactionRefTypes.FiscalSubLedger;
            // The measured page size is sent with every request, so the server pages the result.
            TransactionSummaryGridFilter.PageSize = PageSize;
            // NepaliDate.Parse reads the Nepali date string, and EnglishDate gives the Gregorian
            // date that the server filters on.
            TransactionSummaryGridFilter.FromTransactionDate = NepaliDate.Parse(FromDate).EnglishDate;
            TransactionSummaryGridFilter.ToTransactionDate = NepaliDate.Parse(ToDate).EnglishDate;
            await RefreshExternalStatements().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            // HTTP failures go to the shared handler with the toast service; any other exception
            // shows its message directly.
            Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Clearing the spinner in finally means a failed load still renders the grid instead
            // of spinning forever.
            ShowSpinner = false;
        }
    }

    /// <summary>
    /// Sequence numbers are fixed constants in source order so Blazor's diff can match frames
    /// between renders; a new frame needs its own unique number, not a renumbering of the others.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The export spinner is drawn in addition to the grid, not instead of it, so the grid
        // stays mounted while export reads its rows.
        if (ShowExportSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.AddComponentParameter(1, "Label", "Exporting...");
            builder.AddComponentParameter(2, "Centered", true);
            builder.CloseComponent();
        }

        // Only the first load swaps the grid for a spinner; once the grid reference exists,
        // refreshes use the grid's own spinner and keep its state.
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(3);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<ScomsGridView<DtoForTransactionSummaryGrid>>(4);
            builder.AddComponentParameter(5, "DataSource", TransactionSummaries);
            builder.AddComponentParameter(6, "EnableSorting", true);
            builder.AddComponentParameter(7, "EnableDynamicPagination", true);
            builder.AddComponentParameter(8, "PageSize", TransactionSummaryGridFilter.PageSize);
            builder.AddComponentParameter(9, "CurrentPage", TransactionSummaryGridFilter.PageNumber);
            // An empty or null page gives 0 total rows, which the grid uses for its pager.
            builder.AddComponentParameter(10, "TotalRows", TransactionSummaries?.FirstOrDefault()?.TotalCount ?? 0);
            builder.AddComponentParameter(11, "OnSort", EventCallback.Factory.Create<GridSort>(this, OnTransactionSortAsync));
            builder.AddComponentParameter(12, "OnPageChanged", EventCallback.Factory.Create<int>(this, OnTransactionPageChangedAsync));
            builder.AddComponentParameter(13, "OnRowClicked", EventCallback.Factory.Create<DtoForTransactionSummaryGrid>(this, OnGridRowClickedAsync));
            builder.AddComponentParameter(14, "SortField", GridSort.Field);
            builder.AddComponentParameter(15, "SortingMode", GridSort.SortingMode);
            builder.AddComponentParameter(16, "EnablePagination", true);
            builder.AddAttribute(17, "ChildContent", BuildColumns(TransactionColumns));
            // Runs on each render of the grid and keeps the field pointing at the live instance
            // that export and DisableExportBtn read.
            builder.AddComponentReferenceCapture(18, value => TransactionSummariesGridView = (ScomsGridView<DtoForTransactionSummaryGrid>)value);
            builder.CloseComponent();
        }

        // The dialog is always in the tree; ShowDialog alone controls whether it shows. Because
        // the OnClose callback is created with this component as receiver, setting
        // ShowDetailsPanel to false is followed by a re-render that hides it.
        builder.OpenComponent<ScomsDialog>(19);
        builder.AddComponentParameter(20, "ShowDialog", ShowDetailsPanel);
        builder.AddComponentParameter(21, "OnClose", EventCallback.Factory.Create<bool>(this, () => ShowDetailsPanel = false));
        builder.AddComponentParameter(22, "ShowAsPanel", true);
        builder.AddComponentParameter(23, "Width", "800px");
        builder.AddAttribute(24, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(0, "External Statement Details")));
        builder.AddAttribute(25, "ChildContent", (RenderFragment)(panelBuilder =>
        {
            // This grid gets no page or sort callbacks, so whatever paging and sorting it does
            // runs over the full ProductSales list it was given.
            panelBuilder.OpenComponent<ScomsGridView<DtoforProductSales>>(0);
            panelBuilder.AddComponentParameter(1, "DataSource", ProductSales);
            panelBuilder.AddComponentParameter(2, "PageSize", PageSize);
            panelBuilder.AddComponentParameter(3, "EnablePagination", true);
            panelBuilder.AddComponentParameter(4, "EnableSorting", true);
            panelBuilder.AddAttribute(5, "ChildContent", BuildColumns(ProductSalesColumns));
            panelBuilder.AddComponentReferenceCapture(6, value => ProductSalesGridView = (ScomsGridView<DtoforProductSales>)value);
            panelBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
    #endregion

    #region private methods

    /// <summary>
    /// Wraps one GridColumn per tuple inside a GridColumns component; reusing the same sequence
    /// numbers on each loop pass is the usual pattern for frames emitted in a loop.
    /// </summary>
    private static RenderFragment BuildColumns((string Heading, string Field)[] columns) => columnsBuilder =>
    {
        columnsBuilder.OpenComponent<GridColumns>(0);
        columnsBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(columnBuilder =>
        {
            foreach (var column in columns)
            {
                columnBuilder.OpenComponent<GridColumn>(0);
                columnBuilder.AddComponentParameter(1, "Heading", column.Heading);
                columnBuilder.AddComponentParameter(2, "Field", column.Field);
                columnBuilder.CloseComponent();
            }
        }));
        columnsBuilder.CloseComponent();
    };

    /// <summary>
    /// Shared by every handler that changes the filter. On failure TransactionSummaries keeps its
    /// previous rows, so the grid goes on showing the last good page.
    /// </summary>
    public async Task RefreshExternalStatements()
    {
        try
        {
            if (TransactionSummariesGridView == null)
            {
                ShowSpinner = true;
            }
            else
            {
                TransactionSummariesGridView.ShowSpinner = true;
            }
            TransactionSummaries = await TransactionClient.GetExternalStatementAsync(TransactionSummaryGridFilter).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // The same null check as before the fetch picks the spinner to clear, matching the one
            // that was set.
            if (TransactionSummariesGridView == null)
            {
                ShowSpinner = false;
            }
            else
            {
                TransactionSummariesGridView.ShowSpinner = false;
            }
            // InvokeAsync sends StateHasChanged to the renderer's dispatcher, since the
            // continuation after ConfigureAwait(false) may not be running there.
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// With TotalCount 240 and 20 rows shown, 240 &gt; 20 and the full list is fetched; with no
    /// rows both counts are null, the lifted comparison is false, and the grid's current sorted
    /// rows are exported as they are.
    /// </summary>
    private async Task<ExportDto<DtoForTransactionSummaryGrid>> PrepareExportDataAsync()
    {
        var exportData = new ExportDto<DtoForTransactionSummaryGrid>();
        try
        {
            ShowExportSpinner = true; // Show spinner while exporting
            var recordCount = TransactionSummaries?.FirstOrDefault()?.TotalCount;
            var currentRecordCount = TransactionSummaries?.Count();
            var pageRows = TransactionSummaries;
            if (recordCount > currentRecordCount)
            {
                // Widens the page to the full total so a single request returns every row, e.g.
                // TotalCount 240 with a page of 20 gives PageSize 240. It is asked for on a copy of
                // the filter, so the grid keeps its page size and page.
                var exportFilter = new TransactionSummaryGridFilter
                {
                    OfficeId = TransactionSummaryGridFilter.OfficeId,
                    RefId = TransactionSummaryGridFilter.RefId,
                    RefType = TransactionSummaryGridFilter.RefType,
                    FromTransactionDate = TransactionSummaryGridFilter.FromTransactionDate,
                    ToTransactionDate = TransactionSummaryGridFilter.ToTransactionDate,
                    GlobalSearch = TransactionSummaryGridFilter.GlobalSearch,
                    SortBy = TransactionSummaryGridFilter.SortBy,
                    SortType = TransactionSummaryGridFilter.SortType,
                    PageSize = TransactionSummaries?.FirstOrDefault().TotalCount ?? 0, // Set page size to total count
                    PageNumber = 1 // Reset to first page
                };
                TransactionSummaries = await TransactionClient.GetExternalStatementAsync(exportFilter).ConfigureAwait(false);
                // The grid takes the whole list only when it renders, so it renders before its rows are read below.
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
            // Reading through the grid applies its client-side sort, so the file follows the order
            // on screen; with no grid reference Data is null.
            exportData.Data = TransactionSummariesGridView?.SortedDataSource?.ToList(); // Get the sorted data source
            // The grid gets back the page it showed; the render in finally draws it again.
            TransactionSummaries = pageRows;
            // The columns also come from the grid, so the file shows the grid's headings.
            exportData.Columns = TransactionSummariesGridView?.GetExportColumns();
            exportData.FileName = "ExternalStatements"; // Set the file name
            exportData.Note = "External Statements"; // Set the note
        }
        catch (Exception ex)
        {
            // HTTP failures land here too and show only their message; exportData is still
            // returned with whatever was filled before the failure.
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowExportSpinner = false; // Hide spinner after export
            await InvokeAsync(StateHasChanged);
        }
        return exportData;
    }

    /// <summary>
    /// Both export methods share PrepareExportDataAsync and differ only in which ExportService call
    /// gets the prepared data.
    /// </summary>
    public async Task ExportToPdfAsync()
    {
        var exportData = await PrepareExportDataAsync().ConfigureAwait(false);
        await ExportService.ExportToPdfAsync(exportData).ConfigureAwait(false);
    }

    public async Task ExportToExcelAsync()
    {
        var exportData = await PrepareExportDataAsync().ConfigureAwait(false);
        await ExportService.ExportToExcelAsync(exportData).ConfigureAwait(false);
    }

    /// <summary>
    /// The comparison with true covers a null grid, a null source and an empty list alike, each
    /// disabling the button.
    /// </summary>
    public bool DisableExportBtn()
    {
        return this.TransactionSummariesGridView?.SortedDataSource?.Any() != true;
    }

    /// <summary>
    /// The search text stays in the filter, so later sorting, paging and date changes keep
    /// filtering by it until a new search replaces it.
    /// </summary>
    public async Task SearchExternalStatementsAsync(string searchValue)
    {
        TransactionSummaryGridFilter.GlobalSearch = searchValue;
        // The matches are listed from their first page; a later page may hold none of them.
        TransactionSummaryGridFilter.PageNumber = 1;
        // Only the filter values are set here; the fetch is delayed 500 ms by the debounce service,
        // so quick typing sends one request with the latest text.
        await DebounceService.DebounceAsync(async () => await RefreshExternalStatements().ConfigureAwait(false), 500);
    }

    /// <summary>
    /// Only TransactionDate and RefName map to server sort keys; any other field keeps the previous
    /// SortBy while SortType still follows the new mode. For example, sorting Balance descending
    /// after Date ascending sends SortBy TransactionDate with SortType Desc.
    /// </summary>
    private async Task OnTransactionSortAsync(GridSort gridSort)
    {
        GridSort.SortingMode = gridSort.SortingMode;
        GridSort.Field = gridSort.Field;
        TransactionSummaryGridFilter.SortBy = gridSort.Field switch
        {
            nameof(DtoForTransactionSummaryGrid.TransactionDate) => TransactionSummarySortBy.TransactionDate,
            nameof(DtoForTransactionSummaryGrid.RefName) => TransactionSummarySortBy.RefName,
            _ => TransactionSummaryGridFilter.SortBy
        };
        // Any mode other than ascending or descending, such as a cleared sort, sends
        // SortType.None.
        TransactionSummaryGridFilter.SortType = gridSort.SortingMode switch
        {
            SortingMode.Ascending => SortType.Asc,
            SortingMode.Descending => SortType.Desc,
            _ => SortType.None,
        };
        await RefreshExternalStatements().ConfigureAwait(false);
    }

    /// <summary>
    /// Only the page number changes, so search text, sort and dates carry over to the new page.
    /// </summary>
    private async Task OnTransactionPageChangedAsync(int pageNumber)
    {
        TransactionSummaryGridFilter.PageNumber = pageNumber;
        await RefreshExternalStatements().ConfigureAwait(false);
    }

    /// <summary>
    /// The parameters are updated as well as the filter so FromDate and ToDate match the range
    /// being shown. Parsing runs outside a try block, so a bad date string reaches the caller, and
    /// the filter may already hold the new start date.
    /// </summary>
    public async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
    {
        this.FromDate = dateRange.FromDate;
        this.ToDate = dateRange.ToDate;
        TransactionSummaryGridFilter.FromTransactionDate = NepaliDate.Parse(dateRange.FromDate).EnglishDate;
        TransactionSummaryGridFilter.ToTransactionDate = NepaliDate.Parse(dateRange.ToDate).EnglishDate;
        TransactionSummaryGridFilter.PageNumber = 1;
        await RefreshExternalStatements().ConfigureAwait(false);
    }

    /// <summary>
    /// The panel opens before the fetch, so it can appear while the request runs; on failure
    /// ProductSales keeps whatever it held before.
    /// </summary>
    private async Task OnGridRowClickedAsync(DtoForTransactionSummaryGrid transaction)
    {
        try
        {
            ShowDetailsPanel = true;
            ShowDetailSpinner = true;
            // Details are fetched by the clicked row's Id, one request per click.
            ProductSales = await TransactionClient.GetExternalStatementDetailsAsync(transaction.Id).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowDetailSpinner = false;
            // The final render replaces the panel's rows with the fetched lines, or clears the
            // detail spinner after a failure.
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }
    #endregion

}
