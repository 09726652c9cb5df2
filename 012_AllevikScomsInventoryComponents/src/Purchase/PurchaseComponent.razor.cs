/*
 * Shows a paged, sortable and searchable register of purchase masters for a date range, with
 * expandable item-detail rows, PDF and Excel export, and dialogs to create or edit a purchase,
 * enter a return and view documents. PurchaseFilter is the shared state: startup, the date picker,
 * sorting, paging and search each change it and then call RefreshPurchaseMastersAsync, which
 * replaces PurchaseMasters with the server's result. BuildRenderTree is written by hand and passes
 * that list, the filter's paging values and the handlers to the grid. Export reads columns and
 * rows back through the grid reference captured during rendering. Dialogs are driven by Show
 * flags, and their close callbacks reload the list when given true.
 */
#nullable disable
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.Auth;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Grid.Enum;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Pos;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Shared.Helper;
using Microsoft.JSInterop;
using NepDate.Extensions;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.ScomsInventory;
using CYRODEX.UI.Components.Interface;
using CYRODEX.Shared.Enum;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Accounting.Components.BookKeeping;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Inventory.Components.Purchase;

public class PurchaseComponent : ComponentBase
{
    [Inject] public IAuthService AuthService { get; set; }
    [Inject] public AuthenticationStateProvider AuthStateProvider { get; set; }
    [Inject] public IExportService ExportService { get; set; }
    [Inject] public DebounceService DebounceService { get; set; }
    [Inject] public IPurchaseClient PurchaseClient { get; set; }
    [Inject] public IJSRuntime JsRuntime { get; set; }
    [Inject] public IToastService ToastService { get; set; }
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; }
    [Parameter] public string MenuUrl { get; set; }
    /// <summary>
    /// Starts as a plain instance so RefreshPurchaseMastersAsync can set ShowSpinner during
    /// startup, while only the page spinner is rendered; the reference capture in BuildRenderTree
    /// later swaps in the rendered grid.
    /// </summary>
    public ScomsGridView<DtoForPurchaseMaster> PurchaseMasterGridView { get; set; } = new();
    /// <summary>
    /// Keeps the last field and mode the grid reported, and passes them back as SortField and
    /// SortingMode on each render so the grid keeps showing the active sort.
    /// </summary>
    private ScomsGridView<DtoForPurchaseMaster>.GridSort GridSort { get; set; } = new();
    /// <summary>
    /// Holds only the current page unless an export has loaded everything; each row carries
    /// TotalCount, and the first row's value is used as the grid's total row count.
    /// </summary>
    public List<DtoForPurchaseMaster> PurchaseMasters { get; set; }
    public DtoForSubMenus SubMenu { get; set; }
    public bool ShowSpinner { get; set; } = false;
    public bool ShowCreatePurchaseDialog { get; set; } = false;
    /// <summary>
    /// Shared by the create and return dialogs; OnAddBtnClicked passes 0, while the row buttons
    /// pass the row's MasterId.
    /// </summary>
    public int MasterId { get; set; }
    public PurchaseFilter PurchaseFilter { get; set; } = new PurchaseFilter();
    public bool ShowPurchaseReturnDialog { get; set; } = false;
    public bool ShowDocumentUploadDialog { get; set; }
    /// <summary>
    /// Kept apart from MasterId because the documents dialog takes the row's VoucherId, not its
    /// MasterId.
    /// </summary>
    public int VoucherIdForDocuments { get; set; }
    public bool ShowExportSpinner { get; set; } = false;
    /// <summary>
    /// Loaded from the auth state at startup; the Action column shows its Edit button only when
    /// this list contains "Orgn Admin".
    /// </summary>
    public List<string> Roles { get; set; }


    protected override async Task OnInitializedAsync()
    {
        // If an HttpRequestException occurs, the whole body runs once more. A second one is shown
        // as a toast and ends the loop. Any other exception is shown as a toast and is not
        // retried. A retry repeats every step, including resetting the date range and page size.
        bool hasUnauthorizedRetry = false;
        bool retry;
        do
        {
            retry = false;
            try
            {
                ShowSpinner = true;

                // The application and menu URLs get a leading "/" before the lookup; the result
                // supplies the toolbar actions and the Update permission checked in the row
                // template.
                SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);

                // The default range runs from the first day of the current Nepali month to today,
                // both kept as strings in the filter and passed to the date picker.
                PurchaseFilter.FromDate = StringHelper.FirstDateOfCurrentMonthInNepali().ToString();
                PurchaseFilter.ToDate = DateTime.Now.ToNepaliDate().ToString();
                PurchaseFilter.OfficeId = (int)ScomsConfig.VOfficeId;
                // The page size comes from the JavaScript function "calculatePageSize", so each
                // page holds as many rows as that function returns.
                PurchaseFilter.PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
                this.Roles = await AuthService.GetRolesFromClaimAsync(AuthStateProvider).ConfigureAwait(false);

                // Runs after every filter field has been set, because the first request sends this
                // filter as it stands.
                await RefreshPurchaseMastersAsync().ConfigureAwait(false);

            }
            catch (HttpRequestException ex)
            {
                // This is the second HTTP failure, so it is reported and the loop ends. The
                // finally block still runs before the break.
                if (hasUnauthorizedRetry)
                {
                    HandleException.HttpRequestException(ex, ToastService);
                    break;
                }

                // The first HTTP failure is not shown; the loop runs the body once more.
                retry = true;
                hasUnauthorizedRetry = true;
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Runs on each pass, so before a retry the spinner is briefly cleared and then set
                // again at the top of the loop.
                ShowSpinner = false;
                // The awaits above use ConfigureAwait(false) and may resume off the renderer's
                // context, so the render request goes through InvokeAsync. The same pattern
                // appears in the other finally blocks.
                InvokeAsync(StateHasChanged);
            }
        } while (retry);
    }

    /// <summary>
    /// Toggles the grid's own spinner, not the page spinner, so the toolbar stays usable during
    /// reloads. If the call fails, PurchaseMasters keeps its earlier rows and the error is shown as
    /// a toast.
    /// </summary>
    private async Task RefreshPurchaseMastersAsync()
    {
        try
        {
            PurchaseMasterGridView.ShowSpinner = true;
            PurchaseMasters = await PurchaseClient.GetPurchaseMasterAsync(PurchaseFilter).ConfigureAwait(false);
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
            PurchaseMasterGridView.ShowSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }
    
    /// <summary>
    /// Passing 0 as the master id opens the create dialog for a new purchase rather than an
    /// existing one.
    /// </summary>
    private void OnAddBtnClicked()
    {
        OpenCreatePurchaseDialog(0);
    }

    /// <summary>
    /// Close callback of the create dialog. The flag is cleared on every close, and the list is
    /// reloaded only when the dialog reports true.
    /// </summary>
    private async Task OnCreatePurchaseAsync(bool status)
    {
        ShowCreatePurchaseDialog = false;
        if (status)
        {
            await RefreshPurchaseMastersAsync().ConfigureAwait(false);
        }
    }
    private void OpenCreatePurchaseDialog(int masterId)
    {
        this.MasterId = masterId;
        this.ShowCreatePurchaseDialog = true;
    }
    /// <summary>
    /// The page is reset to 1 because a page number from the old range can be past the end of the
    /// new range's results.
    /// </summary>
    private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
    {
        PurchaseFilter.FromDate = dateRange.FromDate;
        PurchaseFilter.ToDate = dateRange.ToDate;
        PurchaseFilter.PageNumber = 1;

        await RefreshPurchaseMastersAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Called by the detail grid when a row is expanded. On any failure it shows a toast and
    /// returns the empty list it started with, so the detail grid gets no rows instead of an
    /// exception.
    /// </summary>
    private async Task<IEnumerable<DtoForPurchaseDetail>> GetPurchaseDetailsAsync(DtoForPurchaseMaster purchaseMaster)
    {
        List<DtoForPurchaseDetail> purchaseItemDetails = new();
        try
        {
            purchaseItemDetails = await PurchaseClient.GetPurchaseDetailsAsync(purchaseMaster.MasterId).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }

        return purchaseItemDetails;
    }

    /// <summary>
    /// The grid's field and mode are saved first so the next render shows them, then mapped onto
    /// the filter for the server.
    /// </summary>
    private async Task OnPurchaseSortAsync(ScomsGridView<DtoForPurchaseMaster>.GridSort gridSort)
    {
        GridSort.SortingMode = gridSort.SortingMode;
        GridSort.Field = gridSort.Field;

        // A field missing from this list, such as SupplierPanNo, keeps the earlier SortBy, while
        // SortType below still follows the new mode.
        PurchaseFilter.SortBy = gridSort.Field switch
        {
            "SaveDate" => PurchaseSortBy.SaveDate,
            "PurchaseBillNo" => PurchaseSortBy.PurchaseBillNo,
            "RefNo" => PurchaseSortBy.RefNo,
            "PurchaseType" => PurchaseSortBy.PurchaseType,
            "AccountName" => PurchaseSortBy.AccountName,
            "Discount" => PurchaseSortBy.Discount,
            "Tax" => PurchaseSortBy.Tax,
            "NetAmount" => PurchaseSortBy.NetAmount,
            "Remarks" => PurchaseSortBy.Remarks,
            _ => PurchaseFilter.SortBy
        };

        // Any mode other than ascending or descending sends SortType.None.
        PurchaseFilter.SortType = gridSort.SortingMode switch
        {
            SortingMode.Ascending => SortType.Ascending,
            SortingMode.Descending => SortType.Descending,
            _ => SortType.None
        };
        // The first page is loaded because a new order changes which rows fall on each page.
        PurchaseFilter.PageNumber = 1;

        await RefreshPurchaseMastersAsync().ConfigureAwait(false);
    }

    private async Task OnPurchasePageChangedAsync(int pageNumber)
    {
        PurchaseFilter.PageNumber = pageNumber;
        await RefreshPurchaseMastersAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// The filter text and page number change on every keystroke, but the reload goes through
    /// DebounceService with a 500 ms delay.
    /// </summary>
    private async Task PurchaseGlobalSearchAsync(string searchValue)
    {
        PurchaseFilter.GlobalSearch = searchValue;
        PurchaseFilter.PageNumber = 1;

        await DebounceService.DebounceAsync(async () =>
        {
            await RefreshPurchaseMastersAsync().ConfigureAwait(false);
        }, delayMilliseconds: 500);
    }

    void OpenPurchaseReturnDialog(int masterId)
    {
        this.MasterId = masterId;
        this.ShowPurchaseReturnDialog = true;
    }
    /// <summary>
    /// Close callback of the return dialog: it always hides the dialog and reloads only when it
    /// receives true.
    /// </summary>
    private async Task SubmitPurchaseReturnAsync(bool status)
    {
        ShowPurchaseReturnDialog = false;
        if (status)
        {
            await RefreshPurchaseMastersAsync().ConfigureAwait(false);
        }
    }

    void OpenDocumentsDialog(int voucherId)
    {
        this.VoucherIdForDocuments = voucherId;
        this.ShowDocumentUploadDialog = true;
    }

    /// <summary>
    /// The grid holds one page, so when the first row's TotalCount is larger than the loaded count,
    /// all rows are fetched as a single page with the current search, sort and date filters. For
    /// example, TotalCount 250 with 20 rows loaded requests PageSize 250, PageNumber 1. The columns
    /// and rows are then read from the grid. Any error shows a toast and returns two empty lists.
    /// </summary>
    private async Task<(List<string> Columns, List<object> Data)> PrepareExportDataAsync()
    {
        try
        {
            ShowExportSpinner = true;

            //Set page size to total count to export all data from database
            int totalRows = PurchaseMasters?.FirstOrDefault()?.TotalCount ?? 0;
            // When no rows are loaded, both counts are 0, so nothing is fetched and the grid's
            // current data is used as it is.
            int loadedRows = PurchaseMasters?.Count() ?? 0;

            if (totalRows > loadedRows)
            {
                var exportFilter = new PurchaseFilter
                {
                    PageSize = PurchaseMasters?.FirstOrDefault()?.TotalCount ?? 0,
                    PageNumber = 1,
                    GlobalSearch = PurchaseFilter?.GlobalSearch,
                    OfficeId = (int)ScomsConfig.VOfficeId,
                    SortBy = PurchaseFilter.SortBy,
                    SortType = PurchaseFilter.SortType,
                    FromDate = PurchaseFilter?.FromDate,
                    ToDate = PurchaseFilter?.ToDate,
                };

                // This replaces the page held by the component, so after an export the grid is
                // bound to the full result set.
                PurchaseMasters = await PurchaseClient.GetPurchaseMasterAsync(exportFilter).ConfigureAwait(false);
                // The re-render is awaited before the grid is read, so GetVisibleData below sees
                // the reloaded rows and not just the earlier page.
                await InvokeAsync(StateHasChanged);
            }


            // Only the headings of the visible columns are exported, in the order the grid returns
            // them, and they line up with the rows from GetVisibleData.
            var columns = PurchaseMasterGridView?.GetVisibleColumns()?.Select(x => x.Heading).ToList();
            var data = PurchaseMasterGridView?.GetVisibleData();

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

        // Reached only after the catch above, so callers get empty columns and data instead of an
        // exception.
        return ([], []);
    }
    /// <summary>
    /// The PDF title names the current filter's date range as shown in the picker, and the page is
    /// set to landscape.
    /// </summary>
    private async Task ExportToPdfAsync()
    {
        try
        {
            ShowExportSpinner = true;
            var (columns, data) = await PrepareExportDataAsync();

            await ExportService.ExportToPdfAsync(columns, data, title: "Purchase Register - " + this.PurchaseFilter.FromDate + " to " + this.PurchaseFilter.ToDate, landscape: true).ConfigureAwait(false);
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

            // The Excel file name is fixed, and headerDetails holds one header row with a single
            // cell that gives the date range.
            await ExportService.ExportToExcelAsync(columns, data, "PurchaseRegister", headerDetails: [["Purchase Register - " + this.PurchaseFilter.FromDate + " to " + this.PurchaseFilter.ToDate]]).ConfigureAwait(false);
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
    /// Comparing with != true also disables the buttons when the grid or its sorted data is null,
    /// not only when the data is empty.
    /// </summary>
    private bool DisableExportBtn()
    {
        return PurchaseMasterGridView?.SortedDataSource?.Any() != true;
    }
    
    /// <summary>
    /// A row whose Ref string equals the name of RefType.Return gets a light red background; every
    /// other row stays white.
    /// </summary>
    private static string SetGridRowColor(DtoForPurchaseMaster purchaseMaster)
    {
        return purchaseMaster.Ref == RefType.Return.ToString()
            ? "#FFEBEB"
            : "#fff";
    }

    /// <summary>
    /// Uses three consecutive sequence numbers (sequence, +1, +2), so callers space their literals
    /// four apart, for example 53, 57, 61, to keep positions from overlapping.
    /// </summary>
    private static void AddGridColumn(RenderTreeBuilder builder, int sequence, string heading, string field)
    {
        builder.OpenComponent<GridColumn>(sequence);
        builder.AddComponentParameter(sequence + 1, "Heading", heading);
        builder.AddComponentParameter(sequence + 2, "Field", field);
        builder.CloseComponent();
    }

    /// <summary>
    /// During startup only the spinner is rendered. After that come the card with the toolbar and
    /// the grid. The dialogs are added after either branch when their flags are set. Sequence
    /// numbers are fixed literals so the renderer can match elements between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "card");
            builder.AddAttribute(3, "style", "border-top: 3px solid " + ScomsConfig.ColorPalette?.Primary);
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-header py-1 px-2");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "d-flex gap-1 align-items-md-center flex-column flex-md-row");

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "d-flex align-items-center gap-1");
            // With no submenu or no actions, no toolbar buttons are rendered. Each loop pass
            // reuses sequence numbers 10 to 18.
            foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
            {
                builder.OpenComponent<ScomsButton>(10);
                builder.AddComponentParameter(11, "Title", action.Title);
                builder.AddComponentParameter(12, "ButtonClass", action.ButtonClass);
                builder.AddComponentParameter(13, "TooltipPosition", TooltipPosition.Bottom);
                // Both the click and the disabled state are left to ActionService, which gets this
                // component and the action's Function or Method string.
                builder.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                builder.AddComponentParameter(15, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddAttribute(16, "ChildContent", (RenderFragment)(buttonContent =>
                {
                    buttonContent.OpenElement(17, "i");
                    buttonContent.AddAttribute(18, "class", action?.Icon);
                    buttonContent.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "d-flex gap-1 flex-column flex-md-row");
            builder.OpenComponent<CYRODEXDateRangePicker>(22);
            builder.AddComponentParameter(23, "OnDateRangeChanged", EventCallback.Factory.Create<CYRODEXDateRange>(this, OnDateRangeChangedAsync));
            builder.AddComponentParameter(24, "Width", "400px");
            builder.AddComponentParameter(25, "MobileWidth", "100%");
            builder.AddComponentParameter(26, "FromDate", PurchaseFilter.FromDate);
            builder.AddComponentParameter(27, "ToDate", PurchaseFilter.ToDate);
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(28, "<div class=\"mx-auto\"></div>");

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<ScomsTextBox>(31);
            builder.AddComponentParameter(32, "Placeholder", "Search");
            // OnInput starts the debounced search on each keystroke, while ValueChanged keeps
            // GlobalSearch in step with the box's bound value.
            builder.AddComponentParameter(33, "OnInput", EventCallback.Factory.Create<string>(this, searchValue => PurchaseGlobalSearchAsync(searchValue)));
            builder.AddComponentParameter(34, "Value", PurchaseFilter.GlobalSearch);
            builder.AddComponentParameter(35, "ValueChanged", EventCallback.Factory.Create<string>(this, value => PurchaseFilter.GlobalSearch = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<ScomsGridView<DtoForPurchaseMaster>>(37);
            builder.AddComponentParameter(38, "DataSource", PurchaseMasters);
            builder.AddComponentParameter(39, "EnableSorting", true);
            builder.AddComponentParameter(40, "EnableDynamicPagination", true);
            builder.AddComponentParameter(41, "PageSize", PurchaseFilter.PageSize);
            builder.AddComponentParameter(42, "CurrentPage", PurchaseFilter.PageNumber);
            // The total comes from the first row's TotalCount, and is 0 when the list is null or
            // empty, so the pager knows how many pages the server holds.
            builder.AddComponentParameter(43, "TotalRows", PurchaseMasters?.FirstOrDefault()?.TotalCount ?? 0);
            builder.AddComponentParameter(44, "OnSort", EventCallback.Factory.Create<ScomsGridView<DtoForPurchaseMaster>.GridSort>(this, OnPurchaseSortAsync));
            builder.AddComponentParameter(45, "SetGridRowColor", new Func<DtoForPurchaseMaster, string>(SetGridRowColor));
            builder.AddComponentParameter(46, "OnPageChanged", EventCallback.Factory.Create<int>(this, OnPurchasePageChangedAsync));
            builder.AddComponentParameter(47, "SortField", GridSort.Field);
            builder.AddComponentParameter(48, "SortingMode", GridSort.SortingMode);
            builder.AddComponentParameter(49, "EnablePagination", true);
            builder.AddAttribute(50, "ChildContent", (RenderFragment)(gridContent =>
            {
                gridContent.OpenComponent<GridColumns>(51);
                gridContent.AddAttribute(52, "ChildContent", (RenderFragment)(columns =>
                {
                    AddGridColumn(columns, 53, "Purchase Date", "PurchaseDate");
                    AddGridColumn(columns, 57, "Purchase Bill No.", "PurchaseBillNo");
                    AddGridColumn(columns, 61, "Ref No.", "RefNo");
                    AddGridColumn(columns, 65, "Type", "PurchaseType");
                    AddGridColumn(columns, 69, "Supplier", "AccountName");
                    AddGridColumn(columns, 73, "Pan No.", "SupplierPanNo");
                    AddGridColumn(columns, 77, "Amount", "SubTotal");
                    AddGridColumn(columns, 81, "Discount", "Discount");
                    AddGridColumn(columns, 85, "Tax", "Tax");
                    AddGridColumn(columns, 89, "Net Amount", "NetAmount");
                    AddGridColumn(columns, 93, "Remarks", "Remarks");

                    columns.OpenComponent<GridColumn>(97);
                    columns.AddComponentParameter(98, "Heading", "Action");
                    columns.AddComponentParameter(99, "Exportable", false);
                    // Each row's buttons depend on the user: Edit/View needs the "Orgn Admin"
                    // role, and the return and documents buttons need Update permission on the
                    // submenu.
                    columns.AddAttribute(100, "Template", (RenderFragment<object>)(context => actionContent =>
                    {
                        var purchaseMaster = context as DtoForPurchaseMaster;

                        if (Roles.Contains("Orgn Admin"))
                        {
                            actionContent.OpenComponent<ScomsButton>(101);
                            actionContent.AddComponentParameter(102, "Title", "Edit/View Purchase");
                            actionContent.AddComponentParameter(103, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenCreatePurchaseDialog(purchaseMaster.MasterId)));
                            actionContent.AddComponentParameter(104, "ButtonClass", "p-0 m-0 brand-color");
                            actionContent.AddAttribute(105, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(106, "<i class=\"fa fa-edit\"></i>")));
                            actionContent.CloseComponent();
                        }

                        if (SubMenu?.OperationPermissions?.Contains(PermissionType.Update) == true)
                        {
                            actionContent.OpenComponent<ScomsButton>(107);
                            actionContent.AddComponentParameter(108, "Title", "Sales Return");
                            // Opens the return dialog for this row's purchase master.
                            actionContent.AddComponentParameter(109, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenPurchaseReturnDialog(purchaseMaster.MasterId)));
                            actionContent.AddComponentParameter(110, "ButtonClass", "p-0 m-0 brand-color");
                            actionContent.AddAttribute(111, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(112, "<i class=\"fa fa-shuffle\"></i>")));
                            actionContent.CloseComponent();

                            actionContent.OpenComponent<ScomsButton>(113);
                            actionContent.AddComponentParameter(114, "Title", "Documents");
                            actionContent.AddComponentParameter(115, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDocumentsDialog(purchaseMaster.VoucherId)));
                            actionContent.AddComponentParameter(116, "ButtonClass", "border-0 p-0 px-1 m-0 brand-color");
                            actionContent.AddAttribute(117, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(118, "<i class=\"fa fa-image\"></i>")));
                            actionContent.CloseComponent();
                        }
                    }));
                    columns.CloseComponent();
                }));
                gridContent.CloseComponent();
            }));
            // Each expanded row gets its own nested grid. The GetData delegate captures that row,
            // so its items are fetched only when the detail grid asks for them.
            builder.AddAttribute(119, "DetailTemplate", (RenderFragment<DtoForPurchaseMaster>)(context => detailContent =>
            {
                detailContent.OpenComponent<ScomsGridView<DtoForPurchaseDetail>>(120);
                detailContent.AddComponentParameter(121, "GetData", new Func<Task<IEnumerable<DtoForPurchaseDetail>>>(() => GetPurchaseDetailsAsync(context)));
                detailContent.AddComponentParameter(122, "EnableSorting", true);
                detailContent.AddComponentParameter(123, "SpinnerContainerHeight", "100px");
                detailContent.AddAttribute(124, "ChildContent", (RenderFragment)(detailGrid =>
                {
                    detailGrid.OpenComponent<GridColumns>(125);
                    detailGrid.AddAttribute(126, "ChildContent", (RenderFragment)(columns =>
                    {
                        AddGridColumn(columns, 127, "Code", "ItemCode");
                        AddGridColumn(columns, 131, "Item", "ItemName");
                        AddGridColumn(columns, 135, "Rate", "Rate");
                        AddGridColumn(columns, 139, "Quantity", "Quantity");
                        AddGridColumn(columns, 143, "Amount", "SubTotal");
                        AddGridColumn(columns, 147, "Discount", "Discount");
                        AddGridColumn(columns, 151, "Tax", "Tax");
                        AddGridColumn(columns, 155, "Net Amount", "NetAmount");
                    }));
                    detailGrid.CloseComponent();
                }));
                detailContent.CloseComponent();
            }));
            // Replaces the placeholder grid created at construction, so the spinner, export and
            // disable checks then act on the rendered grid.
            builder.AddComponentReferenceCapture(158, value => PurchaseMasterGridView = (ScomsGridView<DtoForPurchaseMaster>)value);
            builder.CloseComponent();
        }

        // The create and return dialogs both read MasterId, which the opening method sets just
        // before setting the flag.
        if (ShowCreatePurchaseDialog)
        {
            builder.OpenComponent<CreatePurchaseComponent>(159);
            builder.AddComponentParameter(160, "MasterId", MasterId);
            builder.AddComponentParameter(161, "CloseDialog", EventCallback.Factory.Create<bool>(this, OnCreatePurchaseAsync));
            builder.CloseComponent();
        }

        if (ShowPurchaseReturnDialog)
        {
            builder.OpenComponent<PurchaseReturnEntryComponent>(162);
            builder.AddComponentParameter(163, "MasterId", MasterId);
            builder.AddComponentParameter(164, "CloseDialog", EventCallback.Factory.Create<bool>(this, SubmitPurchaseReturnAsync));
            builder.CloseComponent();
        }

        if (ShowDocumentUploadDialog)
        {
            builder.OpenComponent<VoucherDocumentsComponent>(165);
            builder.AddComponentParameter(166, "MasterId", VoucherIdForDocuments);
            builder.AddComponentParameter(167, "DocumentsDialogTitle", "Evidences");
            // Closing the documents dialog only hides it; unlike the other dialogs, it never
            // reloads the list.
            builder.AddComponentParameter(168, "OnClose", EventCallback.Factory.Create<bool>(this, () => ShowDocumentUploadDialog = false));
            builder.CloseComponent();
        }
    }
}
