/*
 * Shows one day's staff attendance for the configured office as present and absent lists, with a
 * pie chart of the two counts. On initialization it resolves the sub-menu and asks JavaScript for
 * a page size. It then defaults the date to today's Nepali date and loads the records. Picking a
 * date fetches again, while switching status only swaps which cached list the grid binds. Exports
 * take the grid's visible columns and rows, and opening a profile stores the employee id in the
 * shared state container before navigating.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using NepDate.Extensions;
using CYRODEX.Client.Interface;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System.Net.Http.Json;

namespace Allevik.Scoms.HRM.Components.Attendance;

public partial class EmployeeAttendanceReportComponent : ComponentBase
{
    #region Injectables
    [Inject] public IExportService ExportService { get; set; } = null!;
    [Inject] public StateContainerService ContainerService { get; set; } = null!;
    [Inject] public NavigationManager NavigationManager { get; set; } = null!;
    [Inject] public IJSRuntime JSRuntime { get; set; } = null!;
    [Inject] public IToastService ToastService { get; set; } = null!;
    [Inject] public IEmployeeAttendanceClient EmployeeAttendanceClient { get; set; } = null!;
    #endregion

    #region Parameters
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; } = null!;
    [Parameter] public string MenuUrl { get; set; } = null!;
    #endregion

    #region Refs
    public ScomsGridView<DtoForStaffAttendance>? ScomsGrid { get; set; }
    #endregion

    #region Properties
    /// <summary>
    /// These two lists are rebuilt on every fetch; EmployeesList points at one of them rather than
    /// holding its own copy.
    /// </summary>
    public List<DtoForStaffAttendance> PresentEmployeeList { get; set; } = [];
    public List<DtoForStaffAttendance> AbsentEmployeeList { get; set; } = [];
    public List<DtoForStaffAttendance> EmployeesList { get; set; } = [];
    /// <summary>
    /// Holds a Nepali date string and is sent as both the start and end of the range, so each fetch
    /// covers a single day.
    /// </summary>
    public string? SelectedDate { get; set; }
    public string? SearchText { get; set; }
    /// <summary>
    /// Filled from the JavaScript function calculatePageSize, so the grid's page size depends on
    /// the client window.
    /// </summary>
    public int PageSize { get; set; }
    public Dictionary<string, int>? EmployeeAttendancePieData { get; set; }
    public DtoForSubMenus SubMenu { get; set; } = null!;

    // spinners
    public bool ShowSpinner { get; set; } = false;
    public bool ShowDataSpinner { get; set; } = false;

    // flags
    public bool DisplayInList { get; set; } = true;
    public bool LoadDetails { get; set; } = false;
    public AttendanceStatusType AttendanceStatus { get; set; } = AttendanceStatusType.Present;

    #endregion


    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;

            // Cache the sub-menu data
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

            // page size
            PageSize = await JSRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);

            // date
            SelectedDate = DateTime.Now.ToNepaliDate().ToString();

            await RefreshAttendanceDataAsync().ConfigureAwait(false);
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
        }
        finally
        {
            ShowSpinner = false;
        }
    }
    private async Task RefreshAttendanceDataAsync()
    {
        try
        {
            // LoadDetails is set here and never cleared, so once the first load starts the details
            // area stays enabled even if the request fails.
            LoadDetails = true;
            ShowDataSpinner = true;

            // retrieve data
            var attendances = await EmployeeAttendanceClient.GetAttendancesAsync
                (SelectedDate!, SelectedDate!, ScomsConfig.OfficeId).ConfigureAwait(false);

            // prepare data
            PresentEmployeeList = [.. attendances.Where(x => x.Status is AttendanceStatusType.Present)];
            // Records whose status is neither Present nor Absent land in neither list nor the
            // chart.
            AbsentEmployeeList = [.. attendances.Where(x => x.Status is AttendanceStatusType.Absent)];
            EmployeeAttendancePieData = new Dictionary<string, int>
            {
                { "Present", PresentEmployeeList.Count },
                { "Absent", AbsentEmployeeList.Count }
            };

            // Re-applies the currently chosen tab, so a date change keeps showing absent staff if
            // that tab was active.
            EmployeesList = AttendanceStatus == AttendanceStatusType.Present ? PresentEmployeeList : AbsentEmployeeList;
        }
        catch (HttpRequestException exception)
        {
            // On a failed request the lists from the previous date stay in place, so the grid and
            // chart keep showing old data.
            HandleException.HttpRequestException(exception, ToastService);
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
        }
        finally
        {
            ShowDataSpinner = false;
            // Because the awaits above use ConfigureAwait(false), this can run off the renderer's
            // context, so the re-render goes through InvokeAsync; the call is not awaited.
            InvokeAsync(StateHasChanged);
        }
    }
    private (List<string>? columns, List<object>? data) PrepareExportData()
    {
        // Both values are null while the grid reference is unset; the null-forgiving operators in
        // the export methods only silence warnings and pass those nulls on.
        var columns = ScomsGrid?.GetVisibleColumns()?.Select(x => x.Heading).ToList();
        var data = ScomsGrid?.GetVisibleData();
        return (columns, data);
    }
    private async Task ExportToPdfAsync()
    {
        var (columns, data) = PrepareExportData();
        await ExportService.ExportToPdfAsync(columns!, data!, null, "Attendance Report", null, true).ConfigureAwait(false);
    }
    private async Task ExportToExcelAsync()
    {
        var (columns, data) = PrepareExportData();
        await ExportService.ExportToExcelAsync(columns!, data!, $"Employee_Daily_Attendance_{SelectedDate}", null, "Attendance Report", null).ConfigureAwait(false);
    }
    /// <summary>
    /// True only when the list exists and is empty; a null list yields null, which does not equal
    /// false, so the button stays enabled.
    /// </summary>
    private bool DisableExportButton() => EmployeesList?.Any() == false;
    #region Methods

    // back
    private async Task BackAsync() => await JSRuntime.InvokeVoidAsync("history.back").ConfigureAwait(false);

    private async Task DateSelectedAsync(string date)
    {
        SelectedDate = date;
        await RefreshAttendanceDataAsync().ConfigureAwait(false);
    }
    private async Task GoToProfileAsync(int id)
    {
        var appUrl = MenuService.GetApplicationUrl("hr");
        var menuUrl = MenuService.GetMainMenuUrl("hr", "staffProfile");
        // Returns without any message when the user cannot open the staff profile menu.
        if (!MenuService.IsMainMenuAccessible(appUrl, menuUrl)) return;
        // The id is stored before navigating because the profile page has no other way here to
        // receive it.
        await ContainerService.SetValueAsync("employeeId", id.ToString()).ConfigureAwait(false);
        NavigationManager.NavigateTo(MenuService.GetApplicationAndMainMenuUrl("hr", "staffProfile"));
    }

    /// <summary>
    /// The tint follows the active tab, not the row's own status, so every row in the absent view
    /// gets the pale red colour.
    /// </summary>
    private string GetRowColor(DtoForStaffAttendance item) => AttendanceStatus is AttendanceStatusType.Present ? "" : "#FFEBEB";
    private void ChangeAttendanceStatus(AttendanceStatusType status)
    {
        // Only switches between lists already fetched; no request is made and the chart is
        // unchanged.
        AttendanceStatus = status;
        EmployeesList = AttendanceStatus == AttendanceStatusType.Present ? PresentEmployeeList : AbsentEmployeeList;
    }
    #endregion
}
