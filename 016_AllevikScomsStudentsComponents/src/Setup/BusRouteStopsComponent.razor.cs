/*
 * Loads bus routes at start-up, defaults to the first one, and shows that route's stops in a
 * sortable grid whose pick-up and drop times can be edited in place. A side panel lets the user
 * attach more stops to the route, and three confirmation dialogs cover saving all rows, saving one
 * row, and deleting one row. Every data call funnels its result into shared fields such as
 * RouteId, BusRouteStops and the dialog flags, and every change ends by calling
 * RefreshBusRouteStopsAsync so the grid matches the server. BuildRenderTree turns that field state
 * into markup on each render; nothing is cached between renders.
 */
using System.Globalization;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.MultiSelectDropDown;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using ScomsConfig = Allevik.Scoms.Shared.ScomsConfig;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.Setup
{
    public class BusRouteStopsComponent : ComponentBase
    {
        /// <summary>
        /// Passed straight to the grid as its MaxHeight; defaults to 65% of the viewport height.
        /// </summary>
        [Parameter] public string MaxHeight { get; set; } = "65vh";
        [Inject] public IExportService ExportService { get; set; }
        [Inject] public ILocalStorageService LocalStorageService { get; set; }
        [Inject] public IToastService ToastService { get; set; }
        [Inject] public IBusRouteStopClient BusRouteStopClient { get; set; }
        [Inject] public IBusRouteClient BusRouteClient { get; set; }
        [Inject] public IBusStopClient BusStopClient { get; set; }
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string? ApplicationUrl { get; set; }
        [Parameter] public string? MenuUrl { get; set; }
        [Parameter] public string? TenantId { get; set; }
        /// <summary>
        /// When true, a fixed refresh, add and submit button set is shown and row buttons ignore
        /// permissions; when false, buttons come from SubMenu.Actions and row buttons need Update
        /// or Delete permission.
        /// </summary>
        [Parameter] public bool ShowStaticActions { get; set; } = false;

        /// <summary>
        /// Shared by OnInitializedAsync and RefreshBusRouteStopsAsync; while it is true the render
        /// shows only a spinner in place of the card and grid.
        /// </summary>
        public bool ShowSpinner { get; set; } = false;
        /// <summary>
        /// Stays null until the first load of a route's stops, so null means "not loaded" while an
        /// empty list means "route has no stops"; DisableSubmitBtn relies on that difference.
        /// </summary>
        public List<DtoForBusRouteStop>? BusRouteStops { get; set; } = null;
        public string PrimaryButtonText { get; set; }
        public bool DisablePrimaryButton { get; set; } = false;
        /// <summary>
        /// Stop ids picked in the add panel; it is cleared each time the panel opens and read by
        /// HandlePanelSubmitAsync.
        /// </summary>
        public List<short> BusStopIds { get; set; } = new();
        public bool ShowPanel { get; set; } = false;
        public string? PanelTitle { get; set; }
        /// <summary>
        /// Set by the component reference capture in BuildRenderTree, so it is null until the grid
        /// has rendered; search and export read it.
        /// </summary>
        public ScomsGridView<DtoForBusRouteStop>? BusRouteStopGrid { get; set; }
        public List<DtoForBusRoute>? BusRoutes { get; set; } = null;
        public List<DtoForBusStop>? BusStops { get; set; } = null;
        public CYRODEX.Shared.Dtos.Auth.DtoForSubMenus? SubMenu { get; set; } = null;
        public bool ShowPanelSpinner { get; set; } = false;
        /// <summary>
        /// Id of the route whose stops are shown; 0 means no route is selected and no stops are
        /// loaded.
        /// </summary>
        public short RouteId { get; set; } = 0;
        /// <summary>
        /// Each confirmation dialog has a show flag, a primary-button disabled flag and a
        /// primary-button text, all three toggled together while its request runs.
        /// </summary>
        public bool ShowBusRouteUpdateConfirmationDialog { get; set; } = false;
        public bool DisableBusRouteUpdateConfirmationDialogPrimaryBtn { get; set; } = false;
        public string BusRouteUpdateConfirmationDialogPrimaryBtnText { get; set; }
        public bool ShowBusRouteBulkUpdateConfirmationDialog { get; set; } = false;
        public bool DisableBusRouteBulkUpdateConfirmationDialogPrimaryBtn { get; set; } = false;
        public string BusRouteBulkUpdateConfirmationDialogPrimaryBtnText { get; set; }
        public bool ShowDeleteConfirmationDialog { get; set; } = false;
        public bool DisableDeleteConfirmationDialogPrimaryBtn { get; set; } = false;
        public string DeleteConfirmationDialogPrimaryBtnText { get; set; }
        /// <summary>
        /// Id of the row awaiting delete confirmation; the delete dialog text looks the row name up
        /// by this id.
        /// </summary>
        public int BusRouteStopId { get; set; }
        /// <summary>
        /// Row object awaiting single-row update confirmation; holding the object, not a copy,
        /// means the times edited in the grid are what gets sent.
        /// </summary>
        public DtoForBusRouteStop BusRouteStop { get; set; }

        /// <summary>
        /// Loads menu metadata and routes, picks the first route, then loads its stops; errors are
        /// shown as toasts and the spinner is always cleared.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                // Paths are passed with a leading slash added to both parameter values.
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
                BusRoutes = await BusRouteClient.GetBusRoutesAsync(ScomsConfig.OfficeId).ConfigureAwait(false);
                // An empty route list leaves RouteId at 0, so the stop load below is skipped and
                // BusRouteStops stays null.
                this.RouteId = BusRoutes.FirstOrDefault()?.RouteId ?? 0;

                if (RouteId > 0)
                    await RefreshBusRouteStopsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                // HTTP failures go to the shared handler with the toast service; any other
                // exception shows its message directly.
                HandleException.HttpRequestException(e, ToastService);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                ShowSpinner = false;
            }
        }

        /// <summary>
        /// Reloads the stops for the current RouteId and replaces BusRouteStops outright, so any
        /// unsaved time edits in the grid rows are dropped.
        /// </summary>
        private async Task RefreshBusRouteStopsAsync()
        {
            try
            {
                ShowSpinner = true;
                // Every create, update, delete and route change ends here, which keeps the grid in
                // step with the server.
                BusRouteStops = await BusRouteStopClient.BusStopsByRouteAsync(RouteId).ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                HandleException.HttpRequestException(e, ToastService);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                ShowSpinner = false;
                // Continuations run after ConfigureAwait(false) and may be off the renderer's
                // context, so StateHasChanged is sent through InvokeAsync to re-render safely.
                InvokeAsync(StateHasChanged);
            }
        }

        private async Task OnBusRouteStopAddBtnClickedAsync()
        {
            await ShowBusRouteStopPanelAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Opens the add panel right away with its own spinner, then fills the stop list and resets
        /// the selection and button state.
        /// </summary>
        private async Task ShowBusRouteStopPanelAsync()
        {
            try
            {
                ShowPanel = true;
                ShowPanelSpinner = true;
                PrimaryButtonText = "Add";
                PanelTitle = $"Add Bus Route Stop";
                BusStops = await BusStopClient.BusStopsAsync().ConfigureAwait(false);
                // Removes stops already on the route so only unassigned ones are offered; for
                // example, with stops 3 and 7 on the route and stops 1 to 8 available, the list
                // becomes 1, 2, 4, 5, 6, 8.
                BusStops = BusStops.Where(busStop => !BusRouteStops.Select(busRouteStop => busRouteStop.BusStopId).Contains(busStop.BusStopID)).ToList();
                DisablePrimaryButton = false;
                BusStopIds.Clear();
            }
            catch (HttpRequestException e)
            {
                HandleException.HttpRequestException(e, ToastService);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                ShowPanelSpinner = false;
                // Needed here as well because the method may resume off the renderer's context
                // after the awaited call.
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Handles the panel's close callback: a false status just hides the panel, a true status
        /// submits the selected stops.
        /// </summary>
        private async Task HandlePanelSubmitAsync(bool status)
        {
            if (!status)
            {
                ShowPanel = false;
                return;
            }

            try
            {
                // Builds one DTO per selected stop, each stamped with the current route, user year
                // and office; for example, selecting stops 4 and 5 on route 2 yields two rows for
                // route 2.
                List<DtoForBusRouteStop> busRouteStops = BusStopIds.Select(busStopId => new DtoForBusRouteStop
                {
                    RouteId = this.RouteId,
                    BusStopId = busStopId,
                    YearId = ScomsConfig.UserYear,
                    OfficeId = ScomsConfig.OfficeId
                }).ToList();

                var response = await BusRouteStopClient.SubmitBusRouteStopAsync(busRouteStops).ConfigureAwait(false);

                // On failure the panel stays open with the selection kept, so the user can retry.
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }

                ToastService.ShowSuccess($"Bus Route Stop added successfully.");
                // The grid is reloaded before the panel closes, so the new stops are visible as
                // soon as it disappears.
                await RefreshBusRouteStopsAsync().ConfigureAwait(false);
                ShowPanel = false;
            }
            catch (HttpRequestException e)
            {
                HandleException.HttpRequestException(e, ToastService);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                // Runs on every path, so the primary button is always enabled again with its "Add"
                // text.
                PrimaryButtonText = "Add";
                DisablePrimaryButton = false;
            }
        }

        /// <summary>
        /// Passes the search text to the grid's own filter; no server call is made.
        /// </summary>
        public void BusRouteStopSearch(string value)
        {
            BusRouteStopGrid.Search(value);
        }

        /// <summary>
        /// Copies the multiselect's current values into BusStopIds, replacing the earlier selection
        /// entirely.
        /// </summary>
        private void OnBusStopChanged(IEnumerable<short> busStopIds)
        {
            BusStopIds = busStopIds.ToList();
        }

        /// <summary>
        /// Only opens the bulk confirmation dialog; the save itself happens in
        /// UpdateBulkPickupDropOffAsync once the user confirms.
        /// </summary>
        private void OnBusStopRouteSaveBtnClicked()
        {
            this.ShowBusRouteBulkUpdateConfirmationDialog = true;
            this.DisableBusRouteBulkUpdateConfirmationDialogPrimaryBtn = false;
            this.BusRouteBulkUpdateConfirmationDialogPrimaryBtnText = "Yes";
        }

        /// <summary>
        /// Sends every loaded row, with the times edited in the grid, in one call; a false status
        /// just closes the dialog.
        /// </summary>
        private async Task UpdateBulkPickupDropOffAsync(bool status)
        {
            if (!status)
            {
                this.ShowBusRouteBulkUpdateConfirmationDialog = false;
                return;
            }

            try
            {
                // Disabling the button and changing its text while the request runs keeps the user
                // from confirming twice.
                this.DisableBusRouteBulkUpdateConfirmationDialogPrimaryBtn = true;
                this.BusRouteBulkUpdateConfirmationDialogPrimaryBtnText = "Updating...";

                // Grid edits only touch the time fields, so each row is stamped with the current
                // office and user year before sending; this changes the objects held in
                // BusRouteStops.
                this.BusRouteStops.ForEach(x =>
                {
                    x.OfficeId = ScomsConfig.OfficeId;
                    x.YearId = ScomsConfig.UserYear;
                });

                var response = await BusRouteStopClient.UpdatePickupAndDropOffAsync(this.BusRouteStops).ConfigureAwait(false);

                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    // On failure the dialog stays open; the finally block still re-enables its
                    // button.
                    return;
                }

                ToastService.ShowSuccess($"Bus Route Stops updated successfully.");
                this.ShowBusRouteBulkUpdateConfirmationDialog = false;
                // The dialog is hidden first, then the list is reloaded from the server.
                await RefreshBusRouteStopsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                HandleException.HttpRequestException(e, ToastService);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                this.DisableBusRouteBulkUpdateConfirmationDialogPrimaryBtn = false;
                this.BusRouteBulkUpdateConfirmationDialogPrimaryBtnText = "Yes";
            }
        }

        /// <summary>
        /// Stores only the row id; the delete dialog and the delete call both read it later.
        /// </summary>
        private void OpenDeleteConfirmationDialog(DtoForBusRouteStop busRouteStop)
        {
            this.BusRouteStopId = busRouteStop.Id;
            ShowDeleteConfirmationDialog = true;
            DisableDeleteConfirmationDialogPrimaryBtn = false;
            DeleteConfirmationDialogPrimaryBtnText = "Yes";
        }

        /// <summary>
        /// Deletes the row whose id was stored by OpenDeleteConfirmationDialog; a false status
        /// closes the dialog without deleting.
        /// </summary>
        private async Task SubmitDeleteConfirmationDialogAsync(bool status)
        {
            if (!status)
            {
                ShowDeleteConfirmationDialog = false;
                return;
            }

            try
            {
                DisableDeleteConfirmationDialogPrimaryBtn = true;
                DeleteConfirmationDialogPrimaryBtnText = "Deleting...";

                // The stored int id is cast to short for the client call.
                var response = await BusRouteStopClient.DeleteBusRouteStopAsync((short)this.BusRouteStopId).ConfigureAwait(false);

                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }

                ToastService.ShowSuccess($"Bus Route Stop deleted successfully.");
                ShowDeleteConfirmationDialog = false;
                await RefreshBusRouteStopsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                HandleException.HttpRequestException(e, ToastService);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                DisableDeleteConfirmationDialogPrimaryBtn = false;
                DeleteConfirmationDialogPrimaryBtnText = "Yes";
            }
        }

        /// <summary>
        /// Remembers the clicked row so the single-row dialog can send that row with its edited
        /// times.
        /// </summary>
        private void OpenBusRouteUpdateConfirmation(DtoForBusRouteStop busRouteStop)
        {
            this.BusRouteStop = busRouteStop;
            ShowBusRouteUpdateConfirmationDialog = true;
            DisableBusRouteUpdateConfirmationDialogPrimaryBtn = false;
            BusRouteUpdateConfirmationDialogPrimaryBtnText = "Yes";
        }

        /// <summary>
        /// Sends only the remembered row through the single-item overload of
        /// UpdatePickupAndDropOffAsync; a false status closes the dialog.
        /// </summary>
        private async Task SubmitBusRouteUpdateConfirmationDialogAsync(bool status)
        {
            if (!status)
            {
                ShowBusRouteUpdateConfirmationDialog = false;
                return;
            }

            try
            {
                DisableBusRouteUpdateConfirmationDialogPrimaryBtn = true;
                BusRouteUpdateConfirmationDialogPrimaryBtnText = "Updating...";

                var response = await BusRouteStopClient.UpdatePickupAndDropOffAsync(this.BusRouteStop).ConfigureAwait(false);

                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }

                ToastService.ShowSuccess($"Bus Route Stop updated successfully.");
                ShowBusRouteUpdateConfirmationDialog = false;
                await RefreshBusRouteStopsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                HandleException.HttpRequestException(e, ToastService);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                DisableBusRouteUpdateConfirmationDialogPrimaryBtn = false;
                BusRouteUpdateConfirmationDialogPrimaryBtnText = "Yes";
            }
        }

        /// <summary>
        /// Route dropdown handler: switches RouteId first, because the reload reads it.
        /// </summary>
        private async Task OnBusRouteChangedAsync(short routeId)
        {
            RouteId = routeId;
            await RefreshBusRouteStopsAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// True only when stops have loaded and the list is empty; while BusRouteStops is still
        /// null it returns false.
        /// </summary>
        private bool DisableSubmitBtn() => this.BusRouteStops != null && !this.BusRouteStops.Any();

        /// <summary>
        /// Takes the headings of the grid's visible columns and its visible rows, so exports follow
        /// the grid's current columns, sort and search; both values are null before the grid
        /// reference is set.
        /// </summary>
        private (List<string> columns, List<object> data) PrepareExportData()
        {
            var columns = BusRouteStopGrid?.GetVisibleColumns()?.Select(x => x.Heading)?.ToList();
            var data = BusRouteStopGrid?.GetVisibleData();
            return (columns, data);
        }

        public async Task ExportToPdfAsync()
        {
            var (columns, data) = PrepareExportData();

            // The title ends with the name of the route matching RouteId; if no route matches, the
            // name adds nothing to the text.
            await ExportService.ExportToPdfAsync<object>(columns, data,
                                title: $"Bus Route Stops for the Bus Route " + this.BusRoutes?.FirstOrDefault(x => x.RouteId == RouteId)?.RouteName).ConfigureAwait(false);
        }

        public async Task ExportToExcelAsync()
        {
            var (columns, data) = PrepareExportData();

            await ExportService.ExportToExcelAsync<object>(columns, data, fileName: "BusRouteStops").ConfigureAwait(false);
        }

        /// <summary>
        /// True when there is no grid reference yet, no sorted data, or no rows, so export stays
        /// disabled until the grid shows at least one row.
        /// </summary>
        public bool DisableExportBtn() => this.BusRouteStopGrid?.SortedDataSource?.Any() != true;

        /// <summary>
        /// Builds the markup by hand; the sequence numbers mark source positions for Blazor's
        /// diffing and must stay fixed and distinct when editing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // While loading, the spinner replaces the whole card and grid; the dialogs below are
            // still rendered in both cases.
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

                // Static mode wires the three buttons straight to this component's handlers.
                if (ShowStaticActions)
                {
                    builder.OpenComponent<ScomsButton>(9);
                    builder.AddComponentParameter(10, "TooltipPosition", TooltipPosition.Bottom);
                    builder.AddComponentParameter(11, "Title", "Refresh Bus Route Stop");
                    builder.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshBusRouteStopsAsync));
                    builder.AddComponentParameter(13, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(14, "<i class=\"fa fa-refresh\"></i>")));
                    builder.CloseComponent();

                    builder.OpenComponent<ScomsButton>(16);
                    builder.AddComponentParameter(17, "TooltipPosition", TooltipPosition.Bottom);
                    builder.AddComponentParameter(18, "Title", "Add Bus Route Stop");
                    builder.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnBusRouteStopAddBtnClickedAsync));
                    builder.AddComponentParameter(20, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(21, "<i class=\"fa fa-plus\"></i>")));
                    builder.CloseComponent();

                    builder.OpenComponent<ScomsButton>(23);
                    builder.AddComponentParameter(24, "TooltipPosition", TooltipPosition.Bottom);
                    builder.AddComponentParameter(25, "Title", "Submit Bus Route Stops");
                    builder.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnBusStopRouteSaveBtnClicked));
                    builder.AddComponentParameter(27, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(28, "<i class=\"fa fa-floppy-disk\"></i>")));
                    builder.CloseComponent();
                }
                else
                {
                    // Menu-driven mode: a missing SubMenu or Actions list gives an empty list, so
                    // no buttons render.
                    foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
                    {
                        // Reusing sequence number 29 for each loop pass is fine because each pass
                        // comes from the same source position.
                        builder.OpenComponent<ScomsButton>(29);
                        builder.AddComponentParameter(30, "Title", action.Title);
                        builder.AddComponentParameter(31, "TooltipPosition", TooltipPosition.Bottom);
                        builder.AddComponentParameter(32, "ButtonClass", action.ButtonClass);
                        // The click and disabled state are resolved through ActionService by the
                        // action's Function and Method strings, so they must match member names
                        // this component exposes.
                        builder.AddComponentParameter(33, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                        builder.AddComponentParameter(34, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                        builder.AddComponentParameter(35, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenElement(36, "i");
                            content.AddAttribute(37, "class", action?.Icon);
                            content.CloseElement();
                        }));
                        builder.CloseComponent();
                    }
                }

                builder.CloseElement();
                // An auto-margin spacer between the action buttons and the route and search
                // controls inside the flex row.
                builder.AddMarkupContent(38, "<div class=\"mx-auto\"></div>");

                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", "flex-grow-1 flex-md-grow-0");
                builder.OpenComponent<ScomsDropdownList<short, DtoForBusRoute>>(41);
                builder.AddComponentParameter(42, "Label", "Bus Route");
                builder.AddComponentParameter(43, "FloatingLabel", true);
                builder.AddComponentParameter(44, "EnableFilter", true);
                // The dropdown lists the loaded routes and shows RouteId as selected; choosing
                // another route calls OnBusRouteChangedAsync.
                builder.AddComponentParameter(45, "DataSource", (IEnumerable<DtoForBusRoute>?)BusRoutes);
                builder.AddComponentParameter(46, "SelectedValue", RouteId);
                builder.AddComponentParameter(47, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnBusRouteChangedAsync));
                builder.AddComponentParameter(48, "GetItemText", (Func<DtoForBusRoute, string>)(item => item.RouteName));
                builder.AddComponentParameter(49, "GetItemValue", (Func<DtoForBusRoute, short>)(item => item.RouteId));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(51, "div");
                builder.AddAttribute(52, "class", "flex-grow-1 flex-md-grow-0");
                builder.OpenComponent<ScomsTextBox>(53);
                builder.AddComponentParameter(54, "Placeholder", "Search");
                builder.AddComponentParameter(55, "Label", "Search");
                builder.AddComponentParameter(56, "FloatingLabel", true);
                // Each input callback passes the current text to BusRouteStopSearch.
                builder.AddComponentParameter(57, "OnInput", EventCallback.Factory.Create<string>(this, BusRouteStopSearch));
                builder.CloseComponent();
                builder.CloseElement();

                // These close the flex row, the card header and the card, so the grid below
                // renders after the card, not inside it.
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenComponent<ScomsGridView<DtoForBusRouteStop>>(58);
                // The grid binds to BusRouteStops directly, so it shows nothing while that list is
                // null.
                builder.AddComponentParameter(59, "DataSource", (IEnumerable<DtoForBusRouteStop>?)BusRouteStops);
                builder.AddComponentParameter(60, "MaxHeight", MaxHeight);
                builder.AddComponentParameter(61, "EnableSorting", true);
                builder.AddComponentParameter(62, "ChildContent", (RenderFragment)(gridContent =>
                {
                    gridContent.OpenComponent<GridColumns>(63);
                    gridContent.AddComponentParameter(64, "ChildContent", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<GridColumn>(65);
                        columns.AddComponentParameter(66, "Field", "BusRouteStop");
                        columns.AddComponentParameter(67, "Heading", "Bus Route Stop");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(69);
                        columns.AddComponentParameter(70, "Field", "PickUpTime");
                        columns.AddComponentParameter(71, "Heading", "Pick Up Time");
                        // The template receives the row as object and casts it back to
                        // DtoForBusRouteStop to bind its time.
                        columns.AddComponentParameter(72, "Template", (RenderFragment<object>)(context => cell =>
                        {
                            var busRouteStop = context as DtoForBusRouteStop;
                            cell.OpenElement(73, "input");
                            cell.AddAttribute(74, "type", "time");
                            cell.AddAttribute(75, "class", "form-control form-control-sm");
                            // The time is written in invariant HH:mm:ss form for the time input;
                            // for example, 7:30 AM becomes "07:30:00".
                            cell.AddAttribute(76, "value", BindConverter.FormatValue(busRouteStop.PickUpTime, "HH:mm:ss", CultureInfo.InvariantCulture));
                            // On change the input value is parsed back with the same format and
                            // written into the row object itself, which the save dialogs later
                            // send.
                            cell.AddAttribute(77, "onchange", EventCallback.Factory.CreateBinder(this, (DateTime value) => busRouteStop.PickUpTime = value, busRouteStop.PickUpTime, "HH:mm:ss", CultureInfo.InvariantCulture));
                            // Tells the renderer that this event updates the value attribute, so
                            // later renders keep the input and the field in step.
                            cell.SetUpdatesAttributeName("value");
                            cell.CloseElement();
                        }));
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(79);
                        columns.AddComponentParameter(80, "Field", "DropTime");
                        columns.AddComponentParameter(81, "Heading", "Drop Time");
                        columns.AddComponentParameter(82, "Template", (RenderFragment<object>)(context => cell =>
                        {
                            var busRouteStop = context as DtoForBusRouteStop;
                            cell.OpenElement(83, "input");
                            cell.AddAttribute(84, "type", "time");
                            cell.AddAttribute(85, "class", "form-control form-control-sm");
                            cell.AddAttribute(86, "value", BindConverter.FormatValue(busRouteStop.DropTime, "HH:mm:ss", CultureInfo.InvariantCulture));
                            cell.AddAttribute(87, "onchange", EventCallback.Factory.CreateBinder(this, (DateTime value) => busRouteStop.DropTime = value, busRouteStop.DropTime, "HH:mm:ss", CultureInfo.InvariantCulture));
                            cell.SetUpdatesAttributeName("value");
                            cell.CloseElement();
                        }));
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(89);
                        // The action column is excluded from exports.
                        columns.AddComponentParameter(90, "Exportable", false);
                        columns.AddComponentParameter(91, "Heading", "Action");
                        columns.AddComponentParameter(92, "Template", (RenderFragment<object>)(context => cell =>
                        {
                            var busRouteStop = context as DtoForBusRouteStop;

                            // The update button shows when the submenu grants Update permission,
                            // or in static mode whatever the permissions.
                            if (SubMenu?.OperationPermissions?.Contains(PermissionType.Update) == true || ShowStaticActions)
                            {
                                cell.OpenComponent<ScomsButton>(93);
                                cell.AddComponentParameter(94, "ButtonClass", "m-0 p-0 border-0 brand-color");
                                cell.AddComponentParameter(95, "Title", "Update Bus Route Stop");
                                cell.AddComponentParameter(96, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenBusRouteUpdateConfirmation(busRouteStop)));
                                cell.AddComponentParameter(97, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(98, "<i class=\"fa fa-floppy-disk\"></i>")));
                                cell.CloseComponent();
                            }

                            // The delete button follows the same rule using the Delete permission.
                            if (SubMenu?.OperationPermissions?.Contains(PermissionType.Delete) == true || ShowStaticActions)
                            {
                                cell.OpenComponent<ScomsButton>(99);
                                cell.AddComponentParameter(100, "ButtonClass", "m-0 p-0 border-0 text-danger");
                                cell.AddComponentParameter(101, "Title", "Delete Bus Route Stop");
                                cell.AddComponentParameter(102, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDeleteConfirmationDialog(busRouteStop)));
                                cell.AddComponentParameter(103, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(104, "<i class=\"fa fa-trash\"></i>")));
                                cell.CloseComponent();
                            }
                        }));
                        columns.CloseComponent();
                    }));
                    gridContent.CloseComponent();
                }));
                // Captures the rendered grid instance for search and export; it is set only after
                // the grid has rendered.
                builder.AddComponentReferenceCapture(105, grid => BusRouteStopGrid = (ScomsGridView<DtoForBusRouteStop>)grid);
                builder.CloseComponent();
            }

            // The add panel: its close callback goes to HandlePanelSubmitAsync, with the button
            // text and state set by ShowBusRouteStopPanelAsync.
            builder.OpenComponent<ScomsDialog>(106);
            builder.AddComponentParameter(107, "ShowAsPanel", true);
            builder.AddComponentParameter(108, "Width", "300px");
            builder.AddComponentParameter(109, "PrimaryButtonText", PrimaryButtonText);
            builder.AddComponentParameter(110, "DisablePrimaryButton", DisablePrimaryButton);
            builder.AddComponentParameter(111, "OnClose", EventCallback.Factory.Create<bool>(this, HandlePanelSubmitAsync));
            builder.AddComponentParameter(112, "ShowDialog", ShowPanel);
            builder.AddComponentParameter(113, "Title", (RenderFragment)(title => title.AddContent(114, PanelTitle)));
            builder.AddComponentParameter(115, "ChildContent", (RenderFragment)(content =>
            {
                // The panel shows its own spinner while the bus stops load, without hiding the
                // grid behind it.
                if (ShowPanelSpinner)
                {
                    content.OpenComponent<ScomsSpinner>(116);
                    content.CloseComponent();
                }
                else
                {
                    content.OpenComponent<ScomsMultiSelectDropdown<short, DtoForBusStop>>(117);
                    content.AddComponentParameter(118, "ShowFooter", true);
                    content.AddComponentParameter(119, "ShowCheckbox", true);
                    content.AddComponentParameter(120, "DataSource", (IEnumerable<DtoForBusStop>?)BusStops);
                    content.AddComponentParameter(121, "GetItemText", (Func<DtoForBusStop, string>)(item => item.BusStopName));
                    content.AddComponentParameter(122, "GetItemValue", (Func<DtoForBusStop, short>)(item => item.BusStopID));
                    content.AddComponentParameter(123, "Label", "Bus Stops");
                    content.AddComponentParameter(124, "Placeholder", "Bus Stops");
                    // Bound to BusStopIds, which was cleared when the panel opened, so each add
                    // starts with nothing selected.
                    content.AddComponentParameter(125, "SelectedValues", (IEnumerable<short>)BusStopIds);
                    content.AddComponentParameter(126, "SelectedValuesChanged", EventCallback.Factory.Create<IEnumerable<short>>(this, OnBusStopChanged));
                    content.AddComponentParameter(127, "EnableFilter", true);
                    content.CloseComponent();
                }
            }));
            builder.CloseComponent();

            // Confirms saving all rows; its close callback goes to UpdateBulkPickupDropOffAsync.
            builder.OpenComponent<ScomsDialog>(129);
            builder.AddComponentParameter(130, "ShowDialog", ShowBusRouteBulkUpdateConfirmationDialog);
            builder.AddComponentParameter(131, "PrimaryButtonText", BusRouteBulkUpdateConfirmationDialogPrimaryBtnText);
            builder.AddComponentParameter(132, "DisablePrimaryButton", DisableBusRouteBulkUpdateConfirmationDialogPrimaryBtn);
            builder.AddComponentParameter(133, "OnClose", EventCallback.Factory.Create<bool>(this, UpdateBulkPickupDropOffAsync));
            builder.AddComponentParameter(134, "Title", (RenderFragment)(title => title.AddContent(135, "Confirmation")));
            builder.AddComponentParameter(136, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(137, "<p>Are you sure you want to update the pick up and drop time for all the bus route stops?</p>")));
            builder.CloseComponent();

            // Confirms saving the single row stored in BusRouteStop.
            builder.OpenComponent<ScomsDialog>(139);
            builder.AddComponentParameter(140, "ShowDialog", ShowBusRouteUpdateConfirmationDialog);
            builder.AddComponentParameter(141, "PrimaryButtonText", BusRouteUpdateConfirmationDialogPrimaryBtnText);
            builder.AddComponentParameter(142, "DisablePrimaryButton", DisableBusRouteUpdateConfirmationDialogPrimaryBtn);
            builder.AddComponentParameter(143, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitBusRouteUpdateConfirmationDialogAsync));
            builder.AddComponentParameter(144, "Title", (RenderFragment)(title => title.AddContent(145, "Confirmation")));
            builder.AddComponentParameter(146, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(147, "<p>Are you sure you want to update the pick up and drop time for this bus route stops?</p>")));
            builder.CloseComponent();

            // Confirms deleting the row whose id is in BusRouteStopId.
            builder.OpenComponent<ScomsDialog>(149);
            builder.AddComponentParameter(150, "ShowDialog", ShowDeleteConfirmationDialog);
            builder.AddComponentParameter(151, "PrimaryButtonText", DeleteConfirmationDialogPrimaryBtnText);
            builder.AddComponentParameter(152, "DisablePrimaryButton", DisableDeleteConfirmationDialogPrimaryBtn);
            builder.AddComponentParameter(153, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitDeleteConfirmationDialogAsync));
            builder.AddComponentParameter(154, "Title", (RenderFragment)(title => title.AddContent(155, "Confirmation")));
            builder.AddComponentParameter(156, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(157, "p");
                content.AddContent(158, "Are you sure you want to delete ");
                // Shows the row's BusRouteStop text, found in the loaded list by the stored id.
                content.AddContent(159, BusRouteStops.FirstOrDefault(x => x.Id == BusRouteStopId).BusRouteStop);
                content.AddContent(160, " bus stop?");
                content.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
