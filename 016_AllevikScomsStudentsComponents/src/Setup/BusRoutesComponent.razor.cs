/*
 * Shows the office's bus routes in a searchable, sortable, paged grid, with an add/edit side panel
 * and PDF or Excel export, all built by hand in BuildRenderTree. OnInitializedAsync resolves the
 * submenu, page size, office and year, then RefreshBusRouteAsync loads the routes and caches them
 * in local storage. The add button and each row's edit icon go through ShowBusRoutePanelAsync,
 * which loads the staff and GPS device lists and the route, then records its original values. The
 * panel's inputs write straight into BusRoute. HandlePanelSubmitAsync saves it and reloads the
 * grid, and DisablePrimaryBtn compares BusRoute with the recorded values.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.GPS;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.HRM;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.BusTracker;
using Allevik.Scoms.Shared.Services;
using System.Net.Http;
using System.Runtime.CompilerServices;
using Microsoft.JSInterop;
using CYRODEX.UI.Components.Interface;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.Setup;

/// <summary>
/// Has no markup file: all UI comes from BuildRenderTree, which reads the public properties below.
/// Handlers change those properties and then ask for a re-render.
/// </summary>
public class BusRoutesComponent : ComponentBase
{
    #region Service Injection
    [Inject]
    public IExportService ExportService { get; set; } = default!;
    [Inject]
    public IGpsDeviceClient GpsDeviceClient { get; set; } = default!;
    [Inject]
    public JsInteropService JsInteropService { get; set; } = default!;
    [Inject]
    public IBusRouteClient BusRouteClient { get; set; } = default!;
    [Inject]
    public ILocalStorageService LocalStorageService { get; set; } = default!;
    [Inject]
    public IEmployeeInfoClient EmployeeInfoClient { get; set; } = default!;
    [Inject]
    public StateContainerService ContainerService { get; set; } = default!;
    [Inject]
    public NavigationManager NavigationManager { get; set; } = default!;
    [Inject]
    public IDepartmentClient DepartmentClient { get; set; } = default!;
    [Inject]
    public IToastService ToastService { get; set; }= default!;
    #endregion

    #region Params
    /// <summary>
    /// Combined with ApplicationUrl and MenuUrl, each given a leading slash, to look up the submenu
    /// that supplies the action buttons and permissions.
    /// </summary>
    [Parameter]
    public Guid SubMenuId { get; set; }
    [Parameter]
    public string ApplicationUrl {  get; set; } = null!;
    [Parameter]
    public string MenuUrl { get; set; } = null!;
    [Parameter]
    public string TenantId { get; set; } = null!;
    /// <summary>
    /// When true, shows fixed Refresh and Add buttons instead of submenu actions. The driver column
    /// becomes plain text, and every row gets the edit icon whatever its permissions.
    /// </summary>
    [Parameter]
    public bool ShowStaticActions { get; set; }
    /// <summary>
    /// When the parent leaves this null, initialization fills it from JS interop. The grid reads it
    /// with .Value.
    /// </summary>
    [Parameter]
    public int? PageSize { get; set; }
    #endregion

    #region Properties
    /// <summary>
    /// The object bound to the panel's inputs. Every dropdown or text change writes into it, and
    /// this same instance is sent on submit.
    /// </summary>
    public DtoForBusRoute BusRoute { get; set; }
    /// <summary>
    /// Grid data source, replaced as a whole on each refresh.
    /// </summary>
    public List<DtoForBusRoute> BusRoutes { get; set; }

    public bool ShowPanel { get; set; } = false;
    public string PanelTitle { get; set; }
    public string PrimaryButtonText { get; set; }
    /// <summary>
    /// True only while a submit request is in flight. The dialog's primary button also uses two
    /// other checks.
    /// </summary>
    public bool DisablePrimaryButton { get; set; } = false;
    /// <summary>
    /// Read from the "officeId" local storage key. It scopes the route and employee queries and is
    /// stamped onto the route before saving.
    /// </summary>
    public short OfficeId { get; set; }
    /// <summary>
    /// Read from the "userYear" local storage key and stamped onto the route before saving.
    /// </summary>
    public short YearId { get; set; }
    public List<DtoForEmployeeDashboard> Employees { get; set; }
    public bool ShowPanelSpinner { get; set; } = false;
    public DtoForSubMenus SubMenu { get; set; } = null!;
    /// <summary>
    /// Name, staff and device as they were when the panel loaded. DisablePrimaryBtn compares
    /// against them to spot an unchanged edit.
    /// </summary>
    public string ExistingBusStopName { get; set; }
    public int ExistingStaffId { get; set; }
    public int ExistingDeviceId { get; set; }
    public bool ShowSpinner { get; set; } = false;
    /// <summary>
    /// Starts as a placeholder instance so search and export calls have an object. The reference
    /// capture in BuildRenderTree replaces it with the rendered grid.
    /// </summary>
    public ScomsGridView<DtoForBusRoute> BusRouteGrid { get; set; } = new();
    public string SearchText { get; set; }
    public IEnumerable<GpsDeviceDto> GpsDevices { get; set; } = null!;
    #endregion

    #region Lifecycle
    /// <summary>
    /// Sets ShowSpinner first, so a render during the awaits shows the spinner and not a grid with
    /// no data or page size.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;

            SubMenu = MenuService.GetSubMenu(
                $"/{ApplicationUrl}",
                $"/{MenuUrl}",
                SubMenuId
            );

            // The interop call runs only when no PageSize was passed in. For example, a parent
            // value of 25 skips it.
            PageSize ??= await JsInteropService.GetDynamicPageSize()
                .ConfigureAwait(false);

            // The office must be known before the refresh below, because the route query is
            // filtered by it.
            OfficeId = await LocalStorageService.GetItemAsync<short>("officeId")
                .ConfigureAwait(false);

            YearId = await LocalStorageService.GetItemAsync<short>("userYear")
                .ConfigureAwait(false);

            await RefreshBusRouteAsync()
                .ConfigureAwait(false);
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
            // Runs on success and failure alike, so the page never stays stuck on the spinner.
            ShowSpinner = false;
        }
    }
    #endregion

    #region Load Data
    /// <summary>
    /// Reloads the grid. It clears SearchText so the search box, bound to it, empties along with
    /// the grid's filter source. It then stores the fresh list in local storage under "busRoutes".
    /// </summary>
    private async Task RefreshBusRouteAsync()
    {
        try
        {
            ShowSpinner = true;
            SearchText = string.Empty;
            BusRoutes = await BusRouteClient.GetBusRoutesAsync(OfficeId)
            .ConfigureAwait(false);

            // Update Local store
            await LocalStorageService.RemoveItemAsync("busRoutes")
                .ConfigureAwait(false);
            await LocalStorageService.SetItemAsync("busRoutes", BusRoutes)
                .ConfigureAwait(false);
        // With ConfigureAwait(false) the code may resume off the renderer's context. InvokeAsync
        // sends the re-render back to the component's dispatcher.
        InvokeAsync(StateHasChanged);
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
            // Clears the spinner even after a failed load, so the grid area renders again.
            ShowSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }
    #endregion

    #region Add Button Clicked
    /// <summary>
    /// A new DTO has RouteId 0, which puts the panel into add mode.
    /// </summary>
    private async Task OnBusRouteAddBtnClickedAsync()
    {
        await ShowBusRoutePanelAsync(new DtoForBusRoute())
            .ConfigureAwait(false);
    }
    #endregion

    #region Panel Operations
    /// <summary>
    /// Opens the panel at once with its spinner, then loads the data. RouteId picks the mode: 5
    /// gives "Update", "Edit Bus Route" and a server fetch of route 5, while 0 gives "Add" and a
    /// new DTO.
    /// </summary>
    private async Task ShowBusRoutePanelAsync(DtoForBusRoute busroute)
    {
        try
        {
            ShowPanel = true;
            ShowPanelSpinner = true;

            PrimaryButtonText = busroute.RouteId > 0 ? "Update" : "Add";
            PanelTitle = busroute.RouteId > 0
                ? "Edit Bus Route"
                : "Add Bus Route";


            Employees = await EmployeeInfoClient.EmployeeInfoesAsync(OfficeId).ConfigureAwait(false);

            // Only employees with GroupId 1 are offered in the staff dropdown.
            Employees = Employees.Where(x => x.GroupId == 1).ToList();

            // In edit mode the route is read again from the server by id; the grid row passed in
            // is used only for its RouteId.
            BusRoute = busroute.RouteId > 0
                ? await BusRouteClient.GetBusRouteAsync(busroute.RouteId)
                .ConfigureAwait(false)
                : new DtoForBusRoute();

            GpsDevices = await GpsDeviceClient.GetGpsDevicesAsync()
                  .ConfigureAwait(false);

            // Reset button state
            DisablePrimaryButton = false;
            // Records the starting values. For a new route these are just the DTO defaults.
            ExistingBusStopName = BusRoute?.RouteName;
            ExistingStaffId = (int)BusRoute?.StaffId;
            ExistingDeviceId = (int)BusRoute?.DeviceId;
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
            // Drops the panel spinner even on failure, so the form or an empty panel appears.
            ShowPanelSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// True only when editing an existing route whose staff, device and trimmed name all match the
    /// loaded values. Update stays disabled until something changes, and this check never blocks
    /// add mode. For example, loaded "North " retyped as "North" trims to the same value, so the
    /// button stays disabled.
    /// </summary>
    private bool DisablePrimaryBtn()
    {
        return BusRoute?.RouteId is > 0 &&
               BusRoute?.StaffId == ExistingStaffId &&
               BusRoute?.RouteName.Trim() == ExistingBusStopName.Trim() &&
               BusRoute?.DeviceId  == ExistingDeviceId;
    }
    #endregion

    #region Row Select
    /// <summary>
    /// Called from a row's edit icon with that row's route.
    /// </summary>
    private async Task HandleRowSelectAsync(DtoForBusRoute busroute)
    {
        await ShowBusRoutePanelAsync(busroute).ConfigureAwait(false);
    }
    #endregion

    #region Save/Update
    /// <summary>
    /// The dialog reports false when closed without confirming. The panel then just hides and
    /// nothing is sent.
    /// </summary>
    private async Task HandlePanelSubmitAsync(bool status)
    {
        if (!status) { ShowPanel = false; return; }

        try
        {
            // Office and year always come from the current session, not from the route's own data.
            BusRoute.OfficeId = OfficeId;
            BusRoute.YearId = YearId;

            // Blocks a second click and shows a progress label until the finally block restores
            // it.
            DisablePrimaryButton = true;
            PrimaryButtonText = BusRoute?.RouteId > 0
                ? "Updating..."
                : "Adding...";

            var response = await BusRouteClient
                .SubmitBusRouteAsync(BusRoute)
                .ConfigureAwait(false);

            // On a failed response the panel stays open with the user's edits and shows the
            // server's message. The finally block still restores the button.
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }

            ShowPanel = false;
            // RouteId picks the toast text: a value above 0 means an existing route was updated.
            ToastService.ShowSuccess(BusRoute?.RouteId > 0
                ? "Bus Route updated successfully"
                : "New Bus Route added successfully");

            // Reloads the grid so it shows the saved route.
            await RefreshBusRouteAsync().ConfigureAwait(false);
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
            // Restores the label to "Update" or "Add" and re-enables the button, so a retry after
            // an error works normally.
            DisablePrimaryButton = false;
            PrimaryButtonText = BusRoute?.RouteId > 0
                ? "Update"
                : "Add";
        }
    }
    #endregion

    #region GoTo Staff/Employee
    /// <summary>
    /// Stores the staff id as a string in the shared state container before navigating. It then
    /// moves to the HR staff profile page without a full page reload.
    /// </summary>
    private async Task GoToStaffProfileAsync(int staffId)
    {
        await ContainerService
        .SetValueAsync("employeeId", staffId.ToString())
        .ConfigureAwait(false);

        NavigationManager.NavigateTo(
            MenuService.GetApplicationAndMainMenuUrl("hr", "staffProfile"),
            forceLoad: false
        );
    }
    #endregion

    #region > Export

    /// <summary>
    /// Takes the headings of the grid's visible columns and its visible data, the same set for both
    /// exports. If no grid exists, both parts are null.
    /// </summary>
    private (List<string> columns, List<object> data) PrepareExportData()
    {
        var columns = BusRouteGrid?.GetVisibleColumns()?.Select(x => x.Heading).ToList();
        var data = BusRouteGrid?.GetVisibleData();
        return (columns, data);
    }

    public async Task ExportToPdfAsync()
    {
        var (columns, data) = PrepareExportData();
        // The PDF gets the title "Bus Routes".
        await ExportService.ExportToPdfAsync(columns, data, title: "Bus Routes").ConfigureAwait(false);
    }

    public async Task ExportToExcelAsync()
    {
        var (columns, data) = PrepareExportData();
        // The Excel export is named "BusRoutes".
        await ExportService.ExportToExcelAsync(columns, data, "BusRoutes").ConfigureAwait(false);
    }

    public bool DisableExportBtn()
    {
        // Comparing with true treats both a null source and an empty one as "disable".
        return BusRouteGrid?.SortedDataSource?.Any() != true;
    }

    #endregion

    #region Render
    /// <summary>
    /// Each sequence number marks a fixed place in this code so the renderer's diff can match
    /// frames. That is why they are literals and why the action loop reuses the same numbers on
    /// every pass.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "BusRoute Stops")));
        builder.CloseComponent();

        // Header with actions and search
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "card mt-1");
        builder.AddAttribute(6, "style", "border-top: 3px solid #002a5c");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "card-header py-1 px-2");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "d-flex gap-1 flex-wrap align-items-center");

        // Picks between the fixed Refresh/Add buttons and the action buttons defined by the
        // submenu.
        if (ShowStaticActions)
        {
            builder.OpenComponent<ScomsButton>(11);
            builder.AddComponentParameter(12, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddComponentParameter(13, "Title", "Refresh Bus Route");
            builder.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(RefreshBusRouteAsync)));
            builder.AddComponentParameter(15, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(16, "<i class=\"fa fa-refresh\"></i>")));
            builder.CloseComponent();

            builder.OpenComponent<ScomsButton>(18);
            builder.AddComponentParameter(19, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddComponentParameter(20, "Title", "Add Bus Route");
            builder.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OnBusRouteAddBtnClickedAsync)));
            builder.AddComponentParameter(22, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(23, "<i class=\"fa fa-plus\"></i>")));
            builder.CloseComponent();
        }
        else
        {
            // One button per submenu action. A click goes to ActionService with the action's
            // Function name, and its disabled state comes from the action's Method. A null submenu
            // gives no buttons.
            foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
            {
                builder.OpenComponent<ScomsButton>(24);
                builder.AddComponentParameter(25, "Title", action.Title);
                builder.AddComponentParameter(26, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddComponentParameter(27, "ButtonClass", action.ButtonClass);
                builder.AddComponentParameter(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(() => ActionService.HandleActionClick(this, action?.Function))));
                builder.AddComponentParameter(29, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddComponentParameter(30, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(31, "i");
                    content.AddAttribute(32, "class", action?.Icon);
                    content.CloseElement();
                }));
                builder.CloseComponent();
            }
        }

        // An empty auto-margin div inside the flex row, which pushes the search box to the right.
        builder.AddMarkupContent(33, "<div class=\"mx-auto\"></div>");
        builder.OpenComponent<ScomsTextBox>(34);
        builder.AddComponentParameter(35, "Width", "200px");
        builder.AddComponentParameter(36, "Placeholder", "Search");
        // Each keystroke filters the captured grid. ValueChanged keeps SearchText in step, so a
        // refresh that clears SearchText also clears the box.
        builder.AddComponentParameter(37, "OnInput", EventCallback.Factory.Create<string>(this, new Action<string>(text => BusRouteGrid.Search(text))));
        builder.AddComponentParameter(38, "Value", SearchText);
        builder.AddComponentParameter(39, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => SearchText = value)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Bus route grid
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(40);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<ScomsGridView<DtoForBusRoute>>(41);
            builder.AddComponentParameter(42, "DataSource", (IEnumerable<DtoForBusRoute>)BusRoutes);
            builder.AddComponentParameter(43, "PageSize", PageSize.Value);
            builder.AddComponentParameter(44, "EnablePagination", true);
            builder.AddComponentParameter(45, "EnableSorting", true);
            builder.AddComponentParameter(46, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<GridColumns>(47);
                grid.AddComponentParameter(48, "ChildContent", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<GridColumn>(49);
                    columns.AddComponentParameter(50, "Field", "RouteName");
                    columns.AddComponentParameter(51, "Heading", "Bus Route");
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(53);
                    columns.AddComponentParameter(54, "Field", "DriverName");
                    columns.AddComponentParameter(55, "Heading", "Driver");
                    // In static mode the driver shows as plain text. Otherwise clicking opens that
                    // driver's staff profile. The anchor's default action is suppressed so "#"
                    // does not change the URL.
                    columns.AddComponentParameter(56, "Template", (RenderFragment<object>)(context => cell =>
                    {
                        var busRoute = context as DtoForBusRoute;
                        if (ShowStaticActions)
                        {
                            cell.OpenElement(57, "span");
                            cell.AddContent(58, busRoute?.DriverName);
                            cell.CloseElement();
                        }
                        else
                        {
                            cell.OpenElement(59, "div");
                            cell.AddAttribute(60, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => GoToStaffProfileAsync(busRoute.StaffId))));
                            cell.OpenElement(61, "a");
                            cell.AddAttribute(62, "href", "#");
                            cell.AddAttribute(63, "style", "text-decoration: none;");
                            cell.AddEventPreventDefaultAttribute(64, "onclick", true);
                            cell.AddContent(65, busRoute?.DriverName);
                            cell.CloseElement();
                            cell.CloseElement();
                        }
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(67);
                    columns.AddComponentParameter(68, "Field", "GpsDeviceId");
                    columns.AddComponentParameter(69, "Heading", "Gps Device Id");
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(71);
                    columns.AddComponentParameter(72, "Field", "LicenceNo");
                    columns.AddComponentParameter(73, "Heading", "Vehicle No.");
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(75);
                    columns.AddComponentParameter(76, "Exportable", false);
                    columns.AddComponentParameter(77, "Heading", "Action");
                    columns.AddComponentParameter(78, "Template", (RenderFragment<object>)(context => cell =>
                    {
                        var busRoute = context as DtoForBusRoute;
                        // The edit icon appears only with Update permission or in static mode.
                        // Otherwise the cell stays empty.
                        var canEdit = SubMenu?.OperationPermissions?.Contains(PermissionType.Update) == true;
                        if (canEdit || ShowStaticActions)
                        {
                            cell.OpenElement(79, "i");
                            cell.AddAttribute(80, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => HandleRowSelectAsync(busRoute))));
                            cell.AddAttribute(81, "class", "fa-regular fa-pen-to-square");
                            cell.CloseElement();
                        }
                    }));
                    columns.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            // After rendering, BusRouteGrid points at the live grid, which search and export then
            // use.
            builder.AddComponentReferenceCapture(82, value => BusRouteGrid = (ScomsGridView<DtoForBusRoute>)value);
            builder.CloseComponent();
        }

        // Add/Edit panel
        builder.OpenComponent<ScomsDialog>(83);
        builder.AddComponentParameter(84, "ShowAsPanel", true);
        builder.AddComponentParameter(85, "Width", "300px");
        builder.AddComponentParameter(86, "PrimaryButtonText", PrimaryButtonText);
        // The primary button is disabled while saving, while an edit is unchanged, or while the
        // route name is blank or whitespace.
        builder.AddComponentParameter(87, "DisablePrimaryButton", DisablePrimaryButton || DisablePrimaryBtn() || string.IsNullOrWhiteSpace(BusRoute?.RouteName));
        // Both confirm and close come through this callback. HandlePanelSubmitAsync treats false
        // as closing without saving.
        builder.AddComponentParameter(88, "OnClose", EventCallback.Factory.Create<bool>(this, new Func<bool, Task>(HandlePanelSubmitAsync)));
        builder.AddComponentParameter(89, "ShowDialog", ShowPanel);
        builder.AddComponentParameter(90, "Title", (RenderFragment)(title => title.AddContent(91, PanelTitle)));
        builder.AddComponentParameter(92, "ChildContent", (RenderFragment)(panel =>
        {
            // While panel data loads, only the spinner renders. The early return skips the inputs,
            // which read BusRoute.
            if (ShowPanelSpinner)
            {
                panel.OpenComponent<ScomsSpinner>(93);
                panel.CloseComponent();
                return;
            }

            panel.OpenElement(94, "div");
            // Staff are grouped by PositionName and shown as first and last name. The chosen
            // StaffId goes straight into BusRoute.StaffId.
            panel.OpenComponent<ScomsDropdownList<int, DtoForEmployeeDashboard>>(95);
            panel.AddComponentParameter(96, "Label", "Staff");
            panel.AddComponentParameter(97, "Placeholder", "Staff");
            panel.AddComponentParameter(98, "FloatingLabel", true);
            panel.AddComponentParameter(99, "EnableFilter", true);
            panel.AddComponentParameter(100, "DataSource", (IEnumerable<DtoForEmployeeDashboard>)Employees);
            panel.AddComponentParameter(101, "EnableRequiredSymbol", true);
            panel.AddComponentParameter(102, "GroupBy", "PositionName");
            panel.AddComponentParameter(103, "GetItemText", new Func<DtoForEmployeeDashboard, string>(item => item.FirstName + " " + item.LastName));
            panel.AddComponentParameter(104, "GetItemValue", new Func<DtoForEmployeeDashboard, int>(item => item.StaffId));
            panel.AddComponentParameter(105, "SelectedValue", BusRoute.StaffId);
            panel.AddComponentParameter(106, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, new Action<int>(value => BusRoute.StaffId = value)));
            panel.CloseComponent();
            panel.CloseElement();

            panel.OpenElement(107, "div");
            panel.AddAttribute(108, "class", "mt-2");
            // The route name box writes into BusRoute.RouteName. DisablePrimaryBtn and the
            // blank-name check both read it.
            panel.OpenComponent<ScomsTextBox>(109);
            panel.AddComponentParameter(110, "Label", "Bus Routes");
            panel.AddComponentParameter(111, "FloatingLabel", true);
            panel.AddComponentParameter(112, "Placeholder", "Bus Routes");
            panel.AddComponentParameter(113, "EnableRequiredSymbol", true);
            panel.AddComponentParameter(114, "Value", BusRoute.RouteName);
            panel.AddComponentParameter(115, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => BusRoute.RouteName = value)));
            panel.CloseComponent();
            panel.CloseElement();

            panel.OpenElement(117, "div");
            panel.AddAttribute(118, "class", "mt-2");
            // Each device is listed as "LicenceNo - DeviceId". Its Id, not its DeviceId, is stored
            // in BusRoute.DeviceId.
            panel.OpenComponent<ScomsDropdownList<int, GpsDeviceDto>>(119);
            panel.AddComponentParameter(120, "Label", "Gps Device");
            panel.AddComponentParameter(121, "Placeholder", "Gps Device");
            panel.AddComponentParameter(122, "FloatingLabel", true);
            panel.AddComponentParameter(123, "EnableFilter", true);
            panel.AddComponentParameter(124, "DataSource", GpsDevices);
            panel.AddComponentParameter(125, "GetItemText", new Func<GpsDeviceDto, string>(item => item.LicenceNo + " - " + item.DeviceId));
            panel.AddComponentParameter(126, "GetItemValue", new Func<GpsDeviceDto, int>(item => item.Id));
            panel.AddComponentParameter(127, "SelectedValue", BusRoute.DeviceId);
            panel.AddComponentParameter(128, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, new Action<int>(value => BusRoute.DeviceId = value)));
            panel.CloseComponent();
            panel.CloseElement();
        }));
        builder.CloseComponent();
    }
    #endregion
}
