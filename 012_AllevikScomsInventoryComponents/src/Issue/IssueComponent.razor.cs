/*
 * Shows a date-filtered list of internal issues in a sortable, paged grid. Each row expands into a
 * grid of its item lines. Rows can be exported to PDF or Excel, and an issue can be opened in a
 * create/edit dialog. Startup resolves the sub-menu and page size, then loads the masters for the
 * current range. A change of range or a successful save reloads the list through
 * RefreshIssueMastersAsync. BuildRenderTree renders either a spinner or the full card, and
 * captures the grid instance that search and export rely on.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.ScomsInventory;
using CYRODEX.UI.Components.Interface;
using NepDate.Extensions;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Pos;
using Allevik.Scoms.Shared.Services;
using System.Net.Http;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Inventory.Components.Issue
{
    public class IssueComponent : ComponentBase
    {
        [Inject]
        public IExportService ExportService { get; set; } = default!;

        [Inject]
        public IIssueClient IssueClient { get; set; } = default!;

        [Inject]
        public IJSRuntime JsRuntime { get; set; } = default!;

        [Inject]
        public IToastService ToastService { get; set; } = default!;

        [Parameter]
        public Guid SubMenuId { get; set; } = Guid.Empty;

        [Parameter]
        public string ApplicationUrl { get; set; } = null!;

        [Parameter]
        public string MenuUrl { get; set; } = null!;

        /// <summary>
        /// Filled by RefreshIssueMastersAsync and passed to the grid as its DataSource; it stays
        /// null until the first load finishes.
        /// </summary>
        public List<DtoForIssueMasters> IssueMasters { get; set; } = null!;
        /// <summary>
        /// Set by the component reference capture in BuildRenderTree, so it is null until the grid
        /// has rendered once; search and export read rows and columns through it.
        /// </summary>
        public ScomsGridView<DtoForIssueMasters> IssueMasterGridView { get; set; } = null!;
        public DtoForSubMenus SubMenu { get; set; } = null!;

        /// <summary>
        /// While true, BuildRenderTree renders only the spinner, so the card, the toolbar and the
        /// grid are removed from the tree.
        /// </summary>
        public bool ShowSpinner { get; set; } = false;
        public int PageSize { get; set; }
        public bool ShowCreatePurchaseDialog { get; set; } = false;
        /// <summary>
        /// The default range runs from the first day of the current month to today, both as
        /// Nepali-calendar date strings, and these strings are sent unchanged to the issue client.
        /// </summary>
        public string FromDate { get; set; } = StringHelper.FirstDateOfCurrentMonthInNepali().ToString();
        public string ToDate { get; set; } = DateTime.Now.ToNepaliDate().ToString();
        /// <summary>
        /// The issue id handed to the create/edit dialog; OnAddBtnClicked sets it to 0 when no
        /// existing issue is chosen.
        /// </summary>
        public int MasterId { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Allows exactly one extra attempt after an HttpRequestException: the first such error
            // sets retry and repeats the loop, and a second one is reported and ends it.
            var hasUnauthorizedRetry = false;
            bool retry;

            do
            {
                // Reset on each pass so that only the first HTTP failure causes a repeat; any
                // other exception shows a toast and ends the loop because retry stays false.
                retry = false;
                try
                {
                    ShowSpinner = true;
                    SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
                    // The page size comes from the calculatePageSize script function on the page,
                    // so JS interop must be available when this runs.
                    PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
                    // RefreshIssueMastersAsync catches its own HTTP errors, so the retry here only
                    // reacts to HttpRequestException raised by the steps before it.
                    await RefreshIssueMastersAsync().ConfigureAwait(false);
                }
                catch (HttpRequestException ex)
                {
                    if (hasUnauthorizedRetry)
                    {
                        HandleException.HttpRequestException(ex, ToastService);
                        break;
                    }

                    retry = true;
                    hasUnauthorizedRetry = true;
                }
                catch (Exception ex)
                {
                    ToastService.ShowError(ex.Message);
                }
                finally
                {
                    // Runs on every pass, including the one that is about to retry, so the spinner
                    // is switched off before the next attempt switches it on again.
                    ShowSpinner = false;
                }
            } while (retry);
        }

        /// <summary>
        /// Reloads IssueMasters for the current FromDate and ToDate. A failure is reported as a
        /// toast and the previous list is left in place.
        /// </summary>
        private async Task RefreshIssueMastersAsync()
        {
            try
            {
                ShowSpinner = true;
                IssueMasters = await IssueClient.GetIssueMasterAsync(FromDate, ToDate).ConfigureAwait(false);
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
                // The continuation after ConfigureAwait(false) may not run on the renderer's
                // context, so the re-render is queued through InvokeAsync rather than calling
                // StateHasChanged directly.
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Stores the new start date and reloads right away; each single-date change costs one
        /// server call.
        /// </summary>
        private async Task FromDateChangedAsync(string date)
        {
            FromDate = date;
            await RefreshIssueMastersAsync().ConfigureAwait(false);
        }

        private async Task ToDateChangedAsync(string date)
        {
            ToDate = date;
            await RefreshIssueMastersAsync().ConfigureAwait(false);
        }

        private void OnAddBtnClicked()
        {
            OpenCreateIssueDialog(0);
        }

        /// <summary>
        /// Callback from the dialog. It always closes the dialog but reloads only when the dialog
        /// reports true, so a cancel does not refetch.
        /// </summary>
        private async Task OnCreateIssueAsync(bool status)
        {
            ShowCreatePurchaseDialog = false;
            if (status)
            {
                await RefreshIssueMastersAsync().ConfigureAwait(false);
            }
        }

        private void OpenCreateIssueDialog(int masterId)
        {
            MasterId = masterId;
            ShowCreatePurchaseDialog = true;
        }

        /// <summary>
        /// Applies both ends of the picked range before the single reload. Setting them one at a
        /// time through the single-date handlers would fetch twice.
        /// </summary>
        private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
        {
            FromDate = dateRange.FromDate;
            ToDate = dateRange.ToDate;
            await RefreshIssueMastersAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Called lazily by a row's detail grid through its GetData delegate. On any failure the
        /// error is toasted and an empty list is returned, so the detail grid shows no rows instead
        /// of failing.
        /// </summary>
        private async Task<IEnumerable<DtoForIssueDetails>> GetIssueDetailsAsync(DtoForIssueMasters issueMaster)
        {
            List<DtoForIssueDetails> issueDetails = [];
            try
            {
                issueDetails = await IssueClient.GetIssueDetailsAsync(issueMaster.MasterId).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }

            return issueDetails;
        }

        /// <summary>
        /// Uses only the columns and rows the grid currently shows, so search, sorting and hidden
        /// columns carry into the export. Both values are null if the grid has not been captured
        /// yet.
        /// </summary>
        private (List<string>? columns, List<object>? data) PrepareExportData()
        {
            var columns = IssueMasterGridView?.GetVisibleColumns()?.Select(x => x.Heading).ToList();
            var data = IssueMasterGridView?.GetVisibleData();
            return (columns, data);
        }

        private async Task ExportToPdfAsync()
        {
            var (columns, data) = PrepareExportData();
            // Passes the visible headings and rows on to the export service; the null-forgiving
            // operators let null results from PrepareExportData through as they are.
            await ExportService.ExportToPdfAsync(columns!, data!, null, null, null, true).ConfigureAwait(false);
        }

        private async Task ExportToExcelAsync()
        {
            var (columns, data) = PrepareExportData();
            // The file name is built from the current range: a FromDate of A and a ToDate of B
            // give Internal_Issues_A_B.
            await ExportService.ExportToExcelAsync(columns!, data!, "Internal_Issues_" + FromDate + "_" + ToDate, null, null, null).ConfigureAwait(false);
        }

        private bool DisableExportBtn()
        {
            // Returns true, meaning disabled, when the grid is not yet captured, when it has no
            // sorted data source, or when that source is empty; for example, a search that matches
            // nothing disables export.
            return !(IssueMasterGridView?.SortedDataSource?.Any() == true);
        }

        /// <summary>
        /// Sequence numbers are fixed constants so the renderer can diff the tree between renders.
        /// The numbers inside the action loop repeat for each button, which the renderer accepts.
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
                builder.AddAttribute(2, "class", "card mt-1");
                builder.AddAttribute(3, "style", "border-top: 3px solid #002a5c");
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "card-header py-1 px-2");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "d-flex gap-1 align-items-md-center flex-column flex-md-row");

                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "d-flex gap-1");
                // Builds one toolbar button per action of the sub-menu, and none when the sub-menu
                // or its action list is null.
                foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
                {
                    builder.OpenComponent<ScomsButton>(10);
                    builder.AddComponentParameter(11, "Title", action.Title);
                    builder.AddComponentParameter(12, "ButtonClass", action.ButtonClass);
                    builder.AddComponentParameter(13, "TooltipPosition", TooltipPosition.Bottom);
                    // Each lambda captures its own loop variable, so every button passes on the
                    // function of its own action.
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

                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "d-flex gap-1 flex-column flex-md-row");
                builder.OpenComponent<CYRODEXDateRangePicker>(21);
                // The picker reports both dates together through OnDateRangeChangedAsync, and the
                // current FromDate and ToDate are passed back in so it shows the active range.
                builder.AddComponentParameter(22, "OnDateRangeChanged", EventCallback.Factory.Create<CYRODEXDateRange>(this, OnDateRangeChangedAsync));
                builder.AddComponentParameter(23, "Width", "400px");
                builder.AddComponentParameter(24, "MobileWidth", "100%");
                builder.AddComponentParameter(25, "FromDate", FromDate);
                builder.AddComponentParameter(26, "ToDate", ToDate);
                builder.CloseComponent();
                builder.CloseElement();

                // Empty spacer; Bootstrap's mx-auto soaks up the free width in the flex row and
                // pushes the search box to the right edge.
                builder.AddMarkupContent(27, "<div class=\"mx-auto\"></div>");

                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "flex-grow-1 flex-md-grow-0");
                builder.OpenComponent<ScomsTextBox>(30);
                builder.AddComponentParameter(31, "Placeholder", "Search");
                // Each keystroke filters the grid through its Search method, and the visible rows
                // feed the export and the export-button check.
                builder.AddComponentParameter(32, "OnInput", EventCallback.Factory.Create<string>(this, text => IssueMasterGridView.Search(text)));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenComponent<ScomsGridView<DtoForIssueMasters>>(33);
                // The list is cast to IEnumerable so that the parameter value matches the grid's
                // DataSource type.
                builder.AddComponentParameter(34, "DataSource", (IEnumerable<DtoForIssueMasters>)IssueMasters);
                builder.AddComponentParameter(35, "PageSize", PageSize);
                builder.AddComponentParameter(36, "EnableSorting", true);
                builder.AddComponentParameter(37, "EnablePagination", true);
                builder.AddAttribute(38, "ChildContent", (RenderFragment)(gridContent =>
                {
                    gridContent.OpenComponent<GridColumns>(39);
                    gridContent.AddAttribute(40, "ChildContent", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<GridColumn>(41);
                        columns.AddComponentParameter(42, "Heading", "Ref No.");
                        columns.AddComponentParameter(43, "Field", "RefNo");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(44);
                        columns.AddComponentParameter(45, "Heading", "Date");
                        columns.AddComponentParameter(46, "Field", "SaveDate");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(47);
                        columns.AddComponentParameter(48, "Heading", "Name");
                        columns.AddComponentParameter(49, "Field", "Name");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(50);
                        columns.AddComponentParameter(51, "Heading", "Type");
                        columns.AddComponentParameter(52, "Field", "IssueType");
                        columns.AddAttribute(53, "Template", (RenderFragment<object>)(context => cell =>
                        {
                            var issueMaster = context as DtoForIssueMasters;
                            // The type text appears only for rows with a StudentId above 0; other
                            // rows get an empty cell. The edit button in the Action column uses
                            // the opposite test, so each row shows at most one of the two.
                            if (issueMaster.StudentId > 0)
                            {
                                cell.OpenElement(54, "span");
                                cell.AddContent(55, issueMaster.IssueType);
                                cell.CloseElement();
                            }
                        }));
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(56);
                        columns.AddComponentParameter(57, "Heading", "Amount");
                        columns.AddComponentParameter(58, "Field", "Amount");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(59);
                        columns.AddComponentParameter(60, "Heading", "Action");
                        // Marked not exportable so the button-only column is left out of PDF and
                        // Excel output.
                        columns.AddComponentParameter(61, "Exportable", false);
                        columns.AddAttribute(62, "Template", (RenderFragment<object>)(issueMasterContext => cell =>
                        {
                            var issueMaster = issueMasterContext as DtoForIssueMasters;
                            // Needs the Update permission on the sub-menu and a row without a
                            // positive StudentId. For example, StudentId 0 with Update shows the
                            // edit button, while StudentId 7 never does.
                            if ((SubMenu?.OperationPermissions?.Contains(PermissionType.Update) ?? false) && !(issueMaster.StudentId > 0))
                            {
                                cell.OpenComponent<ScomsButton>(63);
                                cell.AddComponentParameter(64, "Title", "Edit/View Issue");
                                // Opens the dialog with this row's MasterId, unlike the add path,
                                // which passes 0.
                                cell.AddComponentParameter(65, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenCreateIssueDialog(issueMaster.MasterId)));
                                cell.AddComponentParameter(66, "ButtonClass", "p-0 m-0 brand-color");
                                cell.AddAttribute(67, "ChildContent", (RenderFragment)(buttonContent =>
                                {
                                    buttonContent.AddMarkupContent(68, "<i class=\"fa fa-edit\"></i>");
                                }));
                                cell.CloseComponent();
                            }
                        }));
                        columns.CloseComponent();
                    }));
                    gridContent.CloseComponent();
                }));
                builder.AddAttribute(69, "DetailTemplate", (RenderFragment<DtoForIssueMasters>)(issueMaster => detail =>
                {
                    detail.OpenComponent<ScomsGridView<DtoForIssueDetails>>(70);
                    // The delegate captures this row's master, so its detail grid fetches only
                    // that issue's lines, and only when it runs the delegate.
                    detail.AddComponentParameter(71, "GetData", new Func<Task<IEnumerable<DtoForIssueDetails>>>(() => GetIssueDetailsAsync(issueMaster)));
                    detail.AddComponentParameter(72, "EnableSorting", true);
                    detail.AddComponentParameter(73, "SpinnerContainerHeight", "100px");
                    detail.AddAttribute(74, "ChildContent", (RenderFragment)(detailGrid =>
                    {
                        detailGrid.OpenComponent<GridColumns>(75);
                        detailGrid.AddAttribute(76, "ChildContent", (RenderFragment)(columns =>
                        {
                            columns.OpenComponent<GridColumn>(77);
                            columns.AddComponentParameter(78, "Heading", "Item");
                            columns.AddComponentParameter(79, "Field", "ItemName");
                            columns.CloseComponent();

                            columns.OpenComponent<GridColumn>(80);
                            columns.AddComponentParameter(81, "Heading", "Rate");
                            columns.AddComponentParameter(82, "Field", "Rate");
                            columns.CloseComponent();

                            columns.OpenComponent<GridColumn>(83);
                            columns.AddComponentParameter(84, "Heading", "Quantity");
                            columns.AddComponentParameter(85, "Field", "Quantity");
                            columns.CloseComponent();

                            columns.OpenComponent<GridColumn>(86);
                            columns.AddComponentParameter(87, "Heading", "Amount");
                            columns.AddComponentParameter(88, "Field", "Amount");
                            columns.CloseComponent();
                        }));
                        detailGrid.CloseComponent();
                    }));
                    detail.CloseComponent();
                }));
                // Because the spinner branch removes the grid, every reload that shows the spinner
                // creates a new grid instance, and this capture stores the newest one.
                builder.AddComponentReferenceCapture(89, gridView => IssueMasterGridView = (ScomsGridView<DtoForIssueMasters>)gridView);
                builder.CloseComponent();
            }

            // Rendered outside the spinner branch, so the dialog stays mounted even while the list
            // is reloading.
            if (ShowCreatePurchaseDialog)
            {
                builder.OpenComponent<CreateIssueComponent>(90);
                builder.AddComponentParameter(91, "MasterId", MasterId);
                builder.AddComponentParameter(92, "CloseDialog", EventCallback.Factory.Create<bool>(this, OnCreateIssueAsync));
                builder.CloseComponent();
            }
        }
    }
}
