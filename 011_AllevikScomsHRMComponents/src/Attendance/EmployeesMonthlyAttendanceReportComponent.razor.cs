/*
 * Shows a monthly employee attendance report for one office and year in a grid, and exports it to
 * PDF or Excel through JavaScript functions. On initialization it reads organization, year, office
 * and year-list data from browser local storage, picks the current Nepali calendar month, then
 * calls RefreshAttendanceDataAsync. That method fetches the report and rewrites each in and out
 * time from UTC into local time text in place. The year and month handlers update the selection
 * and fetch again, and ShowSpinner is raised and cleared around each load.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using NepDate.Extensions;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.HRM.Components.Attendance
{
    public partial class EmployeesMonthlyAttendanceReportComponent : ComponentBase
    {
        #region Injected Services
        [Inject]
        public IPreviewer Previewer { get; set; } = default!;

        [Inject]
        public IJSRuntime JSRuntime { get; set; } = default!;

        [Inject]
        public StateContainerService ContainerService { get; set; } = default!;

        [Inject]
        public IEmployeeAttendanceClient EmployeeAttendanceClient { get; set; } = default!;

        [Inject]
        public CYRODEX.UI.Components.Interface.IToastService ToastService { get; set; } = default!;

        [Inject]
        public NavigationManager NavigationManager { get; set; } = default!;

        [Inject]
        public ILocalStorageService LocalStorageService { get; set; } = default!;
        #endregion

        #region Parameters
        [Parameter]
        public Guid SubMenuId { get; set; }

        [Parameter]
        public string? ApplicationUrl { get; set; }

        [Parameter]
        public string? MenuUrl { get; set; }
        #endregion

        #region Public Properties
        public DtoForOfficeDetail? OfficeDetail { get; set; }
        public DtoForMonthlyAttendanceReport? MonthlyAttendanceReport { get; set; }
        public ScomsGrid<Attendances>? AttendanceGrid { get; set; }
        public DtosForOrgnAuthResponse? AuthResponse { get; set; }
        public List<DtoForYear>? Years { get; set; }
        /// <summary>
        /// YearId is the stored year identifier, while Year is the calendar year value that is sent
        /// to the attendance client.
        /// </summary>
        public short YearId { get; set; }
        public int Year { get; set; }
        public short OfficeId { get; set; }
        public Months Month { get; set; }
        public DtoForSubMenus? SubMenu { get; set; }
        public bool ShowSpinner { get; set; } = false;
        /// <summary>
        /// Forwarded to both exports.
        /// </summary>
        public bool ShowDetailGridView { get; set; } = false;
        public bool ShowGridHeader { get; set; } = false;
        #endregion

        #region Lifecycle Methods
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                // Both URL parameters get a leading "/" before the sub-menu lookup.
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                YearId = await LocalStorageService.GetItemAsync<short>("userYear").ConfigureAwait(false);
                OfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);
                OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);

                Years = await LocalStorageService.GetItemAsync<List<DtoForYear>>("years").ConfigureAwait(false);
                // Years is matched on AyearId; if Years is null or no entry matches, SYear is null
                // and Convert.ToInt32 yields 0, so Year 0 is passed to the first fetch.
                Year = Convert.ToInt32(Years?.FirstOrDefault(x => x.AyearId == YearId)?.SYear);

                // The Nepali month number is turned into a string and parsed by value, so month 4
                // becomes the Months member whose value is 4.
                Month = Enum.Parse<Months>(DateTime.Now.ToNepaliDate().Month.ToString());
                await RefreshAttendanceDataAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // Errors are reported as toasts rather than rethrown, and the finally block clears
                // the spinner in every case.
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
        #endregion

        #region Private Methods
        /// <summary>
        /// Fetches the report for the current Month, Year and OfficeId and replaces
        /// MonthlyAttendanceReport with it.
        /// </summary>
        private async Task RefreshAttendanceDataAsync()
        {
            try
            {
                ShowSpinner = true;
                MonthlyAttendanceReport = await EmployeeAttendanceClient
                    .MonthlyAttendanceAsync(Month, Year, OfficeId)
                    .ConfigureAwait(false);

                // Flattens the statuses of every employee into one sequence and edits them in
                // place. If the report or its lists are null, the exception is caught below and
                // ShowGridHeader keeps its earlier value.
                foreach (AttendanceStatus attendance in MonthlyAttendanceReport.AttendanceReport.Attendances.SelectMany(attendance => attendance.AttendanceStatus))
                {
                    // A non-blank UTC timestamp is parsed, converted by TimeZoneHelper and
                    // formatted as 12-hour text such as "9:05:00 AM". Blank values become "".
                    attendance.InTime = !string.IsNullOrWhiteSpace(attendance.InTime) ? TimeZoneHelper.GetLocalTimeFromUtc(DateTime.Parse(attendance?.InTime)).ToString("h:mm:ss tt") : "";
                    attendance.OutTime = !string.IsNullOrWhiteSpace(attendance.OutTime) ? TimeZoneHelper.GetLocalTimeFromUtc(DateTime.Parse(attendance?.OutTime)).ToString("h:mm:ss tt") : "";
                }
                ShowGridHeader = true;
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
                // After ConfigureAwait(false) the code may not be on the renderer's context, so
                // the re-render is requested through InvokeAsync. It is not awaited.
                InvokeAsync(StateHasChanged);
            }
        }
        #endregion

        #region Event Handlers
        private async Task OnYearChangedAsync(int year)
        {
            // Zero or negative years are ignored, so no fetch runs with an invalid year.
            if (year <= 0) return;

            Year = year;
            await RefreshAttendanceDataAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Any month value is accepted and triggers a fetch.
        /// </summary>
        private async Task OnMonthChangedAsync(Months month)
        {
            Month = month;
            await RefreshAttendanceDataAsync().ConfigureAwait(false);
        }

        private async Task GoBackAsync()
        {
            // Navigates back using the browser history.
            await JSRuntime.InvokeVoidAsync("history.back").ConfigureAwait(false);
        }

        private async Task ExportToPdfAsync()
        {
            // The JavaScript function receives the report, office details and view mode, and
            // returns a URL. That URL is opened in the previewer.
            string pdfUrl = await JSRuntime.InvokeAsync<string>("monthlyAttendancePdf",
                    "Monthly Employee Attendance Report",
                   MonthlyAttendanceReport,
                   OfficeDetail?.Name,
                   OfficeDetail?.Address,
                   OfficeDetail?.PhoneNo,
                   ShowDetailGridView).ConfigureAwait(false);

            Previewer.OpenPreviewer(pdfUrl, "Monthly Employee Attendance Report", null);
        }

        private async Task ExportToExcelAsync()
        {
            // The file name is built from the year and the month enum's name, for example Year
            // 2080 gives "Monthly_Employee_Attendance_2080_" followed by that name.
            await JSRuntime.InvokeVoidAsync(
            "monthlyAttendanceExcel",
            MonthlyAttendanceReport,
            OfficeDetail?.Name,
            OfficeDetail?.Address,
            $"Monthly_Employee_Attendance_{Year.ToString()}_{Month}",
            ShowDetailGridView).ConfigureAwait(false);

            // Re-formats the in and out times after the export, keeping them in local time as
            // converted on load, so the grid and later exports show the same values.
            foreach (AttendanceStatus attendance in MonthlyAttendanceReport.AttendanceReport.Attendances.SelectMany(attendance => attendance.AttendanceStatus))
            {
                // These values are already local text from the load, so they are parsed and
                // formatted again with no UTC conversion. For example, "9:05:00 AM" stays "9:05:00
                // AM".
                attendance.InTime = string.IsNullOrWhiteSpace(attendance.InTime) ? "" : DateTime.Parse(attendance?.InTime).ToString("h:mm:ss tt");
                attendance.OutTime = string.IsNullOrWhiteSpace(attendance.OutTime) ? "" : DateTime.Parse(attendance?.OutTime).ToString("h:mm:ss tt");
            }
        }

        /// <summary>
        /// Returns true, which disables export, when the report, its nested report or its
        /// attendance list is null or empty.
        /// </summary>
        private bool DisableExportBtn() => MonthlyAttendanceReport?.AttendanceReport?.Attendances?.Any() != true;

        #endregion
    }
}
