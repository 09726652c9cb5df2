/*
 * Shows a sortable, searchable, paged grid of report rows (bill number, customer, amounts, tax and
 * print status) for a date range, and exports them to PDF or Excel. Initialization fills one
 * shared filter object from the submenu, the stored organization info and a page size from
 * JavaScript, then loads the first page. Each handler for date range, search, sort or pager edits
 * that filter and calls the refresh method, which refetches and asks for a re-render. The render
 * tree is built by hand, and the rendered grid is captured by reference so export code can read
 * its visible columns and rows.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Grid.Enum;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System.Net.Http;
using Blazored.LocalStorage;
using Allevik.Scoms.Shared.Interface.Pos;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;


namespace Allevik.Scoms.Inventory.Components.Reports
{
    /// <summary>
    /// Every fetch goes through MaterializedViewsFilter, so the grid's data always reflects the
    /// last filter sent, except during export, which sends its own copy.
    /// </summary>
    public class InventoryMaterializedViewReportComponent : ComponentBase
    {
        [Inject] public IExportService ExportService { get; set; } = null!;
        [Inject] public ILocalStorageService LocalStorageService { get; set; } = null!;
        [Inject] public IJSRuntime JsRuntime { get; set; } = null!;

        [Inject] public IToastService ToastService { get; set; } = null!;
        [Inject] public IInventoryReportClient ReportClient { get; set; } = null!;
        /// <summary>
        /// Together with ApplicationUrl and MenuUrl, this picks the submenu whose actions become
        /// the header buttons.
        /// </summary>
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string ApplicationUrl { get; set; }
        [Parameter] public string MenuUrl { get; set; }

        public DtoForSubMenus SubMenu { get; set; } = null!;
        /// <summary>
        /// Holds one page of rows as returned by the report client; each row also carries
        /// TotalCount, which the pager and export read from the first row.
        /// </summary>
        public IEnumerable<DtoForMaterializedViews> MaterializedViews { get; set; } = null!;
        public bool ShowSpinner { get; set; }
        /// <summary>
        /// Starts as a placeholder instance and is replaced by the reference capture when the grid
        /// first renders, so before that, ShowSpinner is set on the placeholder.
        /// </summary>
        public ScomsGridView<DtoForMaterializedViews> MaterializedViewsGridView { get; set; } = new();
        /// <summary>
        /// Remembers the last sort the grid reported, so it can be passed back as SortField and
        /// SortingMode and the grid keeps its sort indicator across re-renders.
        /// </summary>
        private ScomsGridView<DtoForMaterializedViews>.GridSort GridSort { get; set; } = new();
        public MaterializedViewsFilter MaterializedViewsFilter { get; set; } = new();
        public DtosForOrgnAuthResponse AuthResponse { get; set; }
        /// <summary>
        /// Drives the "Exporting..." spinner, which is drawn over the page independently of
        /// ShowSpinner.
        /// </summary>
        public bool ShowExportSpinner { get; set; }
        /// <summary>
        /// Every step runs inside one try, so a failure at any step skips the ones after it,
        /// including the first data load, and shows a toast instead.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                // The URLs get a leading slash added, so an ApplicationUrl of "inventory" is
                // looked up as "/inventory".
                SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
                // ConfigureAwait(false) lets the continuation leave the renderer's context, which
                // is why re-renders below go through InvokeAsync.
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                MaterializedViewsFilter.OfficeId = (int)ScomsConfig.VOfficeId;
                MaterializedViewsFilter.FromDate = StringHelper.FirstDateOfCurrentMonthInNepali().ToString();
                MaterializedViewsFilter.ToDate = NepDate.NepaliDate.Now.ToString();
                // Needs stored org info with an office profile: if either is missing, the nullable
                // is empty, Value throws, and the generic catch shows its message.
                MaterializedViewsFilter.OrgnTypes = (AuthResponse?.TenantOfficesProfile?.OrgnType).Value;
                // The page size comes from a JavaScript function the host page must define; if the
                // call fails, the catch below runs and no data is loaded.
                MaterializedViewsFilter.PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
                // Runs last, so the first request already carries office, dates, organization type
                // and page size.
                await RefreshMaterializedViewAsync().ConfigureAwait(false);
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
            }
        }

        /// <summary>
        /// Fetches the page described by the current filter into MaterializedViews; errors are
        /// shown as toasts and the previous rows are left in place.
        /// </summary>
        private async Task RefreshMaterializedViewAsync()
        {
            try
            {
                // Shows the spinner on the grid while the request runs, rather than hiding the
                // whole card the way ShowSpinner does.
                MaterializedViewsGridView.ShowSpinner = true;
                MaterializedViews = await ReportClient.GetMaterializedViewsAsync(MaterializedViewsFilter).ConfigureAwait(false);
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
                MaterializedViewsGridView.ShowSpinner = false;
                // Not awaited; InvokeAsync marshals StateHasChanged back to the renderer's
                // dispatcher, because after ConfigureAwait(false) this code may run outside it.
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Unlike the date-range handler, this one and the next keep the current page number.
        /// </summary>
        private async Task OnFromDateChangedAsync(string fromDate)
        {
            MaterializedViewsFilter.FromDate = fromDate;
            await RefreshMaterializedViewAsync().ConfigureAwait(false);
        }

        private async Task OnToDateChangedAsync(string toDate)
        {
            MaterializedViewsFilter.ToDate = toDate;
            await RefreshMaterializedViewAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Sets both ends of the range at once, so only one request is sent per picker change.
        /// </summary>
        private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
        {
            MaterializedViewsFilter.FromDate = dateRange.FromDate;
            MaterializedViewsFilter.ToDate = dateRange.ToDate;
            MaterializedViewsFilter.PageNumber = 1;
            await RefreshMaterializedViewAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Turns the grid's field name into the sort enum the server expects, resets to the first
        /// page and refetches.
        /// </summary>
        private async Task OnMaterializedViewSortAsync(ScomsGridView<DtoForMaterializedViews>.GridSort gridSort)
        {
            GridSort.SortingMode = gridSort.SortingMode;
            GridSort.Field = gridSort.Field;


            // Field names are the grid column Field strings; an unknown field keeps the previous
            // SortBy. The "Payment Method" column binds PaymentType, so it matches the PaymentType
            // case, not the "PaymentMethod" literal.
            MaterializedViewsFilter.SortBy = gridSort.Field switch
            {
                nameof(DtoForMaterializedViews.FiscalYear) => MaterializedViewsSortBy.FiscalYear,
                nameof(DtoForMaterializedViews.RefNo) => MaterializedViewsSortBy.RefNo,
                nameof(DtoForMaterializedViews.CustomerName) => MaterializedViewsSortBy.CustomerName,
                nameof(DtoForMaterializedViews.CustomerPan) => MaterializedViewsSortBy.CustomerPan,
                nameof(DtoForMaterializedViews.BillDate) => MaterializedViewsSortBy.BillDate,
                nameof(DtoForMaterializedViews.Amount) => MaterializedViewsSortBy.Amount,
                nameof(DtoForMaterializedViews.Discount) => MaterializedViewsSortBy.Discount,
                nameof(DtoForMaterializedViews.TaxableAmount) => MaterializedViewsSortBy.TaxableAmount,
                nameof(DtoForMaterializedViews.NonTaxableAmount) => MaterializedViewsSortBy.NonTaxableAmount,
                nameof(DtoForMaterializedViews.TaxAmount) => MaterializedViewsSortBy.TaxAmount,
                nameof(DtoForMaterializedViews.TotalAmount) => MaterializedViewsSortBy.TotalAmount,
                nameof(DtoForMaterializedViews.SyncWithIrd) => MaterializedViewsSortBy.SyncWithIrd,
                nameof(DtoForMaterializedViews.IsBillActive) => MaterializedViewsSortBy.IsBillActive,
                nameof(DtoForMaterializedViews.IsBillPrinted) => MaterializedViewsSortBy.IsBillPrinted,
                nameof(DtoForMaterializedViews.PrintedTime) => MaterializedViewsSortBy.PrintedTime,
                nameof(DtoForMaterializedViews.EnteredBy) => MaterializedViewsSortBy.EnteredBy,
                nameof(DtoForMaterializedViews.PrintedBy) => MaterializedViewsSortBy.PrintedBy,
                nameof(DtoForMaterializedViews.IsRealTime) => MaterializedViewsSortBy.IsRealTime,
                "PaymentMethod" => MaterializedViewsSortBy.PaymentMethod,
                nameof(DtoForMaterializedViews.PaymentType) => MaterializedViewsSortBy.PaymentType,
                nameof(DtoForMaterializedViews.VatRefundAmount) => MaterializedViewsSortBy.VatRefundAmount,
                nameof(DtoForMaterializedViews.TransactionId) => MaterializedViewsSortBy.TransactionId,
                _ => MaterializedViewsFilter.SortBy
            };
            // Any mode other than ascending or descending, for example a cleared sort, sends
            // SortType.None.
            MaterializedViewsFilter.SortType =
                gridSort.SortingMode switch
                {
                    SortingMode.Ascending => SortType.Ascending,
                    SortingMode.Descending => SortType.Descending,
                    _ => SortType.None
                };
            MaterializedViewsFilter.PageNumber = 1;
            await RefreshMaterializedViewAsync().ConfigureAwait(false);
        }

        private async Task OnMaterializedViewPageChangedAsync(int pageNumber)
        {
            // PageNumber is set here by the pager. A new search, sort or date range returns to the
            // first page.
            MaterializedViewsFilter.PageNumber = pageNumber;
            await RefreshMaterializedViewAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Wired to the search box's OnInput, so each typed change sends a new request from page 1.
        /// </summary>
        private async Task MaterializedViewsGlobalSearchAsync(string searchValue)
        {
            MaterializedViewsFilter.GlobalSearch = searchValue;
            MaterializedViewsFilter.PageNumber = 1;
            await RefreshMaterializedViewAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the visible column headings and rows from the grid; on any error it shows a
        /// toast and returns two empty lists, so the export call still runs with no data.
        /// </summary>
        private async Task<(List<string> headings, List<object> data)> PrepareExportDataAsync()
        {
            try
            {
                ShowExportSpinner = true;

                // Refetches only when the loaded page is partial: with TotalCount 250 and 25 rows
                // loaded, 250 > 25, so all 250 are fetched. With no rows, FirstOrDefault is null,
                // the comparison is false, and nothing is fetched.
                if (MaterializedViews?.FirstOrDefault()?.TotalCount > MaterializedViews?.Count())
                {
                    // The grid's filter is copied, but the refetch starts from the first page with
                    // the enlarged page size.
                    var exportFilter = new MaterializedViewsFilter
                    {
                        PageSize = MaterializedViews?.FirstOrDefault()?.TotalCount ?? default,
                        PageNumber = 1,
                        OfficeId = MaterializedViewsFilter.OfficeId,
                        OrgnTypes = MaterializedViewsFilter.OrgnTypes,
                        GlobalSearch = MaterializedViewsFilter?.GlobalSearch,
                        SortBy = (MaterializedViewsFilter?.SortBy).Value,
                        SortType = (MaterializedViewsFilter?.SortType).Value,
                        FromDate = MaterializedViewsFilter?.FromDate,
                        ToDate = MaterializedViewsFilter?.ToDate
                    };

                    // Replaces MaterializedViews, so after an export the grid holds the full
                    // result set instead of the current page.
                    MaterializedViews = await ReportClient.GetMaterializedViewsAsync(exportFilter).ConfigureAwait(false);
                    // Awaited so the grid receives the full rows as its DataSource before its
                    // visible data is read below.
                    await InvokeAsync(StateHasChanged);
                }

                // Headings and rows both come from the grid, so hidden columns are left out of the
                // export.
                var columns = MaterializedViewsGridView.GetVisibleColumns()?.Select(x => x.Heading)?.ToList();
                var data = MaterializedViewsGridView.GetVisibleData();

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
            // Reached only when the catch above ran.
            return (new List<string>(), new List<object>());
        }

        /// <summary>
        /// Builds the export data first, then sends it with a title that contains the current date
        /// range.
        /// </summary>
        private async Task ExportToPdfAsync()
        {
            try
            {
                ShowExportSpinner = true;
                var (columns, data) = await PrepareExportDataAsync();
                // With FromDate "2081-01-01" and ToDate "2081-01-15", the title is "Materialized
                // View Report (2081-01-01 - 2081-01-15)".
                await ExportService.ExportToPdfAsync(columns, data, null, $"Materialized View Report ({MaterializedViewsFilter.FromDate} - {MaterializedViewsFilter.ToDate})").ConfigureAwait(false);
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
                var (columns, data) = await PrepareExportDataAsync();
                // The third argument is the file name, built from the same dates with underscores,
                // for example Materialized_Views_2081-01-01_to_2081-01-15.
                await ExportService.ExportToExcelAsync(columns, data, $"Materialized_Views_{MaterializedViewsFilter.FromDate}_to_{MaterializedViewsFilter.ToDate}", null, $"Materialized View Report ({MaterializedViewsFilter.FromDate} - {MaterializedViewsFilter.ToDate})").ConfigureAwait(false);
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

        /// <summary>
        /// True when the grid is missing, has no sorted data or has an empty list, so export stays
        /// disabled until rows are shown.
        /// </summary>
        private bool DisableExportBtn() => MaterializedViewsGridView?.SortedDataSource?.Any() != true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Rendered in addition to the card, so an export does not hide the grid.
            if (ShowExportSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.AddComponentParameter(1, "Centered", true);
                builder.AddComponentParameter(2, "Label", "Exporting...");
                builder.CloseComponent();
            }

            // While initialization runs, only a plain spinner is drawn and the card with the grid
            // is not rendered at all.
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(3);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "card");
                builder.AddAttribute(6, "style", "border-top: 3px solid " + ScomsConfig.ColorPalette?.Primary);
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "card-header py-1 px-2");
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "d-flex gap-1 flex-wrap align-items-md-center flex-column flex-md-row");

                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "mt-auto");
                // A submenu that is null or has no actions gives an empty list, so no buttons are
                // drawn.
                foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
                {
                    builder.OpenComponent<ScomsButton>(13);
                    builder.AddComponentParameter(14, "Title", ((DtoForMenuDetails)action).Title);
                    builder.AddComponentParameter(15, "ButtonClass", action.ButtonClass);
                    builder.AddComponentParameter(16, "TooltipPosition", TooltipPosition.Bottom);
                    // Each foreach iteration has its own action variable, so every button's lambda
                    // calls the handler with its own action's Function.
                    builder.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                    builder.AddComponentParameter(18, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                    // The button's content is just an icon element whose class is the action's
                    // Icon.
                    builder.AddAttribute(19, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenElement(20, "i");
                        content.AddAttribute(21, "class", ((DtoForMenuDetails)action)?.Icon);
                        content.CloseElement();
                    }));
                    builder.CloseComponent();
                }
                builder.CloseElement();

                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "d-flex gap-1 mt-auto flex-column flex-md-row");
                builder.OpenComponent<CYRODEXDateRangePicker>(25);
                // Only the combined range callback is wired; the picker shows the filter's current
                // dates through FromDate and ToDate.
                builder.AddComponentParameter(26, "OnDateRangeChanged", EventCallback.Factory.Create<CYRODEXDateRange>(this, OnDateRangeChangedAsync));
                builder.AddComponentParameter(27, "Width", "400px");
                builder.AddComponentParameter(28, "MobileWidth", "100%");
                builder.AddComponentParameter(29, "FromDate", MaterializedViewsFilter.FromDate);
                builder.AddComponentParameter(30, "ToDate", MaterializedViewsFilter.ToDate);
                builder.CloseComponent();
                builder.CloseElement();

                // An empty div with mx-auto pushes the search box to the right edge of the header
                // row in wide layouts.
                builder.AddMarkupContent(31, "<div class=\"mx-auto\"></div>");

                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "mt-auto");
                builder.OpenElement(34, "div");
                builder.OpenComponent<ScomsTextBox>(35);
                builder.AddComponentParameter(36, "Placeholder", "Search");
                // OnInput triggers the search request, while ValueChanged below only stores the
                // text in the filter without fetching.
                builder.AddComponentParameter(37, "OnInput", EventCallback.Factory.Create<string>(this, MaterializedViewsGlobalSearchAsync));
                builder.AddComponentParameter(38, "Value", MaterializedViewsFilter.GlobalSearch);
                builder.AddComponentParameter(39, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { MaterializedViewsFilter.GlobalSearch = value; }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenComponent<ScomsGridView<DtoForMaterializedViews>>(41);
                builder.AddComponentParameter(42, "DataSource", MaterializedViews);
                builder.AddComponentParameter(43, "EnableSorting", true);
                builder.AddComponentParameter(44, "EnableDynamicPagination", true);
                builder.AddComponentParameter(45, "PageSize", MaterializedViewsFilter.PageSize);
                builder.AddComponentParameter(46, "CurrentPage", MaterializedViewsFilter.PageNumber);
                // TotalRows is read from the first row's TotalCount, or 0 when there are no rows,
                // so the pager can show pages beyond the loaded one.
                builder.AddComponentParameter(47, "TotalRows", MaterializedViews?.FirstOrDefault()?.TotalCount ?? 0);
                builder.AddComponentParameter(48, "OnSort", EventCallback.Factory.Create<ScomsGridView<DtoForMaterializedViews>.GridSort>(this, OnMaterializedViewSortAsync));
                builder.AddComponentParameter(49, "OnPageChanged", EventCallback.Factory.Create<int>(this, OnMaterializedViewPageChangedAsync));
                // Passing back the remembered sort keeps the grid's header indicator in line with
                // the order the server returned.
                builder.AddComponentParameter(50, "SortField", GridSort.Field);
                builder.AddComponentParameter(51, "SortingMode", GridSort.SortingMode);
                builder.AddComponentParameter(52, "EnablePagination", true);
                builder.AddAttribute(53, "ChildContent", (RenderFragment)(gridContent =>
                {
                    gridContent.OpenComponent<GridColumns>(54);
                    // Columns are declared through a static method, since they depend on nothing
                    // in the component's state.
                    gridContent.AddAttribute(55, "ChildContent", (RenderFragment)BuildGridColumns);
                    gridContent.CloseComponent();
                }));
                // Stores the rendered grid so that spinner, export and DisableExportBtn act on the
                // real instance instead of the placeholder.
                builder.AddComponentReferenceCapture(152, value => MaterializedViewsGridView = (ScomsGridView<DtoForMaterializedViews>)value);
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Plain columns advance the sequence by 4 (for example 56 to 60) and templated ones by 9,
        /// which keeps each column's sequence numbers apart from the next column's.
        /// </summary>
        private static void BuildGridColumns(RenderTreeBuilder builder)
        {
            AddGridColumn(builder, 56, "Fiscal Year", "FiscalYear");
            AddGridColumn(builder, 60, "Bill No", "RefNo");
            AddGridColumn(builder, 64, "Customer Name", "CustomerName");
            AddGridColumn(builder, 68, "Customer Pan", "CustomerPan");
            AddGridColumn(builder, 72, "Bill Date", "BillDate");
            AddGridColumn(builder, 76, "Amount", "Amount");
            AddGridColumn(builder, 80, "Discount", "Discount");
            AddGridColumn(builder, 84, "Taxable Amount", "TaxableAmount");
            AddGridColumn(builder, 88, "Non Taxable Amount", "NonTaxableAmount");
            AddGridColumn(builder, 92, "Tax Amount", "TaxAmount");
            AddGridColumn(builder, 96, "Total Amount", "TotalAmount");
            // SyncWithIrd is used as a plain bool, so every row shows either a check or a cross.
            AddGridColumn(builder, 100, "Sync With IRD", "SyncWithIrd", CheckMarkTemplate(view => view.SyncWithIrd));
            // The check mark follows the row's IsBillActive value.
            AddGridColumn(builder, 109, "Bill Active", "IsBillActive", CheckMarkTemplate(view => view.IsBillActive == true));
            AddGridColumn(builder, 115, "Printed Time", "PrintedTime");
            AddGridColumn(builder, 119, "Entered By", "EnteredBy");
            AddGridColumn(builder, 123, "Printed By", "PrintedBy");
            AddGridColumn(builder, 127, "Real Time", "IsRealTime", CheckMarkTemplate(view => view.IsRealTime));
            // The heading says Payment Method but the field is PaymentType, so display and sort
            // both use PaymentType.
            AddGridColumn(builder, 136, "Payment Method", "PaymentType");
            // The check depends on PrintedTime, not IsBillPrinted: a row whose PrintedTime is
            // DateTime.MinValue shows a cross, even though sorting this column sends
            // IsBillPrinted.
            AddGridColumn(builder, 140, "Bill Printed", "IsBillPrinted", CheckMarkTemplate(view => view.PrintedTime > DateTime.MinValue));
            AddGridColumn(builder, 149, "Vat Refund Amount", "VatRefundAmount");
        }

        /// <summary>
        /// Each column uses sequence through sequence + 3. For example, 56 opens the column, 57
        /// sets Heading, 58 sets Field and 59 is kept for Template.
        /// </summary>
        private static void AddGridColumn(RenderTreeBuilder builder, int sequence, string heading, string field, RenderFragment<object>? template = null)
        {
            builder.OpenComponent<GridColumn>(sequence);
            builder.AddComponentParameter(sequence + 1, "Heading", heading);
            builder.AddComponentParameter(sequence + 2, "Field", field);
            // With no template, no Template parameter is passed at all, so the grid shows the
            // field value its own way.
            if (template != null)
            {
                builder.AddAttribute(sequence + 3, "Template", template);
            }
            builder.CloseComponent();
        }

        /// <summary>
        /// A curried factory: given a predicate it returns a template, and given a row that
        /// template returns markup with a check or a cross.
        /// </summary>
        private static RenderFragment<object> CheckMarkTemplate(Func<DtoForMaterializedViews, bool> isChecked) => context => content =>
        {
            // The grid hands rows over as object, so each one is cast back to the report row type
            // before the predicate reads it.
            var view = context as DtoForMaterializedViews;
            content.OpenElement(0, "span");
            content.AddAttribute(1, "class", "brand-color");
            content.OpenElement(2, "i");
            // Builds the class from one shared prefix, for example "fa fa-check" when the
            // predicate is true and "fa fa-xmark" when it is false.
            content.AddAttribute(3, "class", "fa " + (isChecked(view) ? "fa-check" : "fa-xmark"));
            content.CloseElement();
            content.CloseElement();
        };
    }
}
