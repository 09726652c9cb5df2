/*
 * Shows a paged, sortable register of sales and sales returns, and runs every reload through one
 * shared SalesFilter object. On start it loads the submenu, the stored organisation info and the
 * user's roles, then sets the filter defaults: the current month up to today, the configured
 * office and a page size from the browser. It then fetches the first page. Date range, sort, page
 * and search events each change SalesFilter and call RefreshSalesMastersAsync. Expanding a row
 * loads its details only at that point. Export can replace SalesMasters with every matching row,
 * and printing an invoice ends in a Yes/No question that can record a print count.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.ScomsInventory;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Accounting.Components.BookKeeping;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Grid.Enum;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Pos;
using Allevik.Scoms.Shared.Services;
using Blazored.LocalStorage;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using Allevik.Scoms.Shared.Components.Button;
using System.Linq;
using CYRODEX.UI.Components;
using CYRODEX.Shared.Enum;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;

namespace Allevik.Scoms.Inventory.Components.Sales
{
    /// <summary>
    /// The render tree is built by hand, and the Show* flags decide which spinners and dialogs are
    /// in it on each render. MasterId is shared by the sales entry dialog and the return dialog,
    /// which are opened by separate flags.
    /// </summary>
    public class SalesComponent : ComponentBase
    {
        [Inject] public IAuthService AuthService { get; set; } = null!;

        /// <summary>
        /// Covers the first load. While it is true, BuildRenderTree leaves out the card and grid
        /// and renders only a spinner.
        /// </summary>
        public bool ShowSpinner { get; set; } = false;

        [Inject] public AuthenticationStateProvider AuthStateProvider { get; set; } = null!;
        [Inject] public IPdfGenerationService PdfGenerationService { get; set; } = null!;
        [Inject] public IPreviewer Previewer { get; set; } = null!;
        [Inject] public ITemplateDesignClient TemplateDesignClient { get; set; } = null!;
        [Inject] public ILocalStorageService LocalStorageService { get; set; } = null!;
        [Inject] public IExportService ExportService { get; set; } = null!;
        [Inject] public DebounceService DebounceService { get; set; } = null!;

        [Parameter]
        public Guid SubMenuId { get; set; }

        [Parameter]
        public string? ApplicationUrl { get; set; }
        [Parameter]
        public string? MenuUrl { get; set; }
        /// <summary>
        /// Holds the current page of rows, or null before the first successful load. The total row
        /// count is read from the first row's TotalCount. After an export it can hold every
        /// matching row instead of one page.
        /// </summary>
        public IEnumerable<DtoForSalesMaster>? SalesMasters { get; set; }

        /// <summary>
        /// Starts as a placeholder instance, so RefreshSalesMastersAsync can set ShowSpinner during
        /// the first load, before the real grid exists. The reference capture in BuildRenderTree
        /// later replaces it with the rendered grid.
        /// </summary>
        public ScomsGridView<DtoForSalesMaster> SalesMasterGridView { get; set; } = new();
        [Inject]
        public ISalesClient SalesClient { get; set; } = null!;

        [Inject]
        public IJSRuntime JsRuntime { get; set; } = null!;

        [Inject]
        public IToastService ToastService { get; set; } = null!;
        /// <summary>
        /// Holds all query state: dates, office, organisation type, paging, sort and search text.
        /// Each event handler edits it and then reloads, so whatever is left here is sent with the
        /// next request.
        /// </summary>
        public SalesFilter SalesFilter { get; set; } = new();
        /// <summary>
        /// Stores the grid's last sort so it can be passed back to the grid as SortField and
        /// SortingMode on each render.
        /// </summary>
        private ScomsGridView<DtoForSalesMaster>.GridSort GridSort { get; set; } = new();

        public DtoForSubMenus? SubMenu { get; set; }
        public bool ShowSalesEntryDialog { get; set; } = false;
        public bool ShowSalesReturnDialog { get; set; } = false;

        /// <summary>
        /// The add button passes 0 here. Edit and return buttons pass the row's MasterId.
        /// </summary>
        public int MasterId { get; set; } = 0;

        public bool ShowDocumentUploadDialog { get; set; } = false;
        /// <summary>
        /// Stores a voucher id, not a master id, although the documents dialog receives it as its
        /// MasterId parameter.
        /// </summary>
        public int VoucherIdForDocuments { get; set; } = 0;

        public bool ShowExportSpinner { get; set; } = false;
        public DtosForOrgnAuthResponse? AuthResponse { get; set; }

        public bool ShowPrintSpinner { get; set; } = false;
        public bool ShowPrintConfirmation { get; set; } = false;
        /// <summary>
        /// Set when the invoice preview closes. It is read again only when the user answers Yes to
        /// the print question.
        /// </summary>
        public int MasterIdToPrint { get; set; } = 0;

        /// <summary>
        /// The action column checks it for the "Orgn Admin" role before showing the edit button.
        /// </summary>
        public List<string>? Roles { get; set; }
        protected override async Task OnInitializedAsync()
        {
            // Allows one retry of the whole start-up sequence. The first HttpRequestException sets
            // retry, and the loop runs again. A second one shows a toast and stops. Any other
            // exception shows a toast, and the loop ends because retry is still false.
            bool hasUnauthorizedRetry = false;
            bool retry;
            do
            {
                retry = false;
                try
                {
                    ShowSpinner = true;

                    // The two URL parameters are prefixed with "/" before the lookup. The submenu
                    // found here supplies the header buttons and the Update permission checked in
                    // the action column.
                    this.SubMenu = MenuService.GetSubMenu($"/{this.ApplicationUrl}", $"/{this.MenuUrl}", this.SubMenuId);
                    AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo");
                    Roles = await AuthService.GetRolesFromClaimAsync(AuthStateProvider);

                    // The default range runs from the first day of the current month to today.
                    // Both ends are stored as strings produced by the date helpers.
                    SalesFilter.FromDate = StringHelper.FirstDateOfCurrentMonthInNepali().ToString();

                    SalesFilter.ToDate = NepDate.Extensions.Extensions.ToNepaliDate(DateTime.Now).ToString();
                    SalesFilter.OfficeId = (int)ScomsConfig.VOfficeId;
                    // Throws if orgnInfo is missing from local storage or has no office profile. The
                    // general catch below turns that into a toast, with no retry.
                    SalesFilter.OrgnTypes = AuthResponse!.TenantOfficesProfile!.OrgnType;
                    // The page size comes from the browser's calculatePageSize function, so it is
                    // known only after JS interop answers.
                    SalesFilter.PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize");

                    // This fetch handles its own errors inside RefreshSalesMastersAsync, so its
                    // failures do not reach the retry handling below.
                    await RefreshSalesMastersAsync();
                }
                catch (HttpRequestException ex)
                {
                    // This is the second HTTP failure in a row: show it and leave the loop.
                    if (hasUnauthorizedRetry)
                    {
                        HandleException.HttpRequestException(ex, ToastService);

                        break;
                    }

                    // This is the first HTTP failure: mark it and go round the loop once more.
                    retry = true;
                    hasUnauthorizedRetry = true;
                }
                catch (Exception ex)
                {
                    ToastService.ShowError(ex.Message);
                }
                finally
                {
                    // Runs after every pass, including one that is about to retry. The retry sets
                    // the spinner again at the top of the loop.
                    ShowSpinner = false;
                    StateHasChanged();

                }
            } while (retry);
        }
        /// <summary>
        /// Rows whose Ref equals "SRT" get the absolute value of each of their six amounts, so a
        /// NetAmount of -1500 becomes 1500. Sale rows are not touched. Because the sign is dropped,
        /// SetGridRowColor's row colour is what sets returns apart in the grid. The method expects
        /// SalesMasters to have been assigned.
        /// </summary>
        private void ShowReturnsPositive()
        {
            SalesMasters
                .Where(x => x.Ref == RefType.SRT.ToString())
                .ToList()
                .ForEach(x =>
                {
                    x.Discount = Math.Abs(x.Discount);
                    x.NetAmount = Math.Abs(x.NetAmount);
                    x.Tax = Math.Abs(x.Tax);
                    x.SubTotal = Math.Abs(x.SubTotal);
                    x.TaxableAmount = Math.Abs(x.TaxableAmount);
                    x.NonTaxableAmount = Math.Abs(x.NonTaxableAmount);
                });
        }

        /// <summary>
        /// Every reload takes this path. SalesMasters is assigned only after the fetch succeeds, so
        /// on an error the grid keeps its previous rows and the error appears as a toast. The grid
        /// spinner is cleared and the page re-rendered in every case.
        /// </summary>
        private async Task RefreshSalesMastersAsync()
        {
            try
            {
                SalesMasterGridView.ShowSpinner = true;
                SalesMasters = await SalesClient.GetSalesMastersAsync(SalesFilter);

                ShowReturnsPositive();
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
                SalesMasterGridView.ShowSpinner = false;
                StateHasChanged();
            }
        }
        /// <summary>
        /// The page number goes back to the first page, so a narrower range never opens on a page
        /// past its end.
        /// </summary>
        private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
        {
            SalesFilter.FromDate = dateRange.FromDate;
            SalesFilter.ToDate = dateRange.ToDate;
            SalesFilter.PageNumber = 1;

            await RefreshSalesMastersAsync();
        }
        /// <summary>
        /// The detail grid calls this through GetData when a master row is expanded. On any error
        /// it shows a toast and returns an empty sequence, so the detail grid shows no rows instead
        /// of failing.
        /// </summary>
        private async Task<IEnumerable<DtoForSalesDetail>> GetSalesDetailsAsync(DtoForSalesMaster salesMaster)
        {
            var salesDetails = Enumerable.Empty<DtoForSalesDetail>();

            try
            {
                salesDetails = await SalesClient.GetSalesDetailsAsync(salesMaster.MasterId);


                // Whether to drop signs is decided by the parent master row's Ref, not by any
                // field on the detail rows.
                if (salesMaster.Ref == RefType.SRT.ToString())
                {
                    salesDetails
                        .ToList()
                        .ForEach(x =>
                        {
                            x.Rate = Math.Abs(x.Rate);
                            x.Quantity = Math.Abs(x.Quantity);
                            x.SubTotal = Math.Abs(x.SubTotal);
                            x.Discount = Math.Abs(x.Discount);
                            x.Tax = Math.Abs(x.Tax);
                            x.NetAmount = Math.Abs(x.NetAmount);
                        });
                }
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }

            return salesDetails;
        }

        /// <summary>
        /// The grid's field name is stored in GridSort and turned into a server sort key. Any field
        /// without a case, such as SubTotal, Tax or SalesType, leaves SortBy as it was, while
        /// SortType still follows the new mode.
        /// </summary>
        private async Task OnSalesSortAsync(ScomsGridView<DtoForSalesMaster>.GridSort gridSort)
        {
            GridSort.SortingMode = gridSort.SortingMode;
            GridSort.Field = gridSort.Field;

            SalesFilter.SortBy = gridSort.Field switch
            {
                "RefNo" => SalesSortBy.RefNo,
                "SaveDate" => SalesSortBy.SaveDate,
                "AccountName" => SalesSortBy.AccountName,
                "CustomerPanNo" => SalesSortBy.CustomerPanNo,
                "Discount" => SalesSortBy.Discount, 
                "TaxableAmount" => SalesSortBy.TaxableAmount, 
                "NonTaxableAmount" => SalesSortBy.NonTaxableAmount, 
                "NetAmount" => SalesSortBy.NetAmount,
                "Remarks" => SalesSortBy.Remarks, 
                "CreatedByDisplayName" => SalesSortBy.CreatedByDisplayName, 
                _ => SalesFilter.SortBy
            };

            // Any mode other than Ascending or Descending maps to no sort.
            SalesFilter.SortType = gridSort.SortingMode switch
            {
                SortingMode.Ascending => CYRODEX.Shared.Enum.SortType.Ascending,
                SortingMode.Descending => CYRODEX.Shared.Enum.SortType.Descending,
                _ => CYRODEX.Shared.Enum.SortType.None,
            };
            // A new sort order starts from the first page again.
            SalesFilter.PageNumber = 1;

            await RefreshSalesMastersAsync();
        }

        /// <summary>
        /// Only the page number changes. Sort, search and dates stay as they are in SalesFilter.
        /// </summary>
        private async Task OnSalesPageChangedAsync(int pageNumber)
        {
            SalesFilter.PageNumber = pageNumber;
            await RefreshSalesMastersAsync();
        }

        /// <summary>
        /// The search text is stored at once, but the reload waits 500 ms of quiet, so fast typing
        /// sends one request. The page number goes back to the first page.
        /// </summary>
        private async Task SalesGlobalSearchAsync(string searchValue)
        {
            SalesFilter.GlobalSearch = searchValue;
            SalesFilter.PageNumber = 1;
            // The reload reads SalesFilter when it runs, so it uses the newest search text even if
            // earlier keystrokes changed it first.
            await DebounceService.DebounceAsync(async () =>
            {
                await RefreshSalesMastersAsync();
            }, 500);
        }
        /// <summary>
        /// Opens the entry dialog with MasterId 0.
        /// </summary>
        private void OnAddBtnClicked()
        {
            OpenSalesEntryDialog(0);
        }

        /// <summary>
        /// Sets the shared MasterId before raising the flag, so the dialog receives the chosen id
        /// when it is first rendered.
        /// </summary>
        private void OpenSalesEntryDialog(int masterId)
        {
            MasterId = masterId;
            ShowSalesEntryDialog = true;
        }

        /// <summary>
        /// The dialog always closes. The list reloads only when the dialog reports true.
        /// </summary>
        private async Task SubmitSalesEntryAsync(bool status)
        {
            ShowSalesEntryDialog = false;
            if (status)
            {
                await RefreshSalesMastersAsync();
            }
        }
        
        /// <summary>
        /// Uses the same shared MasterId as the entry dialog, but raises the return dialog's own
        /// flag.
        /// </summary>
        private void OpenSalesReturnDialog(int masterId)
        {
            MasterId = masterId;
            ShowSalesReturnDialog = true;
        }

        /// <summary>
        /// Like SubmitSalesEntryAsync: the dialog always closes, and the list reloads only when the
        /// result is true.
        /// </summary>
        private async Task SubmitSalesReturnAsync(bool status)
        {
            ShowSalesReturnDialog = false;
            if (status)
            {
                await RefreshSalesMastersAsync();
            }
        }

        /// <summary>
        /// Return rows ("SRT") get a different background colour from other rows, since their
        /// amounts are shown without sign.
        /// </summary>
        static string SetGridRowColor(DtoForSalesMaster sales)
        {
            return sales.Ref == RefType.SRT.ToString()
                ? "#FFEBEB"
                : "#fff";
        }

        /// <summary>
        /// The documents dialog is keyed by the row's VoucherId, not its MasterId.
        /// </summary>
        private void OpenDocumentsDialog(int voucherId)
        {
            VoucherIdForDocuments = voucherId;
            ShowDocumentUploadDialog = true;
        }

        /// <summary>
        /// Builds the headings and row data for export from what the grid shows. If only one page
        /// is loaded, it first loads all rows into the grid. On any error it shows a toast and
        /// returns two empty lists.
        /// </summary>
        private async Task<(List<string> columns, List<object> data)> PrepareExportDataAsync()
        {
            List<string>? columns;
            List<object>? data;

            try
            {
                ShowExportSpinner = true;

                // Only runs when the first row's TotalCount is larger than the number of rows
                // held. A null or empty SalesMasters makes the comparison false, so nothing is
                // fetched. Example: TotalCount 230 with 25 rows loaded asks for PageSize 230,
                // PageNumber 1.
                if (SalesMasters?.FirstOrDefault()?.TotalCount > SalesMasters?.Count())
                {
                    // PageNumber is set to 1 while PageSize grows to the total, so one page holds
                    // every row. OrgnTypes is not copied from SalesFilter.
                    var newSalesFilters = new SalesFilter()
                    {
                        PageSize = SalesMasters?.FirstOrDefault()?.TotalCount ?? 0,
                        PageNumber = 1,
                        GlobalSearch = SalesFilter?.GlobalSearch!,
                        OfficeId = (int)ScomsConfig.VOfficeId,
                        SortBy = SalesFilter!.SortBy,
                        SortType = SalesFilter!.SortType,
                        FromDate = SalesFilter?.FromDate!,
                        ToDate = SalesFilter?.ToDate!,
                    };

                    // SalesMasters now holds every row. The rows shown become the full list until
                    // the next refresh. These rows are passed through the same SRT Abs step, so
                    // returns show positive.
                    SalesMasters = await SalesClient.GetSalesMastersAsync(newSalesFilters);
                    ShowReturnsPositive();

                    // Re-renders and yields so the grid takes in the full DataSource before its
                    // visible data is read below.
                    StateHasChanged();
                    await Task.Yield();
                }

                // Columns and data come from the grid itself, so the export matches its visible
                // columns and current sort.
                columns = SalesMasterGridView.GetVisibleColumns()?.Select(x => x.Heading).ToList();
                data = SalesMasterGridView.GetVisibleData();

                return (columns, data)!;
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                ShowExportSpinner = false;
                StateHasChanged();
            }

            return (new List<string>(), new List<object>());
        }

        /// <summary>
        /// Gets the rows through PrepareExportDataAsync and passes them to the PDF export. The
        /// title shows the filter's date range.
        /// </summary>
        private async Task ExportToPdfAsync()
        {
            try
            {
                ShowExportSpinner = true;

                var (columns, data) = await PrepareExportDataAsync();

                await ExportService.ExportToPdfAsync(
                       columns,
                       data,
                       title: $"Sales Register - {SalesFilter.FromDate} to {SalesFilter.ToDate}"
                       );
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                ShowExportSpinner = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Same flow as the PDF export. Excel gets the file name "SalesRegister" and one header row
        /// holding a single cell with the date range.
        /// </summary>
        private async Task ExportToExcelAsync()
        {
            try
            {
                ShowExportSpinner = true;

                var (columns, data) = await PrepareExportDataAsync();

                await ExportService.ExportToExcelAsync(
                       columns,
                       data,
                       "SalesRegister",
                       headerDetails: [[$"Sales Register - {SalesFilter.FromDate} to {SalesFilter.ToDate}"]]
                       );
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                ShowExportSpinner = false;
                StateHasChanged();
            }
        }
        /// <summary>
        /// Returns true when the grid is missing, has no sorted data, or holds no rows. The "is not
        /// true" check treats a null result as disabled.
        /// </summary>
        private bool DisableExportBtn()
        {
            return SalesMasterGridView?.SortedDataSource?.Any() is not true;
        }

        /// <summary>
        /// Generates the invoice PDF for one master. When the preview is closed, the callback
        /// stores the id and opens the confirmation dialog. Errors show as a toast, and the print
        /// spinner is cleared in every case.
        /// </summary>
        private async Task PrintSalesAsync(int masterId)
        {
            try
            {
                ShowPrintSpinner = true;

                await PdfGenerationService.GenerateSalesInvoicePdfAsync(masterId, "", onCloseCallback: () =>
                {
                    ShowPrintConfirmation = true;
                    MasterIdToPrint = masterId;
                    StateHasChanged();
                });
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                ShowPrintSpinner = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// No only closes the dialog. Yes starts the print-count update on a background task
        /// without waiting for it, then closes the dialog at once. PrintedBy is the staff id from
        /// the stored organisation info, as a string.
        /// </summary>
        private void SubmitPrintConfirmation(bool status)
        {
            if (!status)
            {
                ShowPrintConfirmation = false;
            }
            else
            {
                Task.Run(async () =>
                {
                    await SalesClient.UpdateSalesPrintCountAsync(new DtoForSalesPrint { MasterId = MasterIdToPrint, PrintedBy = AuthResponse!.EmployeeInfo!.StaffId.ToString() });
                });
                ShowPrintConfirmation = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Sequence numbers are fixed for each call site, so the renderer can match elements
        /// between renders. Calls inside loops reuse the same numbers on each pass. The print
        /// spinner, the dialogs and the confirmation dialog are added whether or not the page
        /// spinner is showing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Overlays a centred spinner while an invoice PDF is being generated.
            if (ShowPrintSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.AddComponentParameter(1, "Centered", true);
                builder.AddComponentParameter(2, "Label", "Exporting PDF...");
                builder.CloseComponent();
            }

            // While the page is loading, the card and grid are left out entirely, so the grid
            // reference is not captured until loading ends.
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(3);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "card");
                builder.AddAttribute(6, "style", $"border-top: 3px solid {ScomsConfig.ColorPalette?.Primary}");
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "card-header py-1 px-2");
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "d-flex gap-1 align-items-md-center flex-column flex-md-row");

                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "d-flex gap-1");
                // Header buttons come from the submenu's actions. A missing submenu renders none.
                // The "addBtn" action is skipped for head-office organisations.
                foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
                {
                    if (action.Key == "addBtn" && AuthResponse?.TenantOfficesProfile?.OrgnType == OrgnTypes.HeadOffice)
                    {
                        continue;
                    }

                    builder.OpenComponent<ScomsButton>(13);
                    builder.AddComponentParameter(14, "Title", action.Title);
                    builder.AddComponentParameter(15, "ButtonClass", action.ButtonClass);
                    builder.AddComponentParameter(16, "TooltipPosition", TooltipPosition.Bottom);
                    // Click handling and disabled state go to ActionService, which gets this
                    // component and the action's Function or Method string.
                    builder.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                    builder.AddComponentParameter(18, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                    builder.AddAttribute(19, "ChildContent", (RenderFragment)(iconBuilder =>
                    {
                        iconBuilder.OpenElement(20, "i");
                        iconBuilder.AddAttribute(21, "class", action?.Icon);
                        iconBuilder.CloseElement();
                    }));
                    builder.CloseComponent();
                }
                builder.CloseElement();

                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "d-flex gap-1 flex-column flex-md-row");
                builder.OpenComponent<CYRODEXDateRangePicker>(25);
                builder.AddComponentParameter(26, "OnDateRangeChanged", EventCallback.Factory.Create<CYRODEXDateRange>(this, OnDateRangeChangedAsync));
                builder.AddComponentParameter(27, "Width", "400px");
                builder.AddComponentParameter(28, "MobileWidth", "100%");
                builder.AddComponentParameter(29, "FromDate", SalesFilter.FromDate);
                builder.AddComponentParameter(30, "ToDate", SalesFilter.ToDate);
                builder.CloseComponent();
                builder.CloseElement();

                // In the flex row, this auto-margin spacer takes the free space and pushes the
                // search box to the far end.
                builder.AddMarkupContent(31, "<div class=\"mx-auto\"></div>");

                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "flex-grow-1 flex-md-grow-0");
                builder.OpenComponent<ScomsTextBox>(34);
                builder.AddComponentParameter(35, "Placeholder", "Search");
                // Each keystroke goes to the debounced search. ValueChanged also writes the value
                // into the filter.
                builder.AddComponentParameter(36, "OnInput", EventCallback.Factory.Create<string>(this, SalesGlobalSearchAsync));
                builder.AddComponentParameter(37, "Value", SalesFilter.GlobalSearch);
                builder.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SalesFilter.GlobalSearch = value));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // Paging is done on the server. The grid gets one page of rows, the filter's page
                // size and page number, and the total row count to work out its page links.
                builder.OpenComponent<ScomsGridView<DtoForSalesMaster>>(40);
                builder.AddComponentParameter(41, "DataSource", SalesMasters);
                builder.AddComponentParameter(42, "EnableSorting", true);
                builder.AddComponentParameter(43, "EnableDynamicPagination", true);
                builder.AddComponentParameter(44, "PageSize", SalesFilter.PageSize);
                builder.AddComponentParameter(45, "CurrentPage", SalesFilter.PageNumber);
                // Every row carries the total count, so the first row is read. With no rows the
                // total is 0.
                builder.AddComponentParameter(46, "TotalRows", SalesMasters?.FirstOrDefault()?.TotalCount ?? 0);
                builder.AddComponentParameter(47, "SetGridRowColor", (Func<DtoForSalesMaster, string>)SetGridRowColor);
                builder.AddComponentParameter(48, "OnSort", EventCallback.Factory.Create<ScomsGridView<DtoForSalesMaster>.GridSort>(this, OnSalesSortAsync));
                builder.AddComponentParameter(49, "OnPageChanged", EventCallback.Factory.Create<int>(this, OnSalesPageChangedAsync));
                builder.AddComponentParameter(50, "SortField", GridSort.Field);
                builder.AddComponentParameter(51, "SortingMode", GridSort.SortingMode);
                builder.AddComponentParameter(52, "EnablePagination", true);
                builder.AddAttribute(53, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<GridColumns>(54);
                    gridBuilder.AddAttribute(55, "ChildContent", (RenderFragment)(columnsBuilder =>
                    {
                        // Each pair is a heading and a DtoForSalesMaster property name. The names
                        // that OnSalesSortAsync maps must match these field strings for server
                        // sorting to apply.
                        var masterColumns = new[]
                        {
                            ("Ref No.", "RefNo"),
                            ("Date", "SaveDate"),
                            ("Customer", "AccountName"),
                            ("Pan No.", "CustomerPanNo"),
                            ("Total Sales", "SubTotal"),
                            ("Discount", "Discount"),
                            ("Taxable Sales", "TaxableAmount"),
                            ("Non Taxable Sales", "NonTaxableAmount"),
                            ("Tax", "Tax"),
                            ("Net Amount", "NetAmount"),
                            ("Pay Type", "SalesType"),
                            ("Sales By", "CreatedByDisplayName"),
                        };

                        foreach (var (heading, field) in masterColumns)
                        {
                            columnsBuilder.OpenComponent<GridColumn>(56);
                            columnsBuilder.AddComponentParameter(57, "Heading", heading);
                            columnsBuilder.AddComponentParameter(58, "Field", field);
                            columnsBuilder.CloseComponent();
                        }

                        columnsBuilder.OpenComponent<GridColumn>(104);
                        columnsBuilder.AddComponentParameter(105, "Exportable", false);
                        columnsBuilder.AddComponentParameter(106, "Heading", "Action");
                        // The action column is marked not exportable. Its template receives each
                        // row as object and casts it back to DtoForSalesMaster.
                        columnsBuilder.AddAttribute(107, "Template", (RenderFragment<object>)(context => actionsBuilder =>
                        {
                            var salesMaster = (context as DtoForSalesMaster)!;

                            // The edit button needs the "Orgn Admin" role and an organisation type
                            // other than head office.
                            if (Roles?.Contains("Orgn Admin") == true
                                && AuthResponse?.TenantOfficesProfile?.OrgnType != OrgnTypes.HeadOffice)
                            {
                                actionsBuilder.OpenComponent<ScomsButton>(108);
                                actionsBuilder.AddComponentParameter(109, "Title", "Edit/View Sales");
                                actionsBuilder.AddComponentParameter(110, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenSalesEntryDialog(salesMaster.MasterId)));
                                actionsBuilder.AddComponentParameter(111, "ButtonClass", "p-0 m-0 brand-color");
                                actionsBuilder.AddAttribute(112, "ChildContent", (RenderFragment)(iconBuilder =>
                                {
                                    iconBuilder.AddMarkupContent(113, "<i class=\"fa fa-edit\"></i>");
                                }));
                                actionsBuilder.CloseComponent();
                            }

                            // The Update permission on the submenu gates the return, documents and
                            // print buttons together. The return button also needs the row's Ref
                            // to be "SAL".
                            if (SubMenu?.OperationPermissions?.Contains(PermissionType.Update) == true)
                            {
                                if (salesMaster.Ref == RefType.SAL.ToString())
                                {
                                    actionsBuilder.OpenComponent<ScomsButton>(114);
                                    actionsBuilder.AddComponentParameter(115, "Title", "Sales Return");
                                    actionsBuilder.AddComponentParameter(116, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenSalesReturnDialog(salesMaster.MasterId)));
                                    actionsBuilder.AddComponentParameter(117, "ButtonClass", "p-0 m-0 brand-color");
                                    actionsBuilder.AddAttribute(118, "ChildContent", (RenderFragment)(iconBuilder =>
                                    {
                                        iconBuilder.AddMarkupContent(119, "<i class=\"fa fa-shuffle\"></i>");
                                    }));
                                    actionsBuilder.CloseComponent();
                                }

                                actionsBuilder.OpenComponent<ScomsButton>(120);
                                actionsBuilder.AddComponentParameter(121, "Title", "Documents");
                                actionsBuilder.AddComponentParameter(122, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDocumentsDialog(salesMaster.VoucherId)));
                                actionsBuilder.AddComponentParameter(123, "ButtonClass", "border-0 p-0 px-1 m-0 brand-color");
                                actionsBuilder.AddAttribute(124, "ChildContent", (RenderFragment)(iconBuilder =>
                                {
                                    iconBuilder.AddMarkupContent(125, "<i class=\"fa fa-image\"></i>");
                                }));
                                actionsBuilder.CloseComponent();

                                actionsBuilder.OpenComponent<ScomsButton>(126);
                                actionsBuilder.AddComponentParameter(127, "Title", "Print Invoice");
                                actionsBuilder.AddComponentParameter(128, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PrintSalesAsync(salesMaster.MasterId)));
                                actionsBuilder.AddComponentParameter(129, "ButtonClass", "border-0 p-0 px-1 m-0 text-danger");
                                actionsBuilder.AddAttribute(130, "ChildContent", (RenderFragment)(iconBuilder =>
                                {
                                    iconBuilder.AddMarkupContent(131, "<i class=\"fa fa-file-pdf\"></i>");
                                }));
                                actionsBuilder.CloseComponent();
                            }
                        }));
                        columnsBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }));
                // Each expanded master row gets its own detail grid. The GetData closure captures
                // that row, so details load only when the row is opened.
                builder.AddAttribute(132, "DetailTemplate", (RenderFragment<DtoForSalesMaster>)(salesMaster => detailBuilder =>
                {
                    detailBuilder.OpenComponent<ScomsGridView<DtoForSalesDetail>>(133);
                    detailBuilder.AddComponentParameter(134, "GetData", (Func<Task<IEnumerable<DtoForSalesDetail>>>)(() => GetSalesDetailsAsync(salesMaster)));
                    detailBuilder.AddComponentParameter(135, "EnableSorting", true);
                    detailBuilder.AddComponentParameter(136, "SpinnerContainerHeight", "100px");
                    detailBuilder.AddAttribute(137, "ChildContent", (RenderFragment)(detailGridBuilder =>
                    {
                        detailGridBuilder.OpenComponent<GridColumns>(138);
                        detailGridBuilder.AddAttribute(139, "ChildContent", (RenderFragment)(detailColumnsBuilder =>
                        {
                            var detailColumns = new[]
                            {
                                ("Code", "ItemCode"),
                                ("Item", "ItemName"),
                                ("Rate", "Rate"),
                                ("Quantity", "Quantity"),
                                ("Sub Total", "SubTotal"),
                                ("Discount", "Discount"),
                                ("Tax", "Tax"),
                                ("Net Amount", "NetAmount"),
                            };

                            foreach (var (heading, field) in detailColumns)
                            {
                                detailColumnsBuilder.OpenComponent<GridColumn>(140);
                                detailColumnsBuilder.AddComponentParameter(141, "Heading", heading);
                                detailColumnsBuilder.AddComponentParameter(142, "Field", field);
                                detailColumnsBuilder.CloseComponent();
                            }
                        }));
                        detailGridBuilder.CloseComponent();
                    }));
                    detailBuilder.CloseComponent();
                }));
                // Replaces the placeholder grid instance, so export and the spinner flag work with
                // the rendered grid.
                builder.AddComponentReferenceCapture(171, value => SalesMasterGridView = (ScomsGridView<DtoForSalesMaster>)value);
                builder.CloseComponent();
            }

            // Each dialog is in the tree only while its flag is true, so closing it removes it and
            // reopening creates a fresh one with the current MasterId.
            if (ShowSalesEntryDialog)
            {
                builder.OpenComponent<SalesEntryComponent>(172);
                builder.AddComponentParameter(173, "MasterId", MasterId);
                builder.AddComponentParameter(174, "CloseDialog", EventCallback.Factory.Create<bool>(this, SubmitSalesEntryAsync));
                builder.CloseComponent();
            }

            if (ShowSalesReturnDialog)
            {
                builder.OpenComponent<SalesReturnEntryComponent>(175);
                builder.AddComponentParameter(176, "MasterId", MasterId);
                builder.AddComponentParameter(177, "CloseDialog", EventCallback.Factory.Create<bool>(this, SubmitSalesReturnAsync));
                builder.CloseComponent();
            }

            if (ShowDocumentUploadDialog)
            {
                builder.OpenComponent<VoucherDocumentsComponent>(178);
                // The voucher id is passed through the component's MasterId parameter.
                builder.AddComponentParameter(179, "MasterId", VoucherIdForDocuments);
                builder.AddComponentParameter(180, "DocumentsDialogTitle", "Evidences");
                // The dialog's bool result is not used. Closing just clears the flag.
                builder.AddComponentParameter(181, "OnClose", EventCallback.Factory.Create<bool>(this, () => ShowDocumentUploadDialog = false));
                builder.CloseComponent();
            }

            // The confirmation dialog is always rendered, and ShowPrintConfirmation decides
            // whether it is shown. Its answer goes to SubmitPrintConfirmation.
            builder.OpenComponent<ScomsDialog>(182);
            builder.AddComponentParameter(183, "ShowDialog", ShowPrintConfirmation);
            builder.AddComponentParameter(184, "PrimaryButtonText", "Yes");
            builder.AddComponentParameter(185, "SecondaryButtonText", "No");
            builder.AddComponentParameter(186, "Width", "400px");
            builder.AddComponentParameter(187, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitPrintConfirmation));
            builder.AddAttribute(188, "Title", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(189, "Confirmation");
            }));
            builder.AddAttribute(190, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.AddMarkupContent(191, "<p>Have you printed the invoice?</p>");
            }));
            builder.CloseComponent();
        }
    }

}
