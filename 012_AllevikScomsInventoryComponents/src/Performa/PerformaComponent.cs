/*
 * Lists proforma masters in a paged grid for a Blazor page, loading each page through
 * PerformaClient with one shared PerformaFilter. Initialization fills the filter with the office,
 * a month-to-date range and a page size, then does the first load. The grid's sort, page, search,
 * date-range and type events each change the filter and call RefreshPerformaMastersAsync again.
 * The entry, return and sales dialogs share MasterId and reload the list only after a successful
 * submit. Export fetches the whole result set when only part of it is loaded, then passes the
 * grid's visible columns and rows to ExportService.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.ScomsInventory;
using CYRODEX.UI.Components.Interface;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Grid.Enum;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Pos;
using Allevik.Scoms.Shared.Services;
using static Allevik.Scoms.Shared.Components.Grid.ScomsGridView<CYRODEX.Shared.ScomsInventory.DtoForPerformaMaster>;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using CYRODEX.Shared.Enum;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;

namespace Allevik.Scoms.Inventory.Components.Performa
{
    public partial class PerformaComponent : ComponentBase
    {
        #region Dependent Injection
        [Inject]
        public JsInteropService JsInteropService { get; set; } = default!;

        [Inject]
        public IPdfGenerationService PdfGenerationService { get; set; } = default!;

        [Inject]
        public IPreviewer Previewer { get; set; } = default!;

        [Inject]
        public ITemplateDesignClient TemplateDesignClient { get; set; } = default!;

        [Inject]
        public ILocalStorageService LocalStorageService { get; set; } = default!;

        [Inject]
        public IExportService ExportService { get; set; } = default!;

        [Inject]
        public DebounceService DebounceService { get; set; } = default!;

        [Inject]
        public IPerformaClient PerformaClient { get; set; } = default!;

        [Inject]
        public IJSRuntime JsRuntime { get; set; } = default!;

        [Inject]
        public IToastService ToastService { get; set; } = default!;

        #endregion 

        #region Parameter
        [Parameter]
        public Guid SubMenuId { get; set; } = default!;

        [Parameter]
        public string ApplicationUrl { get; set; } = default!;

        [Parameter]
        public string MenuUrl { get; set; } = default!;

        #endregion

        #region Public Properties
        /// <summary>
        /// The grid instance: its ShowSpinner is toggled around each load, and its visible columns,
        /// visible data and SortedDataSource feed the export methods and the export button state.
        /// </summary>
        public ScomsGridView<DtoForPerformaMaster> PerformaMasterGridView { get; set; } = new();
        #endregion

        #region Properties
        /// <summary>
        /// Holds the rows returned for the current filter. The first row's TotalCount is read as
        /// the size of the whole result set, and export may replace this with every row.
        /// </summary>
        public IEnumerable<DtoForPerformaMaster>? PerformaMasters { get; set; }

        public bool ShowSpinner { get; set; } = false;

        public DtoForSubMenus? SubMenu { get; set; }
        #endregion

        #region Forms Properties
        public bool ShowPerformaEntryDialog { get; set; } = false;
        public bool ShowPerformaReturnDialog { get; set; } = false;
        /// <summary>
        /// Shared by the entry, return and sales dialogs, so whichever dialog opens last sets the
        /// record the others would see; 0 is passed for a new entry.
        /// </summary>
        public int MasterId { get; set; } = 0;
        /// <summary>
        /// The single holder of query state: dates, office, page, size, search, sort and type.
        /// Every reload sends it as it stands.
        /// </summary>
        public PerformaFilter PerformaFilter { get; set; } = new();
        #endregion

        #region Export Button Properties
        public bool ShowExportSpinner { get; set; } = false;
        #endregion

        public DtosForOrgnAuthResponse? AuthResponse { get; set; }
        /// <summary>
        /// Remembers the last field and direction the grid reported, kept apart from the enum
        /// values written into PerformaFilter.
        /// </summary>
        private ScomsGridView<DtoForPerformaMaster>.GridSort GridSort { get; set; } = new();
        public bool ShowPrintSpinner { get; set; } = false;
        public bool ShowSalesEntryDialog { get; set; } = false;

        #region Lifecycle Method
        /// <summary>
        /// Runs the whole setup at most twice. The first HttpRequestException triggers one more
        /// pass; a second one is reported and ends the loop. Any other exception is shown as a
        /// toast with no retry.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Set after the first HTTP failure so the next one is reported instead of retried
            // again.
            var hasUnauthorizedRetry = false;
            bool retry;
            do
            {
                retry = false;
                try
                {
                    ShowSpinner = true;
                    // Re-run on a retry pass, so the filter's dates, office and page size are set
                    // afresh each time.
                    SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
                    AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                    PerformaFilter.FromDate = StringHelper.FirstDateOfCurrentMonthInNepali().ToString();
                    PerformaFilter.ToDate = DateTime.Now.ToNepaliDate().ToString();
                    PerformaFilter.OfficeId = (int)ScomsConfig.VOfficeId;
                    // The page size comes from the browser through JS interop, so the first load
                    // fits the visible grid.
                    PerformaFilter.PageSize = await JsInteropService.GetDynamicPageSize().ConfigureAwait(false);
                    // RefreshPerformaMastersAsync handles its own HttpRequestException, so a retry
                    // here can only come from the steps above it.
                    await RefreshPerformaMastersAsync().ConfigureAwait(false);
                }
                catch (HttpRequestException ex)
                {
                    if (hasUnauthorizedRetry) { HandleException.HttpRequestException(ex, ToastService); break; }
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
                    // The component may no longer be on the renderer's context after
                    // ConfigureAwait(false), so the re-render is dispatched through InvokeAsync.
                    InvokeAsync(StateHasChanged);
                }
            } while (retry);
        }
        #endregion

        #region Performa Method

        /// <summary>
        /// Central reload used by every handler. It sends the current PerformaFilter and replaces
        /// PerformaMasters with the result. On failure it shows a toast and leaves the earlier rows
        /// in place, and the grid spinner is cleared in every case.
        /// </summary>
        private async Task RefreshPerformaMastersAsync()
        {
            try
            {
                PerformaMasterGridView.ShowSpinner = true;
                PerformaMasters = await PerformaClient.GetPerformaMastersAsync(PerformaFilter).ConfigureAwait(false);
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
                PerformaMasterGridView.ShowSpinner = false;
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Resets to page 1 so the new range starts from its first page instead of a page number
        /// carried over from the old range.
        /// </summary>
        private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
        {
            PerformaFilter.FromDate = dateRange.FromDate;
            PerformaFilter.ToDate = dateRange.ToDate;
            PerformaFilter.PageNumber = 1;
            await RefreshPerformaMastersAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Fetches the lines of one master by its MasterId. On any failure it shows a toast and
        /// returns the empty sequence it started with, so callers never get null.
        /// </summary>
        private async Task<IEnumerable<DtoForPerformaDetail>> GetPerformaDetailsAsync(DtoForPerformaMaster PerformaMaster)
        {
            IEnumerable<DtoForPerformaDetail> PerformaDetails = [];
            try
            {
                PerformaDetails = await PerformaClient.GetPerformaDetailsAsync(PerformaMaster.MasterId).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            return PerformaDetails;
        }

        /// <summary>
        /// Maps grid field names onto PerformaSortBy. For example, "NetAmount" descending gives
        /// SortBy NetAmount, SortType Desc and page 1.
        /// </summary>
        private async Task OnPerformaSortAsync(GridSort gridSort)
        {
            GridSort.SortingMode = gridSort.SortingMode;
            GridSort.Field = gridSort.Field;
            // A field name not in this list leaves the previous SortBy unchanged instead of
            // failing.
            PerformaFilter.SortBy = gridSort.Field switch
            {
                "RefNo" => PerformaSortBy.RefNo,
                "SaveDate" => PerformaSortBy.SaveDate,
                "AccountName" => PerformaSortBy.AccountName,
                "SubTotal" => PerformaSortBy.SubTotal,
                "Discount" => PerformaSortBy.Discount,
                "TaxableAmount" => PerformaSortBy.TaxableAmount,
                "NonTaxableAmount" => PerformaSortBy.NonTaxableAmount,
                "Tax" => PerformaSortBy.Tax,
                "NetAmount" => PerformaSortBy.NetAmount,
                "Remarks" => PerformaSortBy.Remarks,
                _ => PerformaFilter.SortBy
            };
            // Any mode other than ascending or descending, such as a cleared sort, becomes
            // SortType.None.
            PerformaFilter.SortType = gridSort.SortingMode switch
            {
                SortingMode.Ascending => SortType.Asc,
                SortingMode.Descending => SortType.Desc,
                _ => SortType.None
            };
            PerformaFilter.PageNumber = 1;
            await RefreshPerformaMastersAsync().ConfigureAwait(false);
        }

        private async Task OnPerformaPageChangedAsync(int pageNumber)
        {
            PerformaFilter.PageNumber = pageNumber;
            await RefreshPerformaMastersAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// The search text and page 1 are set at once, but the reload goes through DebounceService
        /// with a value of 500 rather than running on every keystroke.
        /// </summary>
        private async Task PerformaGlobalSearchAsync(string searchValue)
        {
            PerformaFilter.GlobalSearch = searchValue;
            PerformaFilter.PageNumber = 1;
            await DebounceService.DebounceAsync(async () =>
            {
                await RefreshPerformaMastersAsync().ConfigureAwait(false);
            }, 500);
        }

        private void OnAddBtnClicked()
        {
            // A MasterId of 0 opens the entry dialog for a new proforma rather than an existing
            // one.
            OpenPerformaEntryDialog(0);
        }

        private void OpenPerformaEntryDialog(int masterId)
        {
            MasterId = masterId;
            ShowPerformaEntryDialog = true;
        }

        /// <summary>
        /// Closes the dialog either way; it reloads only when the dialog reports success.
        /// </summary>
        private async Task SubmitPerformaEntryAsync(bool status)
        {
            ShowPerformaEntryDialog = false;
            if (status)
            {
                await RefreshPerformaMastersAsync().ConfigureAwait(false);
            }
        }


        private void OpenPerformaReturnDialog(int masterId)
        {
            MasterId = masterId;
            ShowPerformaReturnDialog = true;
        }

        private async Task SubmitPerformaReturnAsync(bool status)
        {
            ShowPerformaReturnDialog = false;
            if (status)
            {
                await RefreshPerformaMastersAsync().ConfigureAwait(false);
            }
        }
        #endregion

        #region Export To PDF
        /// <summary>
        /// Returns the grid's visible column headings and visible row data for export. When the
        /// first row's TotalCount is larger than the number of loaded rows, every row is fetched
        /// first. For example, with TotalCount 250 and 50 rows loaded, it asks for one page of 250.
        /// On any error it shows a toast and returns two empty lists.
        /// </summary>
        private async Task<(List<string>, List<object?>)> PrepareExportDataAsync()
        {
            try
            {
                ShowExportSpinner = true;
                if (((PerformaMasters?.FirstOrDefault())?.TotalCount > PerformaMasters?.Count()))
                {
                    // Copies the current filter but sets the page size to the full total and the
                    // page to the first, so a single request returns every row.
                    PerformaFilter performaFilter = new()
                    {
                        PageSize = (PerformaMasters?.FirstOrDefault())?.TotalCount ?? 0,
                        PageNumber = 1,
                        GlobalSearch = PerformaFilter?.GlobalSearch,
                        OfficeId = (int)ScomsConfig.VOfficeId,
                        SortBy = PerformaFilter?.SortBy ?? default,
                        SortType = PerformaFilter?.SortType ?? default,
                        FromDate = PerformaFilter?.FromDate,
                        ToDate = PerformaFilter?.ToDate
                    };
                    // Replaces the loaded page with the full set, so the grid shows every row
                    // after an export.
                    PerformaMasters = await PerformaClient.GetPerformaMastersAsync(performaFilter).ConfigureAwait(false);
                    await InvokeAsync(StateHasChanged);
                }
                // A null column list from the grid becomes an empty list.
                List<string> columns = PerformaMasterGridView.GetVisibleColumns()?.Select((GridColumn x) => x.Heading).ToList() ?? [];
                List<object?> data = PerformaMasterGridView.GetVisibleData();
                return (columns, data);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowExportSpinner = false;
                InvokeAsync(StateHasChanged);
            }
            return ([],[]);
        }

        private async Task ExportToPdfAsync()
        {
            try
            {
                ShowExportSpinner = true;
                (var columns, var data) = await PrepareExportDataAsync();
                // The PDF title carries the filter's date range, for example "Performa - " plus
                // FromDate, " to " and ToDate.
                await ExportService.ExportToPdfAsync(columns, data, title: "Performa - " + PerformaFilter.FromDate + " to " + PerformaFilter.ToDate).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowExportSpinner = false;
                InvokeAsync(StateHasChanged);
            }
        }

        private async Task ExportToExcelAsync()
        {
            try
            {
                ShowExportSpinner = true;
                (var columns, var data) = await PrepareExportDataAsync();
                // The Excel output is named "ProformaRegister", and a single header row repeats
                // the date range.
                await ExportService.ExportToExcelAsync(columns, data, "ProformaRegister", headerDetails: [["Proforma Register - " + PerformaFilter.FromDate + " to " + PerformaFilter.ToDate]]).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowExportSpinner = false;
                InvokeAsync(StateHasChanged);
            }
        }

        private bool DisableExportBtn()
        {
            // Disables export when the grid, its sorted data or its rows are missing, so a null
            // and an empty source behave the same.
            return PerformaMasterGridView?.SortedDataSource?.Any() != true;
        }
        #endregion

        #region Print Performa
        private async Task PrintPerformaAsync(int masterId)
        {
            ShowPrintSpinner = true;
            // Passes the chosen MasterId and an empty string to the PDF service; the print spinner
            // covers only this call.
            await PdfGenerationService.GeneratePerformaInvoicePdfAsync(masterId, "").ConfigureAwait(false);
            ShowPrintSpinner = false;
            InvokeAsync(StateHasChanged);
        }
        #endregion

        #region Sales Entry
        /// <summary>
        /// Reuses the shared MasterId, so the sales dialog works on the proforma picked in the row.
        /// </summary>
        private void OpenSalesEntryDialog(int masterId)
        {
            MasterId = masterId;
            ShowSalesEntryDialog = true;
        }
        /// <summary>
        /// Closes the sales dialog and reloads only on success.
        /// </summary>
        private async Task SubmitSalesEntryAsync(bool status)
        {
            ShowSalesEntryDialog = false;
            if (status)
            {
                await RefreshPerformaMastersAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Unlike the date, search and sort handlers, this keeps the current PageNumber when the
        /// type filter changes.
        /// </summary>
        private async Task PeformaTypeChangedAsync(PerformaType performaType)
        {
            PerformaFilter.PerformaType = performaType;
            await RefreshPerformaMastersAsync().ConfigureAwait(false);
        }
        #endregion
    }
}
