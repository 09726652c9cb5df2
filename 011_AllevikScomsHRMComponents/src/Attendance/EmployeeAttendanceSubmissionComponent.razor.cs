/*
 * Shows one day's staff attendance as a grid and lets the user submit punch-in and punch-out
 * records for every listed employee through the attendance client. Startup reads the office, year
 * and organisation profile from browser local storage, defaults the day to today's Nepali date and
 * loads that day's rows. Each row's Id tells whether it is already saved: saved rows (Id > 0) are
 * locked and coloured, while unsaved rows can be ticked present or absent. The Punch In and Punch
 * Out buttons only open a confirmation dialog; the dialog's close callback carries a flag that
 * decides whether the whole list is stamped, posted and reloaded. The toolbar also offers a date
 * picker, grid search, a column chooser and PDF or Excel export of the visible grid data.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.Calendar;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System;
using System.Runtime.ConstrainedExecution;
using System.Linq;
using System.Threading.Tasks;
using NepDate;
using NepDate.Extensions;
using Microsoft.AspNetCore.Components.CompilerServices;
using System.IO;
using Microsoft.JSInterop;
using System.Net.Http;
using System.Collections.Generic;
using System.Text.Json;
using Microsoft.AspNetCore.Components.Forms;
using Blazored.LocalStorage;

namespace Allevik.Scoms.HRM.Components.Attendance;

public class EmployeeAttendanceSubmissionComponent : ComponentBase
{
    [Inject]
    public IExportService ExportService { get; set; }
    [Inject]
    public IJSRuntime JSRuntime { get; set; }
    [Inject]
    public Allevik.Scoms.Shared.Services.StateContainerService ContainerService { get; set; }
    [Inject]
    public IEmployeeAttendanceClient AttendanceClient { get; set; }
    [Inject]
    public IToastService ToastService { get; set; }
    [Inject]
    public NavigationManager NavigationManager { get; set; }
    [Inject]
    public ILocalStorageService LocalStorageService { get; set; }

    [Parameter]
    public Guid SubMenuId { get; set; }
    [Parameter]
    public string ApplicationUrl { get; set; }
    [Parameter]
    public string MenuUrl { get; set; }
    /// <summary>
    /// Set by the reference capture in BuildRenderTree; it stays null until the grid has rendered
    /// once, so every use of it checks for null.
    /// </summary>
    public ScomsGridView<DtoForStaffAttendance> AttendanceGrid { get; set; }
    /// <summary>
    /// The single list that the grid shows and that both punch operations post back, so row edits
    /// made through checkboxes land directly in the request payload.
    /// </summary>
    public List<DtoForStaffAttendance> Attendances { get; set; } = new List<DtoForStaffAttendance>();
    public DtosForOrgnAuthResponse AuthResponse { get; set; }
    public bool ShowSpinner { get; set; } = false;
    /// <summary>
    /// Read from local storage at startup and copied onto each row only when punching out.
    /// </summary>
    public short YearId { get; set; }
    public short OfficeId { get; set; }
    /// <summary>
    /// A Nepali calendar date string; it is sent as the report date and becomes each row's
    /// AttendDate when punching.
    /// </summary>
    public string SelectedDate { get; set; }
    public bool IsSelectAll { get; set; } = false;
    public bool ShowPunchInConfirmation { get; set; } = false;
    public bool ShowPunchOutConfirmation { get; set; } = false;
    /// <summary>
    /// Set while a punch request is running to stop a second confirmation click from sending the
    /// same batch twice.
    /// </summary>
    public bool DisablePunchInConfirmationPrimaryBtn { get; set; } = false;
    public bool DisablePunchOutConfirmationPrimaryBtn { get; set; } = false;
    public string PunchInConfirmationPrimaryBtnText { get; set; } = "Yes";
    public string PunchOutConfirmationPrimaryBtnText { get; set; } = "Yes";
    public DtoForSubMenus SubMenu { get; set; }

    #region Lifecylcles

    /// <summary>
    /// Loads the context and the first report inside a loop that runs at most twice. An
    /// HttpRequestException on the first pass sets retry and the whole block runs again; on the
    /// second pass it is reported through HandleException and the loop ends. Any other exception
    /// shows a toast and does not retry.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        bool hasUnauthorizedRetry = false;
        bool retry = false;

        do
        {
            retry = false;
            try
            {
                ShowSpinner = true;
                // The sub-menu supplies the toolbar action buttons; both URL segments get a
                // leading slash before lookup.
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo");

                // GetItemAsync is generic here, so a stored value that cannot be read as a short
                // would throw and land in the general catch below.
                OfficeId = await LocalStorageService.GetItemAsync<short>("officeId");
                YearId = await LocalStorageService.GetItemAsync<short>("userYear");
                // Defaults the selected day to today converted to the Nepali calendar, so the
                // first report is for the current day.
                SelectedDate = DateTime.Now.ToNepaliDate().ToString();
                await RefreshAttendanceDataAsync();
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
                // Runs on every pass, including one that is about to retry; the retry pass turns
                // the spinner back on at its start.
                ShowSpinner = false;
            }
        } while (retry);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Handler for the date picker; it rejects future days before replacing SelectedDate, so the
    /// grid and any later punch always use today or an earlier date. For example, picking the day
    /// after today shows an error toast and leaves both SelectedDate and the grid unchanged. A
    /// blank string is ignored silently.
    /// </summary>
    private async Task DateSelectedAsync(string date)
    {
        if (string.IsNullOrWhiteSpace(date)) return;

        NepaliDate nepaliDate = NepaliDate.Parse(date);
        NepaliDate now = DateTime.Now.ToNepaliDate();

        if (nepaliDate > now)
        {
            ToastService.ShowError("Selected date cannot be greater than today's date.");
            return;
        }

        SelectedDate = date;
        await RefreshAttendanceDataAsync();
    }

    /// <summary>
    /// Replaces Attendances with the server's report for SelectedDate. On failure the old list
    /// stays in place and only a toast is shown. StateHasChanged in finally makes the spinner
    /// disappear even when this is called from a non-event path such as OnInitializedAsync.
    /// </summary>
    private async Task RefreshAttendanceDataAsync()
    {
        try
        {
            ShowSpinner = true;
            Attendances = await AttendanceClient.DailyAttendanceReportAsync(SelectedDate);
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

            StateHasChanged();
        }
    }

    /// <summary>
    /// Close callback of the punch-in dialog; false means the dialog was dismissed and it is only
    /// hidden. On true every row is stamped and the whole list is posted in one request. The dialog
    /// stays open when the server reports failure or an exception occurs, so the user can retry;
    /// only success closes it and reloads.
    /// </summary>
    private async Task PunchInAsync(bool status)
    {
        if (!status)
        {
            ShowPunchInConfirmation = false;
            return;
        }

        try
        {
            DisablePunchInConfirmationPrimaryBtn = true;
            PunchInConfirmationPrimaryBtnText = "Please wait...";

            // Update the time of the office-in to the time of now and selected Date
            foreach (var attendance in Attendances)
            {
                // Only present rows get a check-in time, taken in UTC as HH:mm:ss; absent rows
                // keep whatever OfficeIn they already had. The grid converts this UTC string back
                // to local time for display.
                switch (attendance.Status)
                {
                    case AttendanceStatusType.Present:
                        attendance.OfficeIn = DateTime.UtcNow.ToString("HH:mm:ss");
                        break;
                    case AttendanceStatusType.Absent:
                        break;
                }

                // Channel and date are set on every row, present or absent, because absent rows
                // are submitted in the same batch.
                attendance.OfficeInChannel = AttendanceChannel.Web;
                attendance.AttendDate = SelectedDate;
            }

            Response response = await AttendanceClient.PunchInsAsync(Attendances);

            if (response.IsSuccess)
            {
                ToastService.ShowSuccess("Punch In Successful");
                ShowPunchInConfirmation = false;
                await RefreshAttendanceDataAsync();
            }
            else
            {
                ToastService.ShowError(response.Message);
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
            // Restores the dialog's primary button whether the request succeeded, failed or threw.
            DisablePunchInConfirmationPrimaryBtn = false;
            PunchInConfirmationPrimaryBtnText = "Yes";
        }
    }

    /// <summary>
    /// Close callback of the punch-out dialog, following the same dismiss, stamp, post and reload
    /// steps as PunchInAsync. Unlike punch-in, it also copies the stored year and office onto each
    /// row and clears Remarks on all of them before sending.
    /// </summary>
    private async Task PunchOutAsync(bool status)
    {
        if (!status)
        {
            ShowPunchOutConfirmation = false;
            return;
        }

        try
        {
            DisablePunchOutConfirmationPrimaryBtn = true;
            PunchOutConfirmationPrimaryBtnText = "Please wait...";

            // Update the time of the office-out to the time of now and selected Date
            foreach (var attendance in Attendances)
            {
                attendance.OfficeOutChannel = AttendanceChannel.Web;
                attendance.AttendDate = SelectedDate;
                attendance.YearId = YearId;
                attendance.OfficeId = OfficeId;
                attendance.Remarks = "";

                // Only present rows receive a UTC check-out time; absent rows are sent without
                // one.
                if (attendance.Status == AttendanceStatusType.Present)
                {
                    attendance.OfficeOut = DateTime.UtcNow.ToString("HH:mm:ss");
                }              
            }

            Response response = await AttendanceClient.PunchOutsAsync(Attendances);

            if (response.IsSuccess)
            {
                ToastService.ShowSuccess("Punch out successful.");
                ShowPunchOutConfirmation = false;
                await RefreshAttendanceDataAsync();
            }
            else
            {
                ToastService.ShowError(response.Message);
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
            DisablePunchOutConfirmationPrimaryBtn = false;
            PunchOutConfirmationPrimaryBtnText = "Yes";
        }
    }

    /// <summary>
    /// True when there is nothing left to punch in: every row is already saved, or the list is
    /// empty. For example, three rows with Ids 5, 7 and 0 give false because the third is unsaved.
    /// This drives both the select-all checkbox and the read-only state of each row checkbox.
    /// </summary>
    private bool DisablePunchIn()
    {
        return Attendances?.All(x => x.Id > 0) == true || Attendances?.Any() == false;
    }

    /// <summary>
    /// Decides whether punch-out has nothing left to do, in two checks. If every row is saved and
    /// none is present, there is nobody to check out. Otherwise it looks only at saved present
    /// rows; for example, two such rows with OfficeOut "10:00:00" and "" give false, so punch-out
    /// stays available.
    /// </summary>
    private bool DisablePunchOut()
    {
        if (Attendances?.All(x => x.Id > 0 && !x.Status.Equals(AttendanceStatusType.Present)) == true)
        {
            return true;
        }

        // if all staffs has punched out - disable the punch-out button
        return Attendances?.Where(x => x is not null && x.Id > 0 && x.Status == AttendanceStatusType.Present).All(x => !string.IsNullOrWhiteSpace(x.OfficeOut)) == true;
    }

    /// <summary>
    /// Flips the select-all flag and applies it only to unsaved rows (Id &lt;= 0), so records
    /// already saved keep their status. The heading checkbox shows IsSelectAll, not the actual row
    /// states, so after single-row edits the two can differ.
    /// </summary>
    private void OnSelectAllCheckboxChanged()
    {
        IsSelectAll = !IsSelectAll;

        Attendances
            .Where(x => x.Id <= 0)
            .ToList()
            .ForEach(x => x.Status = IsSelectAll ? AttendanceStatusType.Present : AttendanceStatusType.Absent);

        this.StateHasChanged();
    }

    /// <summary>
    /// Colours saved rows by their status and leaves unsaved or other-status rows white, so the
    /// user can see at a glance which records exist on the server.
    /// </summary>
    private static string RowColorProvider(DtoForStaffAttendance attendance)
    {
        return attendance switch
        {
            { Id: > 0, Status: AttendanceStatusType.Present } => "#D6EAF8",
            { Id: > 0, Status: AttendanceStatusType.Absent } => "#FFEBEB",
            _ => "#FFFFFF"
        };
    }

    private void OnPunchInBtnClicked()
    {
        ShowPunchInConfirmation = true;
    }

    private void OnPunchOutBtnClicked()
    {
        ShowPunchOutConfirmation = true;
    }

    /// <summary>
    /// Punch-out is blocked while any row is still unsaved, so punch-in has to be completed for the
    /// day first. It is also blocked when DisablePunchOut finds nobody left to check out, or when
    /// there are no rows. The first Any call does not guard against a null list, unlike the later
    /// checks.
    /// </summary>
    private bool DisablePunchOutBtn()
    {
        return Attendances.Any(x => x.Id <= 0) == true || DisablePunchOut() == true || Attendances?.Any() != true;
    }

    /// <summary>
    /// Takes the headings of the columns currently visible and the grid's visible data, so the
    /// export follows the user's column choice and search filter. Both parts are null if the grid
    /// has not been captured yet.
    /// </summary>
    private (List<string> columns, List<object> data) PrepareExportData()
    {
        var columns = AttendanceGrid?.GetVisibleColumns()?
                  .Select(x => x.Heading)
                  .ToList();

        var data = AttendanceGrid?.GetVisibleData();

        return (columns, data);
    }

    private async Task ExportToPdfAsync()
    {
        var (columns, data) = PrepareExportData();

        await ExportService.ExportToPdfAsync(columns: columns, data: data, title: $"Daily Staff Attendance Report");
    }

    private async Task ExportToExcelAsync()
    {
        var (columns, data) = PrepareExportData();

        // The selected date goes into the file name, so exports of different days get different
        // names.
        await ExportService.ExportToExcelAsync(columns: columns, data: data, fileName: $"Employee_Attendance_Submission_{SelectedDate}");
    }

    private bool DisableExportBtn()
    {
        return Attendances?.Any() != true;
    }

    /// <summary>
    /// Changes the row object in place; because the grid is bound to the same list instance, the
    /// change is both displayed and included in the next punch-in request.
    /// </summary>
    private void OnAttendanceCheckedChanged(DtoForStaffAttendance attendance, bool isChecked)
    {
        attendance.Status = isChecked ? AttendanceStatusType.Present : AttendanceStatusType.Absent;
    }

    #endregion

    #region Layout

    /// <summary>
    /// Builds the card header toolbar, then either the spinner or the grid, then the two
    /// confirmation dialogs. Sequence numbers are fixed literals per source position, which
    /// Blazor's diffing relies on to match elements across renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card mt-1");
        builder.AddAttribute(2, "style", "border-top: 3px solid #002a5c");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "card-header py-1 px-2");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "d-flex gap-1 flex-column flex-md-row");

        builder.OpenElement(7, "div");
        // One button per sub-menu action; the action's Function and Method values are passed with
        // this component to ActionService for the click handler and the disabled state.
        if (SubMenu?.Actions != null)
        foreach (var action in SubMenu.Actions)
        {
            builder.OpenComponent<ScomsButton>(8);
            builder.AddComponentParameter(9, "ButtonClass", action?.ButtonClass);
            builder.AddComponentParameter(10, "Title", action?.Title);
            builder.AddComponentParameter(11, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
            builder.AddComponentParameter(13, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(iconBuilder =>
            {
                iconBuilder.OpenElement(15, "i");
                iconBuilder.AddAttribute(16, "class", action?.Icon);
                iconBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.OpenComponent<DatePickerComponent>(17);
        // The picker gets SelectedDate back as a parameter, so a rejected future date leaves it
        // showing the previously accepted day.
        builder.AddComponentParameter(18, "OnSelect", EventCallback.Factory.Create<string>(this, DateSelectedAsync));
        builder.AddComponentParameter(19, "Width", "300px");
        builder.AddComponentParameter(20, "SelectedDate", SelectedDate);
        builder.CloseComponent();

        builder.AddMarkupContent(21, "<div class=\"mx-auto\"></div>");

        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "flex-grow-1 flex-md-grow-0");
        builder.OpenComponent<ScomsTextBox>(24);
        builder.AddComponentParameter(25, "Placeholder", "Search");
        // Search and column selection are forwarded to the grid instance and do nothing while the
        // grid has not been captured, for example while the spinner is shown.
        builder.AddComponentParameter(26, "OnInput", EventCallback.Factory.Create<string>(this, (string text) => { if (AttendanceGrid is not null) AttendanceGrid.Search(text); }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(27, "div");
        builder.OpenComponent<ScomsButton>(28);
        builder.AddComponentParameter(29, "Title", "Choose Columns");
        builder.AddComponentParameter(30, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { if (AttendanceGrid is not null) AttendanceGrid.ShowColumnSelector(); }));
        builder.AddAttribute(31, "ChildContent", (RenderFragment)(iconBuilder =>
        {
            iconBuilder.AddMarkupContent(32, "<i class=\"fa fa-table-columns\"></i>");
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // The grid is removed from the tree while loading, so AttendanceGrid keeps pointing at the
        // last grid instance until a new one is captured.
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(33);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<ScomsGridView<DtoForStaffAttendance>>(34);
            builder.AddComponentParameter(35, "DataSource", Attendances);
            builder.AddComponentParameter(37, "Height", "60vh");
            // Each row's background is chosen by RowColorProvider.
            builder.AddComponentParameter(39, "SetGridRowColor", (Func<DtoForStaffAttendance, string>)RowColorProvider);
            builder.AddAttribute(40, "ChildContent", (RenderFragment)BuildGridColumns);
            builder.AddComponentReferenceCapture(41, grid => AttendanceGrid = (ScomsGridView<DtoForStaffAttendance>)grid);
            builder.CloseComponent();
        }

        builder.OpenComponent<ScomsDialog>(42);
        // Visibility is driven only by the Show flags; both dialogs always exist in the tree and
        // are opened by the toolbar action handlers and closed by PunchInAsync or PunchOutAsync.
        builder.AddComponentParameter(43, "ShowDialog", ShowPunchInConfirmation);
        builder.AddComponentParameter(44, "PrimaryButtonText", PunchInConfirmationPrimaryBtnText);
        builder.AddComponentParameter(45, "SecondaryButtonText", "No");
        builder.AddComponentParameter(46, "DisablePrimaryButton", DisablePunchInConfirmationPrimaryBtn);
        // The dialog reports its result as a bool; PunchInAsync treats false as a dismissal and
        // true as confirmation.
        builder.AddComponentParameter(47, "OnClose", EventCallback.Factory.Create<bool>(this, PunchInAsync));
        builder.AddAttribute(48, "Title", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(49, "Confirmation");
        }));
        builder.AddAttribute(50, "ChildContent", (RenderFragment)(bodyBuilder =>
        {
            bodyBuilder.AddMarkupContent(51, "<p>Are you sure you want to punch in the attendance?</p>");
        }));
        builder.CloseComponent();

        builder.OpenComponent<ScomsDialog>(52);
        builder.AddComponentParameter(53, "ShowDialog", ShowPunchOutConfirmation);
        builder.AddComponentParameter(54, "PrimaryButtonText", PunchOutConfirmationPrimaryBtnText);
        builder.AddComponentParameter(55, "SecondaryButtonText", "No");
        builder.AddComponentParameter(56, "DisablePrimaryButton", DisablePunchOutConfirmationPrimaryBtn);
        builder.AddComponentParameter(57, "OnClose", EventCallback.Factory.Create<bool>(this, PunchOutAsync));
        builder.AddAttribute(58, "Title", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(59, "Confirmation");
        }));
        builder.AddAttribute(60, "ChildContent", (RenderFragment)(bodyBuilder =>
        {
            bodyBuilder.AddMarkupContent(61, "<p>Are you sure you want to punch out the attendance?</p>");
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Declares the grid columns: a status column with custom heading and cell templates, the name
    /// columns, and optionally the in and out times. The time columns are added only when the
    /// organisation profile read at startup has ShowAttendanceTime set to true.
    /// </summary>
    private void BuildGridColumns(RenderTreeBuilder gridBuilder)
    {
        gridBuilder.OpenComponent<GridColumns>(0);
        gridBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(columnBuilder =>
        {
            columnBuilder.OpenComponent<GridColumn>(2);
            columnBuilder.AddComponentParameter(3, "Sortable", false);
            columnBuilder.AddComponentParameter(4, "Field", "Status");
            columnBuilder.AddComponentParameter(5, "Heading", "Status");
            columnBuilder.AddAttribute(6, "HeadingTemplate", (RenderFragment)(headingBuilder =>
            {
                headingBuilder.OpenElement(7, "div");
                headingBuilder.OpenElement(8, "input");
                headingBuilder.AddAttribute(9, "type", "checkbox");
                // The heading checkbox reflects IsSelectAll and is disabled by the same rule that
                // locks row checkboxes, so it cannot change saved rows.
                headingBuilder.AddAttribute(10, "checked", IsSelectAll);
                headingBuilder.AddAttribute(11, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnSelectAllCheckboxChanged));
                headingBuilder.AddAttribute(12, "disabled", DisablePunchIn());
                headingBuilder.CloseElement();
                headingBuilder.AddMarkupContent(13, "<span> Select All</span>");
                headingBuilder.CloseElement();
            }));
            // The cell template casts the grid context to the attendance type and reads Status
            // without a null check, so every data source item is expected to be that type.
            columnBuilder.AddAttribute(14, "Template", (RenderFragment<object>)(context => templateBuilder =>
            {
                var attendance = context as DtoForStaffAttendance;

                templateBuilder.OpenElement(15, "div");
                templateBuilder.AddAttribute(16, "class", "d-flex gap-1");
                templateBuilder.OpenComponent<ScomsCheckbox>(17);
                // Ticking marks the row present and unticking marks it absent; the checkbox is
                // read-only for saved rows or when punch-in is not available.
                templateBuilder.AddComponentParameter(18, "CheckedChanged", EventCallback.Factory.Create<bool>(this, (bool isChecked) => OnAttendanceCheckedChanged(attendance, isChecked)));
                templateBuilder.AddComponentParameter(19, "Checked", attendance.Status == AttendanceStatusType.Present);
                templateBuilder.AddComponentParameter(20, "ReadOnly", DisablePunchIn() || attendance.Id > 0);
                templateBuilder.CloseComponent();

                // Present and Absent get their own badge colours; any other status value falls to
                // a neutral badge that prints the enum name.
                switch (attendance.Status)
                {
                    case AttendanceStatusType.Present:
                        templateBuilder.OpenElement(21, "span");
                        templateBuilder.AddAttribute(22, "class", "badge bg-primary");
                        templateBuilder.AddContent(23, attendance.Status);
                        templateBuilder.CloseElement();
                        break;
                    case AttendanceStatusType.Absent:
                        templateBuilder.OpenElement(24, "span");
                        templateBuilder.AddAttribute(25, "class", "badge bg-danger");
                        templateBuilder.AddContent(26, attendance.Status);
                        templateBuilder.CloseElement();
                        break;
                    default:
                        templateBuilder.OpenElement(27, "span");
                        templateBuilder.AddAttribute(28, "class", "badge bg-info");
                        templateBuilder.AddContent(29, attendance.Status);
                        templateBuilder.CloseElement();
                        break;
                }

                templateBuilder.CloseElement();
            }));
            columnBuilder.CloseComponent();

            columnBuilder.OpenComponent<GridColumn>(30);
            columnBuilder.AddComponentParameter(31, "Heading", "First Name");
            columnBuilder.AddComponentParameter(32, "Field", "FirstName");
            columnBuilder.CloseComponent();

            columnBuilder.OpenComponent<GridColumn>(33);
            columnBuilder.AddComponentParameter(34, "Heading", "Last Name");
            columnBuilder.AddComponentParameter(35, "Field", "LastName");
            columnBuilder.CloseComponent();

            if (AuthResponse?.TenantOfficesProfile?.ShowAttendanceTime == true)
            {
                columnBuilder.OpenComponent<GridColumn>(36);
                columnBuilder.AddComponentParameter(37, "Heading", "In Time");
                columnBuilder.AddComponentParameter(38, "Sortable", false);
                columnBuilder.AddComponentParameter(39, "Field", "OfficeIn");
                columnBuilder.AddAttribute(40, "Template", (RenderFragment<object>)(context => timeBuilder =>
                {
                    var attendance = context as DtoForStaffAttendance;

                    // A value equal to the literal blank-time pattern renders nothing. Any other
                    // non-blank value is parsed as a time, treated as UTC and converted to local
                    // time, so for example "04:15:00" shown in a UTC+05:45 zone reads "10:00:00
                    // AM".
                    if (attendance?.OfficeIn != "  :  :  ")
                    {
                        timeBuilder.AddContent(41, !string.IsNullOrWhiteSpace(attendance?.OfficeIn) ? TimeZoneHelper.GetLocalTimeFromUtc(DateTime.Parse(attendance?.OfficeIn)).ToString("h:mm:ss tt") : "");
                    }
                }));
                columnBuilder.CloseComponent();

                columnBuilder.OpenComponent<GridColumn>(42);
                columnBuilder.AddComponentParameter(43, "Heading", "Out Time");
                columnBuilder.AddComponentParameter(44, "Sortable", false);
                columnBuilder.AddComponentParameter(45, "Field", "OfficeOut");
                columnBuilder.AddAttribute(46, "Template", (RenderFragment<object>)(context => timeBuilder =>
                {
                    var attendance = context as DtoForStaffAttendance;

                    // Same rule as the in-time column: the blank-time pattern and whitespace
                    // render nothing, and other values are parsed and shown in local 12-hour time.
                    if (attendance?.OfficeOut != "  :  :  ")
                    {
                        timeBuilder.AddContent(47, !string.IsNullOrWhiteSpace(attendance?.OfficeOut) ? TimeZoneHelper.GetLocalTimeFromUtc(DateTime.Parse(attendance?.OfficeOut)).ToString("h:mm:ss tt") : "");
                    }
                }));
                columnBuilder.CloseComponent();
            }
        }));
        gridBuilder.CloseComponent();
    }

    #endregion
}
