/*
 * Shows a paged, sortable, searchable grid of book requests and lets staff approve, queue or
 * reject a request, or issue an approved book to its member. Every filter, search, sort or page
 * change writes into the one shared BookRequestFilter and then calls RefreshBookRequestsAsync,
 * which fetches one page from the server into BookRequests, the collection the grid is bound to.
 * Row actions only fill confirmation state (the target request, the button text and the flags);
 * the write to the server happens when the dialog closes with a true result, and is followed by
 * another refresh. Exports briefly swap the full result set into BookRequests so the grid's
 * visible data can be read, then put the shown page back.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms.Library;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Library;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Library.Requests
{
    public class BookRequestsComponent : ComponentBase
    {
        [Inject]
        public JsInteropService JsInteropService { get; set; } = default!;

        [Inject]
        public IBookFlowClient BookFlowClient { get; set; } = default!;

        [Inject]
        public IBookRequestClient BookRequestClient { get; set; } = default!;

        [Inject]
        public DebounceService DebounceService { get; set; } = default!;

        [Inject]
        public IExportService ExportService { get; set; } = default!;

        [Inject]
        public Blazored.LocalStorage.ILocalStorageService LocalStorageService { get; set; } = default!;

        [Inject]
        public IToastService ToastService { get; set; } = default!;

        [Inject]
        public IJSRuntime JsRuntime { get; set; } = default!;

        [Parameter]
        public Guid SubMenuId { get; set; }

        [Parameter]
        public string? ApplicationUrl { get; set; }

        [Parameter]
        public string? MenuUrl { get; set; }

        /// <summary>
        /// Holds only the page the server returned for the current filter, not the whole result
        /// set. The total row count travels on each row as TotalCount, and this class reads it from
        /// the first row for pagination and export.
        /// </summary>
        private IEnumerable<DtoForBookRequest>? BookRequests { get; set; }

        /// <summary>
        /// Supplies the toolbar actions and the permission list that BuildActionTemplate checks
        /// before it shows any row action.
        /// </summary>
        private DtoForSubMenus? SubMenu { get; set; }

        /// <summary>
        /// Read from local storage on start; its staff id becomes ApprovedBy when a status update
        /// is sent.
        /// </summary>
        private DtosForOrgnAuthResponse? AuthResponse { get; set; }

        /// <summary>
        /// Starts as a placeholder instance so the spinner flag and DisableExportBtn can be used
        /// before the first render; the component reference capture in BuildRenderTree replaces it
        /// with the grid that is actually rendered.
        /// </summary>
        private ScomsGridView<DtoForBookRequest> BookRequestsGridView { get; set; } = new();

        /// <summary>
        /// The single source for every server query; the handlers below change one part of it and
        /// keep the rest, so status, search, sort and page size combine.
        /// </summary>
        private BookRequestFilter BookRequestFilter { get; set; } = new();

        private bool ShowExportSpinner { get; set; } = false;

        private bool ShowSpinner { get; set; } = false;

        public bool ShowUpdateConfirmation { get; set; } = false;

        public bool DisableUpdateConfirmationPrimaryBtn { get; set; } = false;

        public string UpdateConfirmationPrimaryBtnText { get; set; } = default!;

        /// <summary>
        /// A detached copy of the row being updated, so typing remarks in the dialog does not
        /// change the row shown in the grid until the server confirms and the page is reloaded.
        /// </summary>
        public DtoForBookRequest BookRequestForStatusUpdate { get; set; } = default!;

        /// <summary>
        /// Remembers the last sort the grid reported so it can be passed back to the grid as
        /// SortField and SortingMode on each render and the header keeps its indicator after a
        /// refresh.
        /// </summary>
        private ScomsGridView<DtoForBookRequest>.GridSort GridSort { get; set; } = new();

        public bool ShowIssueConfirmation { get; set; } = false;

        public bool DisableIssueConfirmationPrimaryBtn { get; set; } = false;

        public string IssueConfirmationPrimaryBtnText { get; set; } = default!;

        /// <summary>
        /// Unlike BookRequestForStatusUpdate, this is the grid row itself and not a copy; the issue
        /// dialog only reads from it.
        /// </summary>
        public DtoForBookRequest BookRequestForIssue { get; set; } = default!;

        /// <summary>
        /// Bound to the numeric box in the issue dialog and sent to the server as DaysLeft; reset
        /// to 0 each time the dialog opens.
        /// </summary>
        public int DuesDays { get; set; } = 0;

        /// <summary>
        /// Loads everything the first render needs: the sub menu and its permissions, the stored
        /// organisation info, a page size measured in the browser, and the first page of requests.
        /// Until all of this finishes, BuildRenderTree shows only the loading spinner in place of
        /// the card and grid.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                // Menu lookup uses the route parameters with a leading slash; a null parameter
                // concatenates to just "/".
                SubMenu = MenuService.GetSubMenu("/"+ApplicationUrl, "/"+MenuUrl, SubMenuId);
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                // Page size is taken from the browser through JS interop, so how many rows one
                // page holds depends on the client, and the same value is later sent to the grid
                // as PageSize.
                BookRequestFilter.PageSize = await JsInteropService.GetDynamicPageSize().ConfigureAwait(false);
                await RefreshBookRequestsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // HTTP failures go through the shared handler; any other exception shows its
                // message as an error toast, and in both cases the page still leaves the spinner
                // state through finally.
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

        /// <summary>
        /// The one place rows are loaded. It sends the current BookRequestFilter as it stands at
        /// call time, swaps the result into BookRequests, and requests a re-render. Failures only
        /// show a toast, so BookRequests keeps its previous rows when a call fails.
        /// </summary>
        private async Task RefreshBookRequestsAsync()
        {
            try
            {
                // Sets the grid's own spinner rather than the page spinner, so the toolbar and
                // filters stay on screen while a page loads.
                BookRequestsGridView.ShowSpinner = true;
                BookRequests = await BookRequestClient.GetBookRequestsAsync(BookRequestFilter).ConfigureAwait(false);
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
                BookRequestsGridView.ShowSpinner = false;
                // Re-render is marshalled through InvokeAsync because earlier awaits use
                // ConfigureAwait(false), so this code may no longer be on the renderer's context.
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Returns the headings and row values of the grid's visible columns for an export. When
        /// the grid holds only part of the result set, it first loads every row into the grid,
        /// reads the data, and then restores the page the user was looking at. On any failure it
        /// shows a toast and returns two empty lists, so the export call still runs with nothing in
        /// it.
        /// </summary>
        private async Task<(List<string> columns, List<dynamic> data)> PrepareExportDataAsync()
        {
            try
            {
                ShowExportSpinner = true;
                // Keeps the shown page so it can be put back after the grid has been read.
                var shownRows = BookRequests;

                // A full fetch is only needed when the server reports more rows than are loaded.
                // Example: TotalCount 240 with 20 rows loaded means 240 > 20, so all 240 are
                // fetched; with 20 of 20 the loaded rows are exported as they are. When
                // BookRequests is null both sides are null and the lifted comparison is false.
                if (BookRequests?.FirstOrDefault()?.TotalCount > BookRequests?.Count())
                {
                    // Copies status, search and sort from the live filter so the export matches
                    // what the user filtered, but asks for one page as large as the total and
                    // starts from a fresh filter's page number.
                    var exportFilter = new BookRequestFilter
                    {
                        PageSize = BookRequests?.FirstOrDefault()?.TotalCount ?? 0,
                        PageNumber = new BookRequestFilter().PageNumber,
                        RequestStatus = BookRequestFilter.RequestStatus,
                        GlobalSearch = BookRequestFilter.GlobalSearch,
                        SortBy = BookRequestFilter.SortBy,
                        SortType = BookRequestFilter.SortType
                    };

                    // This replaces BookRequests, the field the grid is bound to. The export reads
                    // the grid's visible data, so the grid takes the full rows before it is read,
                    // and is given back the page it showed afterwards.
                    BookRequests = await BookRequestClient.GetBookRequestsAsync(exportFilter).ConfigureAwait(false);
                    // Awaited here so the grid has rendered the full rows before GetVisibleData
                    // reads them.
                    await InvokeAsync(StateHasChanged);
                }

                // Only headings of columns currently visible in the grid are exported, so columns
                // hidden through column selection are left out, as is the Action column marked not
                // exportable.
                var columns = BookRequestsGridView.GetVisibleColumns()?
                    .Select(x => x.Heading).ToList();

                var data = BookRequestsGridView.GetVisibleData();
                // Restores the page that was shown; the re-render in finally sends it back to the
                // grid.
                BookRequests = shownRows;
                return (columns, data);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message, true);
            }
            finally
            {
                ShowExportSpinner = false;
                InvokeAsync(StateHasChanged);
            }

            // Reached only after the catch, so callers receive empty columns and data rather than
            // an exception.
            return (new List<string>(), new List<dynamic>());
        }

        // Export to PDF
        private async Task ExportToPdfAsync()
        {
            try
            {
                ShowExportSpinner = true;
                // Not configured with ConfigureAwait(false), so the preparation and its grid swap
                // start on the component's context.
                var (columns, data) = await PrepareExportDataAsync();

                await ExportService.ExportToPdfAsync<dynamic>(
                    columns: columns,
                    data: data,
                    landscape: true
                ).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message, true);
            }
            finally
            {
                ShowExportSpinner = false;
                InvokeAsync(StateHasChanged);
            }
        }

        // Export to Excel
        private async Task ExportToExcelAsync()
        {
            try
            {
                ShowExportSpinner = true;
                var (columns, data) = await PrepareExportDataAsync();

                await ExportService.ExportToExcelAsync<dynamic>(
                    columns: columns,
                    data: data,
                    fileName: "BookRequests"
                ).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message, true);
            }
            finally
            {
                ShowExportSpinner = false;
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Returns true when there is no grid reference or the grid's sorted data source is null or
        /// empty, so an export needs at least one row loaded in the grid.
        /// </summary>
        private bool DisableExportBtn() => BookRequestsGridView is null || BookRequestsGridView.SortedDataSource?.Any() != true;

        /// <summary>
        /// Applying a status filter also resets the page number to a new filter's default, so a
        /// shorter result set is not asked for a page past its end.
        /// </summary>
        private async Task OnStatusChangedAsync(BookRequestStatus requestStatus)
        {
            BookRequestFilter.RequestStatus = requestStatus;
            BookRequestFilter.PageNumber = new BookRequestFilter().PageNumber;
            await RefreshBookRequestsAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// The filter is updated on every keystroke, but the fetch runs through the debounce
        /// service. Because the delegate reads BookRequestFilter when it runs, the fetch that does
        /// go out uses the latest search text and the reset page number.
        /// </summary>
        private async Task BookRequestGlobalSearchAsync(string searchValue)
        {
            BookRequestFilter.GlobalSearch = searchValue;
            BookRequestFilter.PageNumber = new BookRequestFilter().PageNumber;

            await DebounceService.DebounceAsync(async () =>
            {
                await RefreshBookRequestsAsync().ConfigureAwait(false);
            });
        }

        /// <summary>
        /// The grid reports the page it wants; only the page number changes, all other filter parts
        /// stay as they are.
        /// </summary>
        private async Task OnBookRequestPageChangedAsync(int pageNumber)
        {
            BookRequestFilter.PageNumber = pageNumber;
            await RefreshBookRequestsAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Translates a grid sort event into the server's sort terms and reloads. The grid field
        /// name is matched by nameof against DtoForBookRequest, so renaming a property keeps this
        /// match working, but a column whose field is not listed here keeps the previous SortBy.
        /// </summary>
        private async Task OnBookRequestSortAsync(ScomsGridView<DtoForBookRequest>.GridSort gridSort)
        {
            // The grid's sort state is copied field by field into GridSort so the header indicator
            // survives re-renders.
            GridSort.SortingMode = gridSort.SortingMode;
            GridSort.Field = gridSort.Field;

            // Example: a click on the Book Title column gives Field "BookTitle", which maps to
            // BookRequestSortBy.BookTitle; Barcode and Publisher are not in the list, so they fall
            // through to the current SortBy.
            BookRequestFilter.SortBy = gridSort.Field switch
            {
                nameof(DtoForBookRequest.BookId) => BookRequestSortBy.BookId,
                nameof(DtoForBookRequest.BookTitle) => BookRequestSortBy.BookTitle,
                nameof(DtoForBookRequest.Volume) => BookRequestSortBy.Volume,
                nameof(DtoForBookRequest.Edition) => BookRequestSortBy.Edition,
                nameof(DtoForBookRequest.CategoryName) => BookRequestSortBy.CategoryName,
                nameof(DtoForBookRequest.MemberName) => BookRequestSortBy.MemberName,
                nameof(DtoForBookRequest.RequestDate) => BookRequestSortBy.RequestDate,
                nameof(DtoForBookRequest.RequestStatus) => BookRequestSortBy.RequestStatus,
                nameof(DtoForBookRequest.ApprovedByName) => BookRequestSortBy.ApprovedByName,
                nameof(DtoForBookRequest.MemberType) => BookRequestSortBy.MemberType,
                _ => BookRequestFilter.SortBy
            };

            // Any sorting mode other than ascending or descending maps to NoSorting.
            BookRequestFilter.SortType = gridSort.SortingMode switch
            {
                Allevik.Scoms.Shared.Components.Grid.Enum.SortingMode.Ascending => CYRODEX.Shared.Enum.SortType.Ascending,
                Allevik.Scoms.Shared.Components.Grid.Enum.SortingMode.Descending => CYRODEX.Shared.Enum.SortType.Descending,
                _ => CYRODEX.Shared.Enum.SortType.NoSorting
            };

            // Sorting keeps the current page number.
            await RefreshBookRequestsAsync().ConfigureAwait(false);
        }

        //request status updation functionality
        //populating the confiramtion popup with reuired details before confirmation.
        private void OpenStatusUpdateConfirmation(DtoForBookRequest bookRequest, BookRequestStatus bookRequestStatus)
        {
            // Copies only the fields the dialog and the update call use into a new object, so the
            // grid row stays untouched while remarks are edited.
            BookRequestForStatusUpdate = new DtoForBookRequest()
            {
                Id = (bookRequest?.Id).Value,
                RequestStatus = (bookRequest?.RequestStatus).Value,
                Remarks = bookRequest?.Remarks,
                BookTitle = bookRequest?.BookTitle
            };

            // The copy carries the target status, not the row's current one; both the dialog text
            // and the update call read it from here.
            BookRequestForStatusUpdate.RequestStatus = bookRequestStatus;

            ShowUpdateConfirmation = true;
            DisableUpdateConfirmationPrimaryBtn = false;

            // Approve and Reject get their own button text; any other target, such as Queue, shows
            // "Update".
            UpdateConfirmationPrimaryBtnText = bookRequestStatus switch
            {
                BookRequestStatus.Approve => "Approve",
                BookRequestStatus.Reject => "Reject",
                _ => "Update"
            };
        }

        //udpation the request status
        private async Task UpdateBookRequestStatusAsync(bool status)
        {
            if (!status)
            {
                ShowUpdateConfirmation = false;
                return;
            }

            try
            {
                // Disabling the primary button while the call runs keeps a second click from
                // sending the same update twice.
                DisableUpdateConfirmationPrimaryBtn = true;
                UpdateConfirmationPrimaryBtnText = "Processing...";
                var response = await BookRequestClient.UpdateBookRequestStatusAsync(new DtoForUpdateBookRequestStatus
                {
                    RequestId = BookRequestForStatusUpdate.Id,
                    RequestStatus = BookRequestForStatusUpdate.RequestStatus,
                    ApprovedBy = (AuthResponse?.EmployeeInfo?.StaffId).Value,
                    Remarks = BookRequestForStatusUpdate.Remarks
                }).ConfigureAwait(false);

                // A refused request leaves the dialog open with its remarks; only success closes
                // it and reloads the page.
                if (response.IsSuccess == false)
                {
                    ToastService.ShowError(response.Message, true);
                    return;
                }

                ToastService.ShowSuccess("Book request status updated successfully.");
                ShowUpdateConfirmation = false;
                await RefreshBookRequestsAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message, true);
            }
            finally
            {
                DisableUpdateConfirmationPrimaryBtn = false;
                // The button label is rebuilt from the target status the same way
                // OpenStatusUpdateConfirmation sets it, so it reads correctly again after success
                // or failure.
                UpdateConfirmationPrimaryBtnText = BookRequestForStatusUpdate.RequestStatus switch
                {
                    BookRequestStatus.Approve => "Approve",
                    BookRequestStatus.Reject => "Reject",
                    _ => "Update"
                };
            }
        }

        //issuance os book functionality.
        //populating the confiramtion popup with reuired details before confirmation.
        private void OpenIssueConfirmation(DtoForBookRequest bookRequest)
        {
            BookRequestForIssue = bookRequest;

            ShowIssueConfirmation = true;
            DisableIssueConfirmationPrimaryBtn = false;
            IssueConfirmationPrimaryBtnText = "Issue";
            DuesDays = 0;
        }

        /// <summary>
        /// Called by the issue dialog's OnClose. A false result only hides the dialog; a true
        /// result asks the server to issue the row's book to its member with the entered dues days,
        /// and on success closes the dialog and reloads so the row shows as issued.
        /// </summary>
        private async Task IssueBookToMemberAsync(bool status)
        {
            if (!status)
            {
                ShowIssueConfirmation = false;
                return;
            }

            try
            {
                // The button stays disabled with "Processing..." until the call ends, so one
                // confirmation sends one issue request.
                DisableIssueConfirmationPrimaryBtn = true;
                IssueConfirmationPrimaryBtnText = "Processing...";
                var response = await BookFlowClient.IssueBookAsync(new DtoForBookFlow
                {
                    BookId = BookRequestForIssue.BookId,
                    MemberId = BookRequestForIssue.MemberId,
                    MemberType = BookRequestForIssue.MemberType,
                    DaysLeft = DuesDays
                }).ConfigureAwait(false);

                // When the server refuses, the dialog stays open with the entered days so the user
                // can adjust and confirm again.
                if (response.IsSuccess == false)
                {
                    ToastService.ShowError(response.Message, true);
                    return;
                }

                ToastService.ShowSuccess("Book issued successfully.");
                ShowIssueConfirmation = false;
                await RefreshBookRequestsAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message, true);
            }
            finally
            {
                DisableIssueConfirmationPrimaryBtn = false;
                // Restores the label whatever the outcome, ready for the next issue.
                IssueConfirmationPrimaryBtnText = "Issue";
            }
        }

        /// <summary>
        /// Builds the page by hand: an optional export spinner, then either the loading spinner or
        /// the toolbar card and grid, and finally both confirmation dialogs, which are always in
        /// the tree and shown by their ShowDialog flag. Sequence numbers are fixed constants per
        /// position, which the renderer relies on to diff re-renders, so a new element needs its
        /// own unused number rather than a renumbering.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The export spinner is added on top of whatever else renders, so the grid stays in
            // the tree while it is being read for export.
            if (ShowExportSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.AddComponentParameter(1, "Label", "Exporting...");
                builder.AddComponentParameter(2, "Centered", true);
                builder.CloseComponent();
            }

            // While loading, the spinner takes the place of the whole card and grid.
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(3);
                builder.AddComponentParameter(4, "Label", "Loading Books");
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "card");
                builder.AddAttribute(7, "style", "border-top: 3px solid #002a5c");
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "card-header py-1 px-2");
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "d-flex gap-1 align-items-center");

                // One button per action configured for the sub menu. The click handler and the
                // disabled state are both delegated to ActionService, which receives this
                // component and the action's Function or Method name.
                foreach (var action in SubMenu?.Actions ?? [])
                {
                    builder.OpenComponent<ScomsButton>(12);
                    builder.AddComponentParameter(13, "ButtonClass", action?.ButtonClass);
                    builder.AddComponentParameter(14, "TooltipPosition", TooltipPosition.Bottom);
                    builder.AddComponentParameter(15, "Title", action?.Title);
                    builder.AddComponentParameter(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                    builder.AddComponentParameter(17, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                    builder.AddAttribute(18, "ChildContent", (RenderFragment)(childBuilder =>
                    {
                        childBuilder.OpenElement(19, "i");
                        childBuilder.AddAttribute(20, "class", action?.Icon);
                        childBuilder.CloseElement();
                    }));
                    builder.CloseComponent();
                }

                // An empty auto-margin block pushes the status filter and search box to the right
                // of the toolbar.
                builder.AddMarkupContent(21, "<div class=\"mx-auto\"></div>");

                builder.OpenElement(22, "div");
                builder.OpenComponent<ScomsDropdownList<BookRequestStatus, string>>(23);
                builder.AddComponentParameter(24, "EnableFilter", true);
                builder.AddComponentParameter(25, "FloatingLabel", true);
                builder.AddComponentParameter(26, "Label", "Request Status");
                builder.AddComponentParameter(27, "SelectedValue", BookRequestFilter.RequestStatus);
                builder.AddComponentParameter(28, "Clearable", true);
                builder.AddComponentParameter(29, "SelectedValueChanged", EventCallback.Factory.Create<BookRequestStatus>(this, OnStatusChangedAsync));
                // Options are the enum names as strings; GetItemValue parses a name back into
                // BookRequestStatus and GetItemText shows its description, so adding an enum
                // member adds an option here.
                builder.AddComponentParameter(30, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(BookRequestStatus)));
                builder.AddComponentParameter(31, "GetItemValue", new Func<string, BookRequestStatus>(item => (BookRequestStatus)Enum.Parse(typeof(BookRequestStatus), item)));
                builder.AddComponentParameter(32, "GetItemText", new Func<string, string>(item => CYRODEX.Shared.Enum.EnumHelper.GetDescription((BookRequestStatus)Enum.Parse(typeof(BookRequestStatus), item))));
                builder.AddComponentParameter(33, "Placeholder", "Request Status");
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(35, "div");
                builder.OpenComponent<ScomsTextBox>(36);
                builder.AddComponentParameter(37, "Placeholder", "Search");
                builder.AddComponentParameter(38, "Label", "Search");
                builder.AddComponentParameter(39, "FloatingLabel", true);
                builder.AddComponentParameter(40, "IsClearable", true);
                // OnInput rather than a value change is used so a search starts while typing, with
                // the debounce limiting calls.
                builder.AddComponentParameter(41, "OnInput", EventCallback.Factory.Create<string>(this, BookRequestGlobalSearchAsync));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenComponent<ScomsGridView<DtoForBookRequest>>(43);
                // The grid receives only the current page; pagination is driven by the server,
                // with PageSize, CurrentPage and TotalRows taken from the filter and the first
                // row's TotalCount.
                builder.AddComponentParameter(44, "DataSource", BookRequests);
                builder.AddComponentParameter(45, "AllowColumnsSelection", true);
                builder.AddComponentParameter(46, "EnableSorting", true);
                builder.AddComponentParameter(47, "EnableDynamicPagination", true);
                builder.AddComponentParameter(48, "PageSize", BookRequestFilter.PageSize);
                builder.AddComponentParameter(49, "CurrentPage", BookRequestFilter.PageNumber);
                builder.AddComponentParameter(50, "TotalRows", BookRequests?.FirstOrDefault()?.TotalCount ?? 0);
                builder.AddComponentParameter(51, "OnSort", EventCallback.Factory.Create<ScomsGridView<DtoForBookRequest>.GridSort>(this, OnBookRequestSortAsync));
                builder.AddComponentParameter(52, "OnPageChanged", EventCallback.Factory.Create<int>(this, OnBookRequestPageChangedAsync));
                builder.AddComponentParameter(53, "SortField", GridSort.Field);
                builder.AddComponentParameter(54, "SortingMode", GridSort.SortingMode);
                builder.AddComponentParameter(55, "EnablePagination", true);
                builder.AddAttribute(56, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<GridColumns>(57);
                    gridBuilder.AddAttribute(58, "ChildContent", (RenderFragment)(columnsBuilder =>
                    {
                        // Plain columns use AddGridColumn, which takes three sequence numbers, so
                        // each call's start is spaced by four.
                        AddGridColumn(columnsBuilder, 59, "Date", "RequestDate");
                        AddGridColumn(columnsBuilder, 63, "Requested By", "MemberName");
                        AddGridColumn(columnsBuilder, 67, "Member Type", "MemberType");
                        AddGridColumn(columnsBuilder, 71, "Barcode", "BarCode");

                        columnsBuilder.OpenComponent<GridColumn>(75);
                        columnsBuilder.AddComponentParameter(76, "Heading", "Book No.");
                        columnsBuilder.AddComponentParameter(77, "Field", "BookId");
                        // Book number is rendered only for positive ids, so a request without a
                        // book id shows an empty cell.
                        columnsBuilder.AddAttribute(78, "Template", (RenderFragment<object>)(context => templateBuilder =>
                        {
                            var bookRequest = context as DtoForBookRequest;
                            if (bookRequest!.BookId > 0)
                            {
                                templateBuilder.OpenElement(79, "span");
                                templateBuilder.AddContent(80, bookRequest.BookId);
                                templateBuilder.CloseElement();
                            }
                        }));
                        columnsBuilder.CloseComponent();

                        AddGridColumn(columnsBuilder, 82, "Book Title", "BookTitle");
                        AddGridColumn(columnsBuilder, 86, "Publisher", "PublisherName");
                        AddGridColumn(columnsBuilder, 90, "Volume", "Volume");
                        AddGridColumn(columnsBuilder, 94, "Edition", "Edition");
                        AddGridColumn(columnsBuilder, 98, "Category", "CategoryName");

                        columnsBuilder.OpenComponent<GridColumn>(102);
                        columnsBuilder.AddComponentParameter(103, "Heading", "Status");
                        columnsBuilder.AddComponentParameter(104, "Field", "RequestStatus");
                        columnsBuilder.AddAttribute(105, "Template", (RenderFragment<object>)(context => templateBuilder =>
                        {
                            var bookRequest = context as DtoForBookRequest;
                            // Each status gets a badge colour; any status not listed here, such as
                            // Queue, falls back to bg-info.
                            var badgeClass = bookRequest!.RequestStatus switch
                            {
                                BookRequestStatus.Approve => "bg-success",
                                BookRequestStatus.Pending => "bg-warning text-black",
                                BookRequestStatus.Reject => "bg-danger",
                                BookRequestStatus.Cancelled => "bg-secondary",
                                _ => "bg-info"
                            };
                            templateBuilder.OpenElement(106, "span");
                            templateBuilder.AddAttribute(107, "class", "badge " + badgeClass);
                            templateBuilder.AddContent(108, CYRODEX.Shared.Enum.EnumHelper.GetDescription(bookRequest.RequestStatus));
                            templateBuilder.CloseElement();
                        }));
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(110);
                        columnsBuilder.AddComponentParameter(111, "Heading", "Issued");
                        columnsBuilder.AddComponentParameter(112, "Field", "Issued");
                        // Issued is shown as a fixed badge from the boolean flag, not from the raw
                        // value.
                        columnsBuilder.AddAttribute(113, "Template", (RenderFragment<object>)(context => templateBuilder =>
                        {
                            var bookRequest = context as DtoForBookRequest;
                            if (bookRequest!.Issued)
                            {
                                templateBuilder.AddMarkupContent(114, "<span class=\"badge bg-success\">Issued</span>");
                            }
                            else
                            {
                                templateBuilder.AddMarkupContent(115, "<span class=\"badge bg-secondary\">Not Issued</span>");
                            }
                        }));
                        columnsBuilder.CloseComponent();

                        AddGridColumn(columnsBuilder, 117, "Approved By", "ApprovedByName");
                        AddGridColumn(columnsBuilder, 121, "Remarks", "Remarks");

                        columnsBuilder.OpenComponent<GridColumn>(125);
                        // Marked not exportable so the action menu stays out of PDF and Excel
                        // exports.
                        columnsBuilder.AddComponentParameter(126, "Exportable", false);
                        columnsBuilder.AddComponentParameter(127, "Heading", "Action");
                        columnsBuilder.AddAttribute(128, "Template", (RenderFragment<object>)(context => templateBuilder => BuildActionTemplate(templateBuilder, context)));
                        columnsBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }));
                // Captures the rendered grid into BookRequestsGridView, which the export and
                // spinner code then use.
                builder.AddComponentReferenceCapture(160, value => BookRequestsGridView = (ScomsGridView<DtoForBookRequest>)value);
                builder.CloseComponent();
            }

            // Update dialog, driven by the fields OpenStatusUpdateConfirmation fills; its OnClose
            // result decides whether the update is sent.
            builder.OpenComponent<ScomsDialog>(161);
            builder.AddComponentParameter(162, "ShowDialog", ShowUpdateConfirmation);
            builder.AddComponentParameter(163, "Width", "400px");
            builder.AddComponentParameter(164, "PrimaryButtonText", UpdateConfirmationPrimaryBtnText);
            builder.AddComponentParameter(165, "DisablePrimaryButton", DisableUpdateConfirmationPrimaryBtn);
            builder.AddComponentParameter(166, "OnClose", EventCallback.Factory.Create<bool>(this, UpdateBookRequestStatusAsync));
            builder.AddAttribute(167, "Title", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(168, "Confirmation");
            }));
            builder.AddAttribute(169, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenElement(170, "p");
                dialogBuilder.AddAttribute(171, "class", "mb-1");
                dialogBuilder.AddContent(172, "Are you sure you want to make book request status as ");
                dialogBuilder.OpenElement(173, "b");
                dialogBuilder.AddContent(174, BookRequestForStatusUpdate.RequestStatus);
                dialogBuilder.CloseElement();
                dialogBuilder.AddMarkupContent(175, "\n            for ");
                dialogBuilder.AddContent(176, BookRequestForStatusUpdate.BookTitle);
                dialogBuilder.AddContent(177, "?");
                dialogBuilder.CloseElement();
                dialogBuilder.OpenComponent<ScomsTextBox>(179);
                dialogBuilder.AddComponentParameter(180, "FloatingLabel", true);
                dialogBuilder.AddComponentParameter(181, "Label", "Remarks");
                dialogBuilder.AddComponentParameter(182, "Multiline", true);
                dialogBuilder.AddComponentParameter(183, "MultilineRow", "3");
                dialogBuilder.AddComponentParameter(184, "Value", BookRequestForStatusUpdate.Remarks);
                // Remarks edits go straight into the detached copy and are sent only when the
                // update is confirmed.
                dialogBuilder.AddComponentParameter(185, "ValueChanged", EventCallback.Factory.Create<string>(this, value => BookRequestForStatusUpdate.Remarks = value));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            // Issue dialog, driven by the fields OpenIssueConfirmation fills; only the dues days
            // can be edited here.
            builder.OpenComponent<ScomsDialog>(187);
            builder.AddComponentParameter(188, "ShowDialog", ShowIssueConfirmation);
            builder.AddComponentParameter(189, "Width", "400px");
            builder.AddComponentParameter(190, "PrimaryButtonText", IssueConfirmationPrimaryBtnText);
            builder.AddComponentParameter(191, "DisablePrimaryButton", DisableIssueConfirmationPrimaryBtn);
            builder.AddComponentParameter(192, "OnClose", EventCallback.Factory.Create<bool>(this, IssueBookToMemberAsync));
            builder.AddAttribute(193, "Title", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(194, "Confirmation");
            }));
            builder.AddAttribute(195, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenElement(196, "p");
                dialogBuilder.AddAttribute(197, "class", "mb-1");
                dialogBuilder.AddContent(198, "Are you sure you want to issue ");
                dialogBuilder.OpenElement(199, "strong");
                dialogBuilder.AddContent(200, BookRequestForIssue.BookTitle);
                dialogBuilder.CloseElement();
                dialogBuilder.AddContent(201, " to ");
                dialogBuilder.OpenElement(202, "strong");
                dialogBuilder.AddContent(203, BookRequestForIssue.MemberType.ToString());
                dialogBuilder.AddContent(204, ": ");
                dialogBuilder.AddContent(205, BookRequestForIssue.MemberName);
                dialogBuilder.CloseElement();
                dialogBuilder.AddContent(206, "?");
                dialogBuilder.CloseElement();
                dialogBuilder.OpenComponent<ScomsNumericTextBox<int>>(208);
                dialogBuilder.AddComponentParameter(209, "FloatingLabel", true);
                dialogBuilder.AddComponentParameter(210, "Label", "Dues Days");
                dialogBuilder.AddComponentParameter(211, "Value", DuesDays);
                // Entered days are kept in DuesDays and sent as DaysLeft when the issue is
                // confirmed.
                dialogBuilder.AddComponentParameter(212, "ValueChanged", EventCallback.Factory.Create<int>(this, value => DuesDays = value));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds a column with only a heading and a field, using sequence, sequence + 1 and sequence
        /// + 2, so callers must leave at least three numbers free from the start they pass.
        /// </summary>
        private static void AddGridColumn(RenderTreeBuilder builder, int sequence, string heading, string field)
        {
            builder.OpenComponent<GridColumn>(sequence);
            builder.AddComponentParameter(sequence + 1, "Heading", heading);
            builder.AddComponentParameter(sequence + 2, "Field", field);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a row's actions, and nothing for users without the Update permission. A row with
        /// status Pending or Queue gets a menu to move it to Queue, Approve or Reject; an approved
        /// row not yet issued gets the issue button. The two cases need different statuses, so at
        /// most one of them renders for a row.
        /// </summary>
        private void BuildActionTemplate(RenderTreeBuilder builder, object context)
        {
            var bookRequest = context as DtoForBookRequest;
            // Permission is checked against the sub menu on each render, so a missing sub menu or
            // permission list hides all row actions.
            var canUpdate = SubMenu?.OperationPermissions?.Contains(CYRODEX.Shared.Enum.PermissionType.Update) == true;

            // Only requests that have not yet been decided can change status, and Queue is offered
            // even for a row already queued.
            if ((bookRequest!.RequestStatus is BookRequestStatus.Pending or BookRequestStatus.Queue) && canUpdate)
            {
                builder.OpenElement(129, "div");
                builder.AddAttribute(130, "class", "dropstart d-inline-block");
                builder.AddMarkupContent(131, "<button class=\"btn btn-sm border-0 p-0 m-0\" type=\"button\" title=\"Actions\" data-bs-toggle=\"dropdown\" aria-expanded=\"false\"><i class=\"fa fa-bars\"></i></button>");
                builder.OpenElement(132, "ul");
                builder.AddAttribute(133, "class", "dropdown-menu");

                builder.OpenElement(134, "li");
                builder.AddAttribute(135, "style", "cursor: pointer;");
                builder.OpenElement(136, "a");
                builder.AddAttribute(137, "class", "dropdown-item d-flex gap-1 align-items-center");
                builder.AddAttribute(138, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenStatusUpdateConfirmation(bookRequest, BookRequestStatus.Queue)));
                builder.AddMarkupContent(139, "Queue");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(141, "li");
                builder.AddAttribute(142, "style", "cursor: pointer;");
                builder.OpenElement(143, "a");
                builder.AddAttribute(144, "class", "dropdown-item d-flex gap-1 align-items-center");
                builder.AddAttribute(145, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenStatusUpdateConfirmation(bookRequest, BookRequestStatus.Approve)));
                builder.AddMarkupContent(146, "Approve");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(148, "li");
                builder.AddAttribute(149, "style", "cursor: pointer;");
                builder.OpenElement(150, "a");
                builder.AddAttribute(151, "class", "dropdown-item d-flex gap-1 align-items-center");
                builder.AddAttribute(152, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenStatusUpdateConfirmation(bookRequest, BookRequestStatus.Reject)));
                builder.AddMarkupContent(153, "Reject");
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }

            // Issuing is offered only after approval and only once, as the Issued flag hides the
            // button after a successful issue and reload.
            if (canUpdate && bookRequest.RequestStatus == BookRequestStatus.Approve && !bookRequest.Issued)
            {
                builder.OpenComponent<ScomsButton>(154);
                builder.AddComponentParameter(155, "ButtonClass", "brand-color p-1 m-0 border-0");
                builder.AddComponentParameter(156, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenIssueConfirmation(bookRequest)));
                builder.AddComponentParameter(157, "Title", "Issue Book");
                builder.AddAttribute(158, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.AddMarkupContent(159, "<i class=\"fa fa-arrow-right\"></i>");
                }));
                builder.CloseComponent();
            }
        }
    }
}
