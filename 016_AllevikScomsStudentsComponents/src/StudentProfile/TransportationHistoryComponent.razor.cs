/*
 * Shows a student's transportation history as a desktop grid or a paged mobile list, and offers a
 * dialog to assign, change or remove the student's bus route stops. On init it resolves the
 * submenu, reads the organisation auth info stored under "orgnInfo" in local storage, and loads
 * the history for StudentId. Opening the dialog loads the office's bus route stops, preselects the
 * stops from the first history entry and copies the starting choices into the Existing*
 * properties. While the dialog is open, the submit button is enabled only when the current choices
 * differ from that snapshot and form a valid selection. On save, the choices are turned into a
 * DtoForStudentBusRouteStop with a derived change status and sent to the server; the history is
 * then reloaded and the parent is told to refresh. All markup is built by hand in BuildRenderTree
 * and its helper methods.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.ListView;
using Allevik.Scoms.Shared.Components.Radio;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.StudentProfile;

public class TransportationHistoryComponent : ComponentBase
{
    [Inject]
    public IJSRuntime JsRuntime { get; set; }

    [Inject]
    public IExportService ExportService { get; set; }

    [Inject]
    public IBusRouteStopClient BusRouteStopClient { get; set; }

    [Inject]
    public IStudentInfoesClient StudentInfoesClient { get; set; }

    [Inject]
    public IToastService ToastService { get; set; }

    [Inject]
    public ILocalStorageService LocalStorageService { get; set; }

    /// <summary>
    /// Optional callback that takes a string; nothing in this class invokes it.
    /// </summary>
    [Parameter]
    public Func<string, Task>? OnPdfExport { get; set; }
    /// <summary>
    /// Invoked after a successful save so the hosting profile can reload its own data.
    /// </summary>
    [Parameter]
    public EventCallback RefreshStudentProfile { get; set; }

    [Parameter]
    public int StudentId { get; set; }

    [Parameter]
    public StudentInfoDto PdfStudentInfo { get; set; }

    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter]
    public string ApplicationUrl { get; set; }

    [Parameter]
    public string MenuUrl { get; set; }

    /// <summary>
    /// When true, the toolbar with the submenu actions and the search box is not rendered; the grid
    /// or list and the dialog still are.
    /// </summary>
    [Parameter]
    public bool ShowStaticActionsOnly { get; set; }

    [Parameter]
    public string ThemeColor { get; set; } = ScomsConfig.ColorPalette.Primary;

    /// <summary>
    /// Each ShowGrid* flag gates both the header cell in RenderGridHeader and the matching cell in
    /// RenderGridRow, so header and rows stay aligned when a column is hidden.
    /// </summary>
    [Parameter]
    public bool ShowGridSerialNo { get; set; } = true;

    [Parameter]
    public bool ShowGridFromDate { get; set; } = true;

    [Parameter]
    public bool ShowGridStatus { get; set; } = true;

    [Parameter]
    public bool ShowGridToDate { get; set; } = true;

    [Parameter]
    public bool ShowGridTotalDays { get; set; } = true;

    [Parameter]
    public bool ShowGridUsesType { get; set; } = true;

    [Parameter]
    public bool ShowGridFromBusRouteStop { get; set; } = true;

    [Parameter]
    public bool ShowGridToBusRouteStop { get; set; } = true;

    [Parameter]
    public bool ShowGridUpdatedBy { get; set; } = true;

    [Parameter]
    public bool ShowGridUpdatedDateTime { get; set; } = true;

    /// <summary>
    /// Header text for the two bus stop columns; the rows show BusRouteStop and ToBusRouteStop
    /// whatever these labels say.
    /// </summary>
    [Parameter]
    public string GridFromBusStopDisplayName { get; set; } = "From Bus Route Stop";

    [Parameter]
    public string GridToBusStopDisplayName { get; set; } = "To Bus Route Stop";

    /// <summary>
    /// Number of history cards per page in the mobile list view.
    /// </summary>
    [Parameter]
    public int ListViewPageSize { get; set; } = 3;

    /// <summary>
    /// Loaded by RefreshTransportationHistoriesAsync. The dialog treats its first entry as the
    /// student's current assignment.
    /// </summary>
    public List<DtoForStudentTransportationHistory> TransportationHistories { get; set; }

    /// <summary>
    /// Set by the component reference capture in RenderGrid and used by the toolbar search box. It
    /// stays null on mobile, where no grid is rendered, but the search box is also hidden there.
    /// </summary>
    public ScomsGrid<DtoForStudentTransportationHistory> TransportationHistoriesGrid { get; set; }

    /// <summary>
    /// While true, BuildRenderTree shows only a spinner in place of the toolbar and grid or list.
    /// </summary>
    public bool ShowSpinner { get; set; }

    public DtoForSubMenus SubMenu { get; set; }

    /// <summary>
    /// Dialog state. The dialog is always in the render tree and this flag drives its ShowDialog
    /// attribute.
    /// </summary>
    public bool ShowBusStopResetDialog { get; set; }
    /// <summary>
    /// Shows a spinner inside the dialog while the bus route stops are loading.
    /// </summary>
    public bool ShowBusStopResetDialogSpinner { get; set; }
    public bool DisableBusStopResetDialogPrimaryBtn { get; set; }
    /// <summary>
    /// Primary button text: "Save" when the dialog opens, "Processing..." while a save is running.
    /// </summary>
    public string BusStopResetDialogPrimaryBtnText { get; set; }
    /// <summary>
    /// Stops for the current office, shared as the data source of both dropdowns.
    /// </summary>
    public List<DtoForBusRouteStop> BusRouteStops { get; set; }
    /// <summary>
    /// The incoming stop in two-way mode, or the single stop in one-way mode. An empty
    /// DtoForBusRouteStop stands for "no stop chosen".
    /// </summary>
    public DtoForBusRouteStop SelectedBusRouteStop { get; set; }
    /// <summary>
    /// Existing* properties hold a snapshot of the dialog's choices taken when it opens. Both
    /// DisableBusStopResetSubmitBtn and the change-status logic compare against this snapshot.
    /// </summary>
    public TransportationUsesType ExistingTransportationUsesType { get; set; }
    /// <summary>
    /// Read from local storage on init; its StaffId becomes LastUpdatedBy on save, or 0 when it is
    /// missing.
    /// </summary>
    public DtosForOrgnAuthResponse AuthResponse { get; set; }
    /// <summary>
    /// The uses type currently chosen in the dialog's radio group.
    /// </summary>
    public TransportationUsesType TransportationUsesType { get; set; }
    /// <summary>
    /// The outgoing stop, which has its own dropdown only in two-way mode.
    /// </summary>
    public DtoForBusRouteStop OutgoingBusRouteStop { get; set; }
    /// <summary>
    /// The payload built by HandleBusStopResetDialogAsync and sent to the server.
    /// </summary>
    public DtoForStudentBusRouteStop StudentBusRouteStop { get; set; }
    public short ExistingBusStopId { get; set; }
    public short ExistingBusRouteId { get; set; }

        public short ExistingToBusStopId { get; set; }

        public short ExistingToRouteId { get; set; }

        /// <summary>
        /// Direction currently chosen in the dialog. The one-way radio group sets Incoming or
        /// Outgoing; two-way mode uses Both.
        /// </summary>
        public DirectionType DirectionType { get; set; }

    public DirectionType ExistingDirectionType { get; set; }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Hides the toolbar and grid until the history has loaded; the finally block clears
            // the flag even when a step throws.
            ShowSpinner = true;
            // The application and menu URLs are prefixed with "/" before the submenu lookup, whose
            // Actions supply the toolbar buttons.
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
            // AuthResponse is read first, so it is already set by the time the dialog can be
            // opened from the loaded history.
            await RefreshTransportationHistoriesAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            // HTTP failures go to the shared HandleException helper, which reports through the
            // toast service; any other exception shows its message as an error toast.
            HandleException.HttpRequestException(ex, ToastService, null);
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

    private async Task RefreshTransportationHistoriesAsync()
    {
        try
        {
            ShowSpinner = true;
            // ConfigureAwait(false) may resume outside the renderer's context, so re-renders from
            // here go through InvokeAsync.
            TransportationHistories = await StudentInfoesClient.GetTransportationHistoryAsync(StudentId).ConfigureAwait(false);
            await InvokeAsync(() => StateHasChanged()).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, null);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
        }
        finally
        {
            // Re-render again after clearing the spinner so the grid or list replaces it, on
            // success and on failure alike.
            ShowSpinner = false;
            await InvokeAsync(() => StateHasChanged()).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Returns three parts for both export formats: label/value rows about the student, one
    /// anonymous object per history entry, and the column titles. TransportationHistories must be
    /// non-null here, because Select throws on a null source.
    /// </summary>
    private (string[][], List<string>, List<object>) PrepareExportData()
    {
        // Missing student info gives null values rather than an exception, because of the ?. on
        // PdfStudentInfo.
        var headerDetails = new string[][]
        {
            new[] { "Student ID", PdfStudentInfo?.Id.ToString() },
            new[] { "Section", PdfStudentInfo?.SectionName },
            new[] { "Name", PdfStudentInfo?.StudentName },
            new[] { "Roll No.", PdfStudentInfo?.RollNo.ToString() },
            new[] { "Class", PdfStudentInfo?.ClassName },
        };

        // Projects six fields per entry. Status, uses type and the "to" stop are not included in
        // exports.
        var data = TransportationHistories
            .Select(x => new
            {
                x.FromDate,
                x.ToDate,
                x.TotalNoOfDays,
                x.BusRouteStop,
                x.UpdatedBy,
                x.LastUpdatedDateTime,
            })
            .ToList<object>();

        // The titles are listed in the same order as the projected properties above.
        var columns = new List<string>
        {
            "From Date",
            "To Date",
            "Total No Of Days",
            "Bus Route Stop",
            "Updated By",
            "Last Updated Date Time",
        };

        return (headerDetails, columns, data);
    }

    private async Task ExportToPdfAsync()
    {
        var (headerDetails, columns, data) = PrepareExportData();
        await ExportService.ExportToPdfAsync(columns, data, headerDetails: headerDetails).ConfigureAwait(false);
    }

    private async Task ExportToExcelAsync()
    {
        var (headerDetails, columns, data) = PrepareExportData();
        await ExportService.ExportToExcelAsync(columns, data, "Transportation History", headerDetails: headerDetails).ConfigureAwait(false);
    }

    /// <summary>
    /// True when the history is null or empty. `is not true` maps both a null list and an empty
    /// list to disabled.
    /// </summary>
    private bool DisableExportBtn() => TransportationHistories?.Any() is not true;

    /// <summary>
    /// Prepares the dialog: it resets the button state, loads the office's stops, preselects the
    /// current assignment and snapshots it. The dialog is shown right away with a spinner until the
    /// stops arrive.
    /// </summary>
    private async Task OpenBusStopResetDialogAsync()
    {
        try
        {
            ShowBusStopResetDialog = true;
            DisableBusStopResetDialogPrimaryBtn = false;
            BusStopResetDialogPrimaryBtnText = "Save";
            ShowBusStopResetDialogSpinner = true;
            // The stop list is reloaded each time the dialog opens.
            BusRouteStops = await BusRouteStopClient.BusRouteStopsAsync(ScomsConfig.OfficeId).ConfigureAwait(false);
            // Preselection matches a stop on both stop id and route id taken from the first
            // history entry. If nothing matches, or no history exists, an empty stop means "none".
            // Both picks are instances from BusRouteStops itself.
            SelectedBusRouteStop = BusRouteStops?.FirstOrDefault(x => x.BusStopId == TransportationHistories?.FirstOrDefault()?.BusStopId && x.RouteId == TransportationHistories?.FirstOrDefault()?.BusRouteId) ?? new DtoForBusRouteStop();
            OutgoingBusRouteStop = BusRouteStops?.FirstOrDefault(x => x.BusStopId == TransportationHistories?.FirstOrDefault()?.ToBusStopId && x.RouteId == TransportationHistories?.FirstOrDefault()?.ToRouteId) ?? new DtoForBusRouteStop();
            // Falls back to Incoming when there is no history entry.
            DirectionType = TransportationHistories?.FirstOrDefault()?.DirectionType ?? DirectionType.Incoming;
            // A one-way outgoing assignment keeps its stop in the outgoing ids, and the single
            // one-way dropdown shows it.
            if (TransportationHistories?.FirstOrDefault()?.UsesType == TransportationUsesType.OneWay && DirectionType == DirectionType.Outgoing)
                SelectedBusRouteStop = OutgoingBusRouteStop;
            // A latest entry with status Reset opens the dialog with both dropdowns empty,
            // whatever stop ids that entry carries.
            if (TransportationHistories?.FirstOrDefault()?.Status == TransportationChangeStatus.Reset)
            {
                SelectedBusRouteStop = new DtoForBusRouteStop();
                OutgoingBusRouteStop = new DtoForBusRouteStop();
            }

            bool isTransportAssigned = TransportationHistories?.Any() == true;
            if (isTransportAssigned)
            {
                // A first entry whose UsesType equals the enum's default value is treated as
                // TwoWay, and so is a student with no history.
                TransportationUsesType = (TransportationHistories?.FirstOrDefault()?.UsesType == default(TransportationUsesType)
                    ? TransportationUsesType.TwoWay
                    : TransportationHistories?.FirstOrDefault()?.UsesType) ?? TransportationUsesType.TwoWay;
            }
            else
            {
                TransportationUsesType = TransportationUsesType.TwoWay;
            }

            // Snapshot of the starting choices. A missing selection counts as 0, so an unassigned
            // student snapshots as all zeros.
            ExistingBusStopId = SelectedBusRouteStop?.BusStopId ?? 0;
            ExistingBusRouteId = SelectedBusRouteStop?.RouteId ?? 0;
            ExistingToBusStopId = OutgoingBusRouteStop?.BusStopId ?? 0;
            ExistingToRouteId = OutgoingBusRouteStop?.RouteId ?? 0;
            ExistingTransportationUsesType = TransportationUsesType;
            ExistingDirectionType = DirectionType;
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, null);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
        }
        finally
        {
            // Clears the dialog spinner in every case, so the dialog shows its content (or empty
            // dropdowns) even after a load failure.
            ShowBusStopResetDialogSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Returns true to disable Save. It is evaluated on every render through the dialog's
    /// DisablePrimaryButton attribute.
    /// </summary>
    private bool DisableBusStopResetSubmitBtn()
    {
        // Unchanged choices cannot be saved. For example, opening on a two-way assignment with
        // stop 5 on route 2 and outgoing stop 7 on route 3, then doing nothing, matches every
        // snapshot field.
        if (ExistingTransportationUsesType == TransportationUsesType &&
            ExistingBusRouteId == SelectedBusRouteStop?.RouteId &&
            ExistingBusStopId == SelectedBusRouteStop?.BusStopId &&
            ExistingToRouteId == OutgoingBusRouteStop?.RouteId &&
            ExistingToBusStopId == OutgoingBusRouteStop?.BusStopId &&
            ExistingDirectionType == DirectionType)
        {
            return true;
        }

        // Clearing a previous assignment is always allowed, so that a Reset can be saved. For
        // example, existing two-way with outgoing stop 7 where the user clears both dropdowns
        // gives 7 > 0, 0 <= 0 and 0 <= 0, so Save is enabled.
        if ((ExistingTransportationUsesType == TransportationUsesType.OneWay && ExistingBusStopId > 0 && SelectedBusRouteStop?.BusStopId <= 0) ||
            (ExistingTransportationUsesType == TransportationUsesType.TwoWay && ExistingToBusStopId > 0 && SelectedBusRouteStop?.BusStopId <= 0 && OutgoingBusRouteStop?.BusStopId <= 0))
        {
            return false;
        }

        // Otherwise both stops must be complete in two-way mode, and the main dropdown must be
        // complete in any mode. For example, two-way with incoming 5/2 but the outgoing dropdown
        // cleared gives an outgoing id of 0, so Save stays disabled.
        return (TransportationUsesType == TransportationUsesType.TwoWay && (OutgoingBusRouteStop?.BusStopId <= 0 || OutgoingBusRouteStop?.RouteId <= 0 || SelectedBusRouteStop?.BusStopId <= 0 || SelectedBusRouteStop?.RouteId <= 0)) ||
               (SelectedBusRouteStop?.BusStopId <= 0 || SelectedBusRouteStop?.RouteId <= 0);
    }

    /// <summary>
    /// The dialog's OnClose callback. A false status means cancel and just hides the dialog; true
    /// builds the payload, derives the change status and saves.
    /// </summary>
    private async Task HandleBusStopResetDialogAsync(bool status)
    {
        try
        {
            if (!status)
            {
                ShowBusStopResetDialog = false;
                return;
            }

            // Blocks a second submit while the request runs. OpenBusStopResetDialogAsync restores
            // the button the next time the dialog opens.
            DisableBusStopResetDialogPrimaryBtn = true;
            BusStopResetDialogPrimaryBtnText = "Processing...";
            // Starts from both dropdowns. In two-way mode the direction sent is always Both; in
            // one-way mode it is the chosen direction.
            StudentBusRouteStop = new DtoForStudentBusRouteStop()
            {
                StudentId = StudentId,
                BusRouteId = SelectedBusRouteStop?.RouteId ?? 0,
                BusStopId = SelectedBusRouteStop?.BusStopId ?? 0,
                ToBusStopId = OutgoingBusRouteStop?.BusStopId ?? 0,
                ToRouteId = OutgoingBusRouteStop?.RouteId ?? 0,
                OfficeId = ScomsConfig.OfficeId,
                YearId = ScomsConfig.UserYear,
                DirectionType = TransportationUsesType == TransportationUsesType.TwoWay ? DirectionType.Both : DirectionType,
                UsesType = TransportationUsesType,
                LastUpdatedBy = AuthResponse?.EmployeeInfo?.StaffId ?? 0,
            };

            // One-way mode uses only the main dropdown. Its stop goes into the incoming ids for
            // Incoming or the outgoing ids for Outgoing, and the other pair is zeroed. For
            // example, Outgoing with stop 9 on route 4 sends BusStopId 0, BusRouteId 0,
            // ToBusStopId 9, ToRouteId 4.
            if (TransportationUsesType == TransportationUsesType.OneWay)
            {
                StudentBusRouteStop.BusStopId = DirectionType == DirectionType.Incoming ? (short)(SelectedBusRouteStop?.BusStopId ?? 0) : (short)0;
                StudentBusRouteStop.BusRouteId = DirectionType == DirectionType.Incoming ? (short)(SelectedBusRouteStop?.RouteId ?? 0) : (short)0;
                StudentBusRouteStop.ToBusStopId = DirectionType == DirectionType.Outgoing ? (short)(SelectedBusRouteStop?.BusStopId ?? 0) : (short)0;
                StudentBusRouteStop.ToRouteId = DirectionType == DirectionType.Outgoing ? (short)(SelectedBusRouteStop?.RouteId ?? 0) : (short)0;
            }

            // Determine the change status
            var changeStatus = TransportationChangeStatus.Not;

            // Any difference from the snapshot, including a switch of uses type or direction,
            // marks the change as Changed; otherwise it stays Not.
            if (StudentBusRouteStop.BusRouteId != ExistingBusRouteId ||
                StudentBusRouteStop.BusStopId != ExistingBusStopId ||
                StudentBusRouteStop.ToBusStopId != ExistingToBusStopId ||
                StudentBusRouteStop.ToRouteId != ExistingToRouteId ||
                StudentBusRouteStop.UsesType != ExistingTransportationUsesType ||
                StudentBusRouteStop.DirectionType != ExistingDirectionType)
            {
                changeStatus = TransportationChangeStatus.Changed;
            }

            // A new incoming stop where the snapshot had none becomes Assigned and overrides
            // Changed. For example, a student with no history who picks incoming stop 5 goes Not,
            // then Changed, then Assigned. A one-way outgoing first assignment has BusStopId 0, so
            // it stays Changed.
            changeStatus = StudentBusRouteStop.BusStopId switch
            {
                > 0 when ExistingBusStopId <= 0 => TransportationChangeStatus.Assigned,
                > 0 => changeStatus,
                _ => changeStatus,
            };

            // Applied last, so it wins over the earlier results: no stops at all, when the
            // snapshot had an incoming or outgoing stop, becomes Reset.
            changeStatus = StudentBusRouteStop switch
            {
                {
                    BusStopId: <= 0,
                    ToBusStopId: <= 0,
                } when ExistingBusStopId > 0 || ExistingToBusStopId > 0 => TransportationChangeStatus.Reset,
                _ => changeStatus,
            };

            StudentBusRouteStop.ChangeStatus = changeStatus;

            // For a Reset, all four ids are forced to their defaults before sending.
            if (changeStatus == TransportationChangeStatus.Reset)
            {
                StudentBusRouteStop.ToBusStopId = default;
                StudentBusRouteStop.ToRouteId = default;
                StudentBusRouteStop.BusStopId = default;
                StudentBusRouteStop.BusRouteId = default;
            }

            var response = await StudentInfoesClient.UpdateStudentBusRouteStopAsync(StudentBusRouteStop).ConfigureAwait(false);
            // On success the history is reloaded and re-rendered before the parent is notified, so
            // this grid already shows the new entry. On failure the server's message is shown.
            if (response.IsSuccess)
            {
                ToastService.ShowSuccess("Bus stop reset successfully!");
                await RefreshTransportationHistoriesAsync().ConfigureAwait(false);
                InvokeAsync(StateHasChanged);
                await InvokeAsync(() => RefreshStudentProfile.InvokeAsync()).ConfigureAwait(false);
            }
            else
            {
                ToastService.ShowError(response.Message, true);
            }
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, null);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
        }
        finally
        {
            // The dialog closes on success, on a server failure and on an exception alike.
            ShowBusStopResetDialog = false;
        }
    }

    /// <summary>
    /// Handles the uses-type radio. Switching to TwoWay clears the outgoing stop and sets direction
    /// Both. Switching to OneWay resets direction to Incoming and keeps SelectedBusRouteStop as the
    /// single stop.
    /// </summary>
    private void OnTransportationUsesTypeChanged(TransportationUsesType usesType)
    {
        TransportationUsesType = usesType;
        if (TransportationUsesType == TransportationUsesType.TwoWay)
        {
            OutgoingBusRouteStop = new DtoForBusRouteStop();
            DirectionType = DirectionType.Both;
        }
        else
        {
            DirectionType = DirectionType.Incoming;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The spinner replaces only the toolbar and grid or list. The dialog below is emitted in
        // every render.
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.CloseComponent();
        }
        else
        {
            // The toolbar is hidden when only static actions are wanted.
            if (!ShowStaticActionsOnly)
            {
                RenderToolbar(builder);
            }

            // Mobile devices get the paged card list; others get the grid, whose reference the
            // search box needs.
            if (ScomsConfig.IsMobileDevice)
            {
                RenderListView(builder);
            }
            else
            {
                RenderGrid(builder);
            }
        }

        builder.OpenComponent<ScomsDialog>(1);
        builder.AddAttribute(2, "OnClose", EventCallback.Factory.Create<bool>(this, HandleBusStopResetDialogAsync));
        builder.AddAttribute(3, "Width", "500px");
        builder.AddAttribute(4, "PrimaryButtonText", BusStopResetDialogPrimaryBtnText);
        builder.AddAttribute(5, "ThemeColor", ThemeColor);
        // Save is disabled either while a request runs or when DisableBusStopResetSubmitBtn finds
        // nothing valid to save; both are re-evaluated on every render.
        builder.AddAttribute(6, "DisablePrimaryButton", DisableBusStopResetDialogPrimaryBtn || DisableBusStopResetSubmitBtn());
        builder.AddAttribute(7, "ShowDialog", ShowBusStopResetDialog);
        builder.AddAttribute(8, "Title", (RenderFragment)(title => title.AddContent(0, "Add/Remove Bus Stop")));
        builder.AddAttribute(9, "ChildContent", (RenderFragment)RenderDialogContent);
        builder.CloseComponent();
    }

    private void RenderToolbar(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card mt-1");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "card-header py-1 px-2");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "d-flex gap-1 flex-column flex-md-row align-items-md-center");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "d-flex gap-1");
        // Each submenu action becomes an icon button. Its click and disabled state are delegated
        // to ActionService with this component and the action's Function and Method values.
        foreach (var action in SubMenu?.Actions)
        {
            builder.OpenComponent<ScomsButton>(8);
            builder.AddAttribute(9, "Title", action?.Title);
            builder.AddAttribute(10, "ButtonClass", action?.ButtonClass);
            builder.AddAttribute(11, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddAttribute(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
            builder.AddAttribute(13, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(0, "i");
                content.AddAttribute(1, "class", action?.Icon);
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        builder.CloseElement();
        // The search box is built only on non-mobile devices, where the grid reference it uses is
        // captured. The "mx-auto" div is a spacer that pushes it to the end of the flex row.
        if (!ScomsConfig.IsMobileDevice)
        {
            builder.AddMarkupContent(15, "<div class=\"mx-auto\"></div>");
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<ScomsTextBox>(18);
            builder.AddAttribute(19, "Placeholder", "Search");
            builder.AddAttribute(20, "OnInput", EventCallback.Factory.Create<string>(this, e => TransportationHistoriesGrid.Search(e)));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Mobile layout: one card per entry with uses type as a badge, total days, dates and stops,
    /// paged by ListViewPageSize.
    /// </summary>
    private void RenderListView(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsListViewComponent<DtoForStudentTransportationHistory>>(0);
        builder.AddAttribute(1, "Height", "94%");
        builder.AddAttribute(2, "DataSource", TransportationHistories);
        builder.AddAttribute(3, "EnablePagination", true);
        builder.AddAttribute(4, "PageSize", ListViewPageSize);
        builder.AddAttribute(5, "CssClass", "mt-1");
        builder.AddAttribute(6, "Style", "background-color: whitesmoke");
        builder.AddAttribute(7, "Template", (RenderFragment<DtoForStudentTransportationHistory>)(context => item =>
        {
            item.OpenElement(0, "div");
            item.AddAttribute(1, "class", "d-flex gap-2 align-items-center py-2");
            item.OpenElement(2, "div");
            item.AddAttribute(3, "class", "flex-grow-1");
            item.OpenElement(4, "div");
            item.AddAttribute(5, "class", "d-flex gap-1");

            item.OpenElement(6, "div");
            item.AddAttribute(7, "class", "flex-grow-1");
            item.OpenElement(8, "p");
            item.AddMarkupContent(9, "<strong>Uses Type:</strong> ");
            item.OpenElement(10, "span");
            // The badge is green for TwoWay and blue for any other uses type.
            item.AddAttribute(11, "class", "badge " + (context.UsesType == TransportationUsesType.TwoWay ? "bg-success" : "bg-primary"));
            item.AddContent(12, context?.UsesType);
            item.CloseElement();
            item.CloseElement();
            item.OpenElement(13, "p");
            item.AddMarkupContent(14, "<strong>Total Days:</strong> ");
            item.AddContent(15, context?.TotalNoOfDays);
            item.CloseElement();
            item.CloseElement();

            item.OpenElement(16, "div");
            item.AddAttribute(17, "class", "flex-grow-1");
            item.OpenElement(18, "p");
            item.AddMarkupContent(19, "<strong>From Date:</strong> ");
            item.AddContent(20, context?.FromDate);
            item.CloseElement();
            item.OpenElement(21, "p");
            item.AddMarkupContent(22, "<strong>To Date:</strong> ");
            item.AddContent(23, context?.ToDate);
            item.CloseElement();
            item.CloseElement();

            item.CloseElement();

            item.OpenElement(24, "div");
            item.OpenElement(25, "p");
            item.AddMarkupContent(26, "<strong>From Bus Stop:</strong> ");
            item.AddContent(27, context.BusRouteStop);
            item.CloseElement();
            // The "to" stop line appears only for two-way entries.
            if (context.UsesType == TransportationUsesType.TwoWay)
            {
                item.OpenElement(28, "p");
                item.AddMarkupContent(29, "<strong>To Bus Stop:</strong> ");
                item.AddContent(30, context?.ToBusRouteStop);
                item.CloseElement();
            }

            item.CloseElement();
            item.CloseElement();
            item.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Desktop layout: a striped grid whose header and row content come from RenderGridHeader and
    /// RenderGridRow.
    /// </summary>
    private void RenderGrid(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "maintain_table");
        builder.OpenComponent<ScomsGrid<DtoForStudentTransportationHistory>>(2);
        builder.AddAttribute(3, "StripedEnable", true);
        builder.AddAttribute(4, "DataSource", (IEnumerable<DtoForStudentTransportationHistory>)TransportationHistories);
        builder.AddAttribute(5, "ShowSerialNumber", ShowGridSerialNo);
        builder.AddAttribute(6, "GridHeader", (RenderFragment)RenderGridHeader);
        builder.AddAttribute(7, "GridRow", (RenderFragment<DtoForStudentTransportationHistory>)(context => row => RenderGridRow(row, context)));
        // Captures the rendered grid instance so the toolbar's OnInput handler can call Search on
        // it.
        builder.AddComponentReferenceCapture(8, value => TransportationHistoriesGrid = (ScomsGrid<DtoForStudentTransportationHistory>)value);
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Header cells in the same order and with the same flags as RenderGridRow. The two stop
    /// headers take the configurable display names as text content.
    /// </summary>
    private void RenderGridHeader(RenderTreeBuilder header)
    {
        if (ShowGridFromDate)
        {
            header.AddMarkupContent(0, "<th class=\"col\">From Date</th>");
        }

        if (ShowGridToDate)
        {
            header.AddMarkupContent(1, "<th class=\"col\">To Date</th>");
        }

        if (ShowGridTotalDays)
        {
            header.AddMarkupContent(2, "<th class=\"col\">Total Days</th>");
        }

        if (ShowGridUsesType)
        {
            header.AddMarkupContent(3, "<th class=\"col\">Uses Type</th>");
        }

        if (ShowGridFromBusRouteStop)
        {
            header.OpenElement(4, "th");
            header.AddAttribute(5, "class", "col");
            header.AddContent(6, GridFromBusStopDisplayName);
            header.CloseElement();
        }

        if (ShowGridToBusRouteStop)
        {
            header.OpenElement(7, "th");
            header.AddAttribute(8, "class", "col");
            header.AddContent(9, GridToBusStopDisplayName);
            header.CloseElement();
        }

        if (ShowGridStatus)
        {
            header.AddMarkupContent(10, "<th class=\"col\">Status</th>");
        }

        if (ShowGridUpdatedBy)
        {
            header.AddMarkupContent(11, "<th class=\"col\">Updated By</th>");
        }

        if (ShowGridUpdatedDateTime)
        {
            header.AddMarkupContent(12, "<th class=\"col\">Last Updated Date Time</th>");
        }
    }

    /// <summary>
    /// Emits one cell per enabled column for a history entry, keeping the header's column order.
    /// </summary>
    private void RenderGridRow(RenderTreeBuilder row, DtoForStudentTransportationHistory context)
    {
        if (ShowGridFromDate)
        {
            row.OpenElement(0, "td");
            row.AddAttribute(1, "class", "col");
            row.AddContent(2, context?.FromDate);
            row.CloseElement();
        }

        if (ShowGridToDate)
        {
            row.OpenElement(3, "td");
            row.AddAttribute(4, "class", "col");
            row.AddContent(5, context?.ToDate);
            row.CloseElement();
        }

        if (ShowGridTotalDays)
        {
            row.OpenElement(6, "td");
            row.AddAttribute(7, "class", "col");
            row.AddContent(8, context?.TotalNoOfDays);
            row.CloseElement();
        }

        if (ShowGridUsesType)
        {
            row.OpenElement(9, "td");
            row.AddAttribute(10, "class", "col");
            row.AddContent(11, context?.UsesType);
            row.CloseElement();
        }

        if (ShowGridFromBusRouteStop)
        {
            row.OpenElement(12, "td");
            row.AddAttribute(13, "class", "col");
            row.AddContent(14, context?.BusRouteStop);
            row.CloseElement();
        }

        if (ShowGridToBusRouteStop)
        {
            row.OpenElement(15, "td");
            row.AddAttribute(16, "class", "col");
            row.AddContent(17, context?.ToBusRouteStop);
            row.CloseElement();
        }

        if (ShowGridStatus)
        {
            row.OpenElement(18, "th");
            row.AddAttribute(19, "class", "col");
            // Assigned, Reset and Changed each get their own badge colour. Any other status,
            // including Not, is shown as a Changed badge. Each case uses a distinct outer sequence
            // number.
            switch (context.Status)
            {
                case TransportationChangeStatus.Assigned:
                    RenderStatusBadge(row, 20, "badge bg-success", TransportationChangeStatus.Assigned);
                    break;
                case TransportationChangeStatus.Reset:
                    RenderStatusBadge(row, 21, "badge bg-danger", TransportationChangeStatus.Reset);
                    break;
                case TransportationChangeStatus.Changed:
                    RenderStatusBadge(row, 22, "badge bg-warning", TransportationChangeStatus.Changed);
                    break;
                default:
                    RenderStatusBadge(row, 23, "badge bg-warning", TransportationChangeStatus.Changed);
                    break;
            }

            row.CloseElement();
        }

        if (ShowGridUpdatedBy)
        {
            row.OpenElement(24, "td");
            row.AddAttribute(25, "class", "col");
            row.AddContent(26, context?.UpdatedBy);
            row.CloseElement();
        }

        if (ShowGridUpdatedDateTime)
        {
            row.OpenElement(27, "td");
            row.AddAttribute(28, "class", "col");
            // LastUpdatedDateTime is converted with Convert.ToDateTime, treated as UTC and shifted
            // to local time, then formatted by the shared date-time format.
            row.AddContent(29, StringHelper.GetScomsDateTimeFormat(TimeZoneHelper.GetLocalTimeFromUtc(Convert.ToDateTime(context.LastUpdatedDateTime))));
            row.CloseElement();
        }
    }

    /// <summary>
    /// Wraps the badge in a region so its inner sequence numbers 0 to 2 do not clash with the row's
    /// own numbers. The caller's sequence tells the branches apart.
    /// </summary>
    private static void RenderStatusBadge(RenderTreeBuilder row, int sequence, string cssClass, TransportationChangeStatus status)
    {
        row.OpenRegion(sequence);
        row.OpenElement(0, "span");
        row.AddAttribute(1, "class", cssClass);
        row.AddContent(2, status);
        row.CloseElement();
        row.CloseRegion();
    }

    /// <summary>
    /// Dialog body: a spinner while stops load, otherwise the uses-type radios, the main stop
    /// dropdown with a clear button, and then either the one-way direction radios or the outgoing
    /// stop dropdown with its own clear button.
    /// </summary>
    private void RenderDialogContent(RenderTreeBuilder content)
    {
        if (ShowBusStopResetDialogSpinner)
        {
            content.OpenComponent<ScomsSpinner>(0);
            content.CloseComponent();
            return;
        }

        content.OpenComponent<ScomsRadioGroup<TransportationUsesType>>(1);
        content.AddAttribute(2, "SelectedOption", TransportationUsesType);
        content.AddAttribute(3, "SelectedOptionChanged", EventCallback.Factory.Create<TransportationUsesType>(this, OnTransportationUsesTypeChanged));
        content.AddAttribute(4, "CssClass", "border-1 rounded-md");
        content.AddAttribute(5, "ChildContent", (RenderFragment)(radios =>
        {
            RenderRadio(radios, 0, TransportationUsesType.TwoWay, "Two Way");
            RenderRadio(radios, 1, TransportationUsesType.OneWay, "One Way");
        }));
        content.CloseComponent();

        content.OpenElement(6, "div");
        content.AddAttribute(7, "class", "row mt-1");

        content.OpenElement(8, "div");
        content.AddAttribute(9, "class", "col-11");
        // In two-way mode this is the incoming dropdown with a floating label; in one-way mode it
        // has no label and is the single stop.
        RenderBusRouteStopDropdown(
            content,
            10,
            TransportationUsesType == TransportationUsesType.TwoWay ? "Incoming Bus Stop Route" : "",
            SelectedBusRouteStop,
            value => SelectedBusRouteStop = value);
        content.CloseElement();

        content.OpenElement(11, "div");
        content.AddAttribute(12, "class", "col-1 p-0 d-flex align-items-center");
        // Clearing sets an empty stop rather than null, so the id checks in
        // DisableBusStopResetSubmitBtn see values of 0 or less.
        RenderClearButton(content, 13, () => SelectedBusRouteStop = new DtoForBusRouteStop());
        content.CloseElement();

        // Direction matters only for one-way trips; it decides whether the single stop is saved as
        // incoming or outgoing.
        if (TransportationUsesType == TransportationUsesType.OneWay)
        {
            content.OpenElement(14, "div");
            content.AddAttribute(15, "class", "col-12 mt-1");
            content.OpenComponent<ScomsRadioGroup<DirectionType>>(16);
            content.AddAttribute(17, "CssClass", "border-1 rounded-md");
            content.AddAttribute(18, "SelectedOption", DirectionType);
            content.AddAttribute(19, "SelectedOptionChanged", EventCallback.Factory.Create<DirectionType>(this, value => DirectionType = value));
            content.AddAttribute(20, "ChildContent", (RenderFragment)(radios =>
            {
                RenderRadio(radios, 0, DirectionType.Incoming, "Incoming");
                RenderRadio(radios, 1, DirectionType.Outgoing, "Outgoing");
            }));
            content.CloseComponent();
            content.CloseElement();
        }

        // The outgoing dropdown exists only in two-way mode.
        if (TransportationUsesType == TransportationUsesType.TwoWay)
        {
            content.OpenElement(21, "div");
            content.AddAttribute(22, "class", "col-11 mt-1");
            RenderBusRouteStopDropdown(
                content,
                23,
                TransportationUsesType == TransportationUsesType.TwoWay ? "Outgoing Bus Stop Route" : "",
                OutgoingBusRouteStop,
                value => OutgoingBusRouteStop = value);
            content.CloseElement();

            content.OpenElement(24, "div");
            content.AddAttribute(25, "class", "col-1 p-0 d-flex align-items-center mt-1");
            RenderClearButton(content, 26, () => OutgoingBusRouteStop = new DtoForBusRouteStop());
            content.CloseElement();
        }

        content.CloseElement();
        content.AddMarkupContent(27, "<p class=\"text-danger mt-1\">When the 'One Way' bus stop is selected, the system will automatically apply a 50% discount to the bus stop price.</p>");
    }

    /// <summary>
    /// Region-wrapped radio, so several calls can share one parent with only the outer sequence
    /// number differing.
    /// </summary>
    private static void RenderRadio<TValue>(RenderTreeBuilder builder, int sequence, TValue value, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<ScomsRadio<TValue>>(0);
        builder.AddAttribute(1, "Value", value);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(label => label.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Builds a filterable dropdown over BusRouteStops whose value is the DTO itself. The selection
    /// is written back through onSelected, and the label floats only in two-way mode.
    /// </summary>
    private void RenderBusRouteStopDropdown(RenderTreeBuilder builder, int sequence, string label, DtoForBusRouteStop selectedValue, Action<DtoForBusRouteStop> onSelected)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<ScomsDropdownList<DtoForBusRouteStop, DtoForBusRouteStop>>(0);
        builder.AddAttribute(1, "Placeholder", "Bus Stop Route");
        builder.AddAttribute(2, "EnableFilter", true);
        builder.AddAttribute(3, "SearchType", default(SearchType));
        builder.AddAttribute(4, "Label", label);
        builder.AddAttribute(5, "FloatingLabel", TransportationUsesType == TransportationUsesType.TwoWay);
        builder.AddAttribute(6, "GetItemText", (Func<DtoForBusRouteStop, string>)(item => item.BusRouteStop));
        builder.AddAttribute(7, "GetItemValue", (Func<DtoForBusRouteStop, DtoForBusRouteStop>)(item => item));
        builder.AddAttribute(8, "DataSource", (IEnumerable<DtoForBusRouteStop>)BusRouteStops);
        builder.AddAttribute(9, "SelectedValue", selectedValue);
        builder.AddAttribute(10, "SelectedValueChanged", EventCallback.Factory.Create<DtoForBusRouteStop>(this, onSelected));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Region-wrapped red button showing a multiply icon that runs onClick, used to empty a stop
    /// dropdown.
    /// </summary>
    private void RenderClearButton(RenderTreeBuilder builder, int sequence, Action onClick)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<ScomsButton>(0);
        builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddAttribute(2, "ButtonClass", "btn-danger");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(0, "<i class=\"fa fa-multiply\"></i>")));
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
