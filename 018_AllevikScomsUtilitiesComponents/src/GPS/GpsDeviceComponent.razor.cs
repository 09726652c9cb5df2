/*
 * A Blazor component that lists GPS devices in a searchable, sortable, paged grid and edits them
 * in a side-panel dialog. On initialization it looks up the submenu, reads the page size and the
 * stored organisation info, then loads devices through IGpsDeviceClient. The edit button in the
 * grid opens the panel through ShowEntryPanelAsync, which fills the shared GpsDevice instance. The
 * panel's inputs write straight into that instance, and HandlePanelSubmitAsync sends it and
 * reloads the list on success. Max speed is shown and typed through UnitHelper.KnotToKmH and sent
 * back through UnitHelper.KmHToKnot. The whole render tree is built in code.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.GPS;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface.BusTracker;
using Allevik.Scoms.Shared.Services;
using Blazored.LocalStorage;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Components.NumericTextBox;

namespace Allevik.Scoms.Utilities.Components.GPS;

public class GpsDeviceComponent : ComponentBase
{
    /// <summary>
    /// Field and heading pairs for the plain text columns. BuildGridColumns renders them in this
    /// order, ahead of the speed and action columns. Each Field string is handed to GridColumn
    /// unchanged.
    /// </summary>
    private static readonly (string Field, string Heading)[] TextColumns =
    {
        ("DeviceId", "Device Id"),
        ("DeviceName", "Device Name"),
        ("LicenceNo", "Vehicle No."),
        ("DriverName", "Driver"),
        ("DeviceModel", "Model"),
        ("DevicePhoneNo", "Device Phone No."),
        ("ICCID", "ICCID")
    };

    [Inject] public IGpsDeviceClient GpsDeviceClient { get; set; }
    [Inject] public JsInteropService JsInteropService { get; set; }
    [Inject] public ILocalStorageService LocalStorageService { get; set; }
    [Inject] public IToastService ToastService { get; set; }

    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; }
    [Parameter] public string MenuUrl { get; set; }
    public int PageSize { get; set; }
    public bool ShowSpinner { get; set; }
    public bool ShowPanel { get; set; }
    public bool ShowPanelSpinner { get; set; }
    public string PanelTitle { get; set; }
    public string PrimaryButtonText { get; set; }
    public GpsDeviceDto GpsDevice { get; set; }
    public IEnumerable<GpsDeviceDto> GpsDevices { get; set; }
    public bool DisablePrimaryButton { get; set; }
    public ScomsGridView<GpsDeviceDto> GpsDeviceGridView { get; set; }
    public DtoForSubMenus SubMenu { get; set; }
    public DtosForOrgnAuthResponse AuthResponse { get; set; }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            // Both URL parameters get a leading slash before the lookup. The resulting SubMenu
            // supplies the header action buttons and the Update permission checked in
            // BuildEditButton. It may be null, and the render code guards for that.
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            // The page size comes from the browser through JS interop and is passed to the grid
            // for pagination.
            PageSize = await JsInteropService.GetDynamicPageSize().ConfigureAwait(false);
            // Organisation info is read from local storage under the key orgnInfo and may be
            // absent. The save path therefore reads StaffId through null-conditional access and
            // falls back to 0.
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
            await RefreshGpsDevicesAsync().ConfigureAwait(false);
            ShowSpinner = true;
        }
        catch (HttpRequestException ex)
        {
            // Network failures go to the shared handler, and any other exception shows its message
            // as an error toast. In both cases the finally block clears the page spinner.
            HandleException.HttpRequestException(ex, ToastService);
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

    private async Task ShowEntryPanelAsync(GpsDeviceDto gpsDevice)
    {
        try
        {
            ShowPanel = true;
            ShowPanelSpinner = true;

            // An Id above 0 marks an existing device. Zero or below is treated as new, so the
            // texts read Add and no fetch is made.
            PrimaryButtonText = gpsDevice.Id > 0 ? "Update" : "Add";
            PanelTitle = gpsDevice.Id > 0 ? "Edit Device" : "Add Device";
            DisablePrimaryButton = false;

            // Existing devices are re-read from the client by Id. New ones start from an empty
            // GpsDeviceDto, whose MaxSpeedLimit is the decimal default 0.
            GpsDevice = gpsDevice.Id > 0 ? await GpsDeviceClient.GetGpsDeviceAsync(gpsDevice.Id).ConfigureAwait(false) : new GpsDeviceDto();
            
            if (GpsDevice.Id > 0)
            {
                // Only fetched devices are converted. Their stored value goes through KnotToKmH,
                // so the panel shows the same unit as the grid column. HandlePanelSubmitAsync
                // reverses this with KmHToKnot.
                GpsDevice.MaxSpeedLimit = (decimal)UnitHelper.KnotToKmH((double)GpsDevice.MaxSpeedLimit);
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
        finally
        {
            // Clearing the panel spinner lets BuildPanelContent render the fields. StateHasChanged
            // is queued through InvokeAsync because ConfigureAwait(false) may resume off the
            // renderer's context.
            ShowPanelSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Reloads the full device list into GpsDevices, which BuildRenderTree hands to the grid as
    /// DataSource. While the call runs, the whole header and grid are replaced by the page spinner.
    /// It runs on startup and after each successful save.
    /// </summary>
    private async Task RefreshGpsDevicesAsync()
    {
        try
        {
            ShowSpinner = true;
            GpsDevices = await GpsDeviceClient.GetGpsDevicesAsync().ConfigureAwait(false);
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
            ShowSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Receives the dialog's OnClose flag. False closes the panel without saving; true saves
    /// GpsDevice.
    /// </summary>
    private async Task HandlePanelSubmitAsync(bool status)
    {
        if (!status)
        {
            ShowPanel = false;
            return;
        }

        // The typed km/h value is kept here so the finally block can restore it whether the save
        // succeeds, fails or throws. For example, typing 80 sends KmHToKnot(80), and the field
        // shows 80 again afterwards.
        var speedLimit = GpsDevice.MaxSpeedLimit;
        try
        {
            // DisableSubmitBtn reads this flag, so the primary button stays disabled while the
            // request is out and a second save cannot start from the dialog.
            DisablePrimaryButton = true;
            PrimaryButtonText = GpsDevice.Id > 0 ? "Updating..." : "Adding...";

            // Both audit fields are set to the logged-in staff member (0 for an account with no
            // employee info) on every save, whether the device is being added or updated.
            GpsDevice.CreatedBy = AuthResponse?.EmployeeInfo?.StaffId ?? 0;
            GpsDevice.UpdatedBy = AuthResponse?.EmployeeInfo?.StaffId ?? 0;
            // This converts the km/h value typed in the panel back to knots just before sending,
            // so the stored value is always in knots. The conversion writes into GpsDevice itself
            // rather than into a copy, so the typed value is put back once the send is over: a
            // panel left open after a failed save shows km/h and converts it once again.
            GpsDevice.MaxSpeedLimit = (decimal)UnitHelper.KmHToKnot((double)speedLimit);

            var response = await GpsDeviceClient.SubmitGpsDeviceAsync(GpsDevice).ConfigureAwait(false);
            // A non-success response shows the server's message and returns with the panel still
            // open, so the user can correct the fields. The finally block still runs.
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }

            ToastService.ShowSuccess("Device saved successfully");
            ShowPanel = false;

            // The list is reloaded only after a successful save, so the grid reflects the stored
            // values.
            await RefreshGpsDevicesAsync().ConfigureAwait(false);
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
            GpsDevice.MaxSpeedLimit = speedLimit;
            DisablePrimaryButton = false;
            // The button text goes back to Update or Add using the same Id test as when the panel
            // opened.
            PrimaryButtonText = GpsDevice?.Id > 0 ? "Update" : "Add";
        }
    }

    /// <summary>
    /// Opens the panel with a fresh device whose Id is 0, so ShowEntryPanelAsync picks the Add
    /// texts and skips the fetch.
    /// </summary>
    private async Task OnAddBtnClickedAsync()
    {
        await ShowEntryPanelAsync(new GpsDeviceDto()).ConfigureAwait(false);
    }

    /// <summary>
    /// Feeds the dialog's DisablePrimaryButton on every render. It returns true during a save and
    /// whenever DeviceId is null, empty or whitespace, such as "  ". Before any panel is opened,
    /// GpsDevice is null and the button is disabled as well.
    /// </summary>
    private bool DisableSubmitBtn()
    {
        return DisablePrimaryButton || string.IsNullOrWhiteSpace(GpsDevice?.DeviceId);
    }

    /// <summary>
    /// Renders either the page spinner or the header and grid, then always the panel dialog.
    /// Because the dialog sits outside the spinner branch, it exists in both states and its
    /// visibility follows ShowPanel alone.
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
            // Renders one button per submenu action, or none when SubMenu or its Actions list is
            // null. Clicks and the disabled state are delegated to ActionService with the action's
            // Function and Method values.
            foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
            {
                builder.OpenComponent<ScomsButton>(10);
                builder.AddComponentParameter(11, "Title", action.Title);
                builder.AddComponentParameter(12, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddComponentParameter(13, "ButtonClass", action.ButtonClass);
                builder.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                builder.AddComponentParameter(15, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddAttribute(16, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.OpenElement(17, "i");
                    iconBuilder.AddAttribute(18, "class", action?.Icon);
                    iconBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.AddMarkupContent(19, "<div class=\"mx-auto\"></div>");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<ScomsTextBox>(22);
            builder.AddComponentParameter(23, "Placeholder", "Search");
            // Search text is forwarded to the grid instance captured at sequence 31. The box
            // renders only in the same branch as the grid, and the reference is assigned once the
            // grid has rendered.
            builder.AddComponentParameter(24, "OnInput", EventCallback.Factory.Create<string>(this, text => GpsDeviceGridView.Search(text)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<ScomsGridView<GpsDeviceDto>>(25);
            builder.AddComponentParameter(26, "DataSource", GpsDevices);
            builder.AddComponentParameter(27, "PageSize", PageSize);
            builder.AddComponentParameter(28, "EnablePagination", true);
            builder.AddComponentParameter(29, "EnableSorting", true);
            builder.AddAttribute(30, "ChildContent", (RenderFragment)BuildGridColumns);
            // Stores the rendered grid instance so the search box can call its Search method.
            builder.AddComponentReferenceCapture(31, reference => GpsDeviceGridView = (ScomsGridView<GpsDeviceDto>)reference);
            builder.CloseComponent();
        }

        builder.OpenComponent<ScomsDialog>(32);
        builder.AddComponentParameter(33, "ShowAsPanel", true);
        builder.AddComponentParameter(34, "Width", "300px");
        builder.AddComponentParameter(35, "PrimaryButtonText", PrimaryButtonText);
        builder.AddComponentParameter(36, "DisablePrimaryButton", DisableSubmitBtn());
        // The dialog reports its outcome as a bool, which is routed to HandlePanelSubmitAsync.
        builder.AddComponentParameter(37, "OnClose", EventCallback.Factory.Create<bool>(this, HandlePanelSubmitAsync));
        builder.AddComponentParameter(38, "ShowDialog", ShowPanel);
        builder.AddAttribute(39, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(0, PanelTitle)));
        builder.AddAttribute(40, "ChildContent", (RenderFragment)BuildPanelContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the columns in a fixed order: each TextColumns pair, then the speed column, then a
    /// non-exportable Action column holding the edit button.
    /// </summary>
    private void BuildGridColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridColumns>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(columnsBuilder =>
        {
            foreach (var column in TextColumns)
            {
                columnsBuilder.OpenComponent<GridColumn>(2);
                columnsBuilder.AddComponentParameter(3, "Field", column.Field);
                columnsBuilder.AddComponentParameter(4, "Heading", column.Heading);
                columnsBuilder.CloseComponent();
            }

            columnsBuilder.OpenComponent<GridColumn>(5);
            columnsBuilder.AddComponentParameter(6, "Field", "MaxSpeedLimit");
            columnsBuilder.AddComponentParameter(7, "Heading", "Max Speed Limit");
            columnsBuilder.AddAttribute(8, "Template", (RenderFragment<object>)(context => spanBuilder =>
            {
                var device = context as GpsDeviceDto;
                spanBuilder.OpenElement(0, "span");
                // Rows hold the stored value, which is passed through KnotToKmH for display and
                // suffixed with km/h. This matches the unit the panel shows when editing.
                spanBuilder.AddContent(1, UnitHelper.KnotToKmH((double)device?.MaxSpeedLimit));
                spanBuilder.AddContent(2, " km/h");
                spanBuilder.CloseElement();
            }));
            columnsBuilder.CloseComponent();

            columnsBuilder.OpenComponent<GridColumn>(9);
            columnsBuilder.AddComponentParameter(10, "Exportable", false);
            columnsBuilder.AddComponentParameter(11, "Heading", "Action");
            // Each row's context object is cast back to GpsDeviceDto and passed to
            // BuildEditButton, which may render nothing.
            columnsBuilder.AddAttribute(12, "Template", (RenderFragment<object>)(context => actionBuilder => BuildEditButton(actionBuilder, context as GpsDeviceDto)));
            columnsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildEditButton(RenderTreeBuilder builder, GpsDeviceDto gpsDevice)
    {
        // The edit button appears only when the submenu grants PermissionType.Update. A null
        // SubMenu or permission list leaves the Action cell empty.
        if (SubMenu?.OperationPermissions?.Contains(PermissionType.Update) == true)
        {
            builder.OpenComponent<ScomsButton>(0);
            builder.AddComponentParameter(1, "ButtonClass", "p-0 m-0 border-0 brand-color");
            builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowEntryPanelAsync(gpsDevice)));
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(4, "<i class=\"fa fa-edit\"></i>")));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// While the entry is being fetched, the panel shows only a spinner. Afterwards each field
    /// reads from and writes straight into GpsDevice, which HandlePanelSubmitAsync later sends.
    /// Device Id is the only field marked as required, matching the check in DisableSubmitBtn.
    /// </summary>
    private void BuildPanelContent(RenderTreeBuilder builder)
    {
        if (ShowPanelSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.CloseComponent();
            return;
        }

        AddTextBoxField(builder, 1, "Device Id", GpsDevice.DeviceId, value => GpsDevice.DeviceId = value, true);
        AddTextBoxField(builder, 2, "Device Name", GpsDevice.DeviceName, value => GpsDevice.DeviceName = value);
        AddTextBoxField(builder, 3, "Vehicle No.", GpsDevice.LicenceNo, value => GpsDevice.LicenceNo = value);
        AddTextBoxField(builder, 4, "Device Model", GpsDevice.DeviceModel, value => GpsDevice.DeviceModel = value);

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "mb-1");
        builder.OpenComponent<ScomsNumericTextBox<decimal>>(7);
        builder.AddComponentParameter(8, "Label", "Max Speed Limit");
        builder.AddComponentParameter(9, "Placeholder", "Max Speed Limit");
        builder.AddComponentParameter(10, "FloatingLabel", true);
        // The value here is in km/h, as converted in ShowEntryPanelAsync for fetched devices.
        // Edits are stored unconverted until the save.
        builder.AddComponentParameter(11, "Value", GpsDevice.MaxSpeedLimit);
        builder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => GpsDevice.MaxSpeedLimit = value));
        builder.CloseComponent();
        builder.CloseElement();

        AddTextBoxField(builder, 13, "Device Phone No.", GpsDevice.DevicePhoneNo, value => GpsDevice.DevicePhoneNo = value);
        AddTextBoxField(builder, 14, "ICCID", GpsDevice.ICCID, value => GpsDevice.ICCID = value);
    }

    /// <summary>
    /// Each call wraps its markup in a region opened at the caller's sequence number. This lets the
    /// inner sequence numbers 0 to 8 repeat across fields without clashing in Blazor's diffing.
    /// </summary>
    private void AddTextBoxField(RenderTreeBuilder builder, int sequence, string label, string value, Action<string> setValue, bool isRequired = false)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "mb-1");
        builder.OpenComponent<ScomsTextBox>(2);
        builder.AddComponentParameter(3, "Label", label);
        builder.AddComponentParameter(4, "Placeholder", label);
        // The required-symbol parameter is added only for required fields; other fields omit it
        // rather than passing false.
        if (isRequired)
        {
            builder.AddComponentParameter(5, "EnableRequiredSymbol", true);
        }
        builder.AddComponentParameter(6, "FloatingLabel", true);
        builder.AddComponentParameter(7, "Value", value);
        builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseRegion();
    }
}
