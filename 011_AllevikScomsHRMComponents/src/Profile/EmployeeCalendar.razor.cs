/*
 * Shows one staff member's attendance on a Nepali-calendar month grid with a pie chart of present,
 * absent and leave days, and lets the user record, delete and export attendance. Year and MonthId
 * hold the shown month; initial load, the previous and next buttons and the year and month
 * dropdowns each rebuild the day cells, reload office calendar entries for that year and recount
 * the chart from the Attendances list. Picking a past or present day opens a detail dialog, from
 * which punch in or out, an absent or leave record, or a deletion is sent. Every successful write
 * re-runs OnInitializedAsync, which reloads attendances and redraws the shown month. Punches made
 * for someone other than the signed-in staff member wait behind a confirmation dialog. Exports
 * build one row per attendance for the shown month or the whole year and pass them to the export
 * service as PDF or Excel.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using NepDate;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos;

namespace Allevik.Scoms.HRM.Components.Profile
{
    public partial class EmployeeCalendar : ComponentBase
    {
        [Inject]
        public IJSRuntime JsRuntime { get; set; } = default!;

        [Inject]
        public IExportService ExportService { get; set; } = default!;

        [Inject]
        public CYRODEX.Client.Interface.General.IOfficeCalendarClient CalendarClient { get; set; } = default!;

        [Inject]
        public Blazored.LocalStorage.ILocalStorageService LocalStorageService { get; set; } = default!;

        [Inject]
        public IEmployeeAttendanceClient EmployeeAttendanceClient { get; set; } = default!;

        [Inject]
        public CYRODEX.UI.Components.Interface.IToastService ToastService { get; set; } = default!;

        /// <summary>
        /// Invoked with the picked date string before the detail dialog opens, and never for future
        /// dates or in static action mode.
        /// </summary>
        [Parameter]
        public Microsoft.AspNetCore.Components.EventCallback<string> OnDateSelected { get; set; }

        /// <summary>
        /// Must parse as an int: it is passed through int.Parse or Convert.ToInt32 for loading, for
        /// the same-user check and in every record sent.
        /// </summary>
        [Parameter]
        public string StaffId { get; set; } = default!;

        [Parameter]
        public string StaffName { get; set; } = default!;

        [Parameter]
        public string Designation { get; set; } = default!;

        [Parameter]
        public Guid SubMenuId { get; set; }

        [Parameter]
        public string ApplicationUrl { get; set; } = default!;

        [Parameter]
        public string MenuUrl { get; set; } = default!;

        /// <summary>
        /// When true, clicking a day does nothing.
        /// </summary>
        [Parameter]
        public bool ShowStaticActionsOnly { get; set; } = false;

        [Parameter]
        public int ListViewPageSize { get; set; } = 3;

        /// <summary>
        /// Every Nepali year the library supports, newest first.
        /// </summary>
        public List<int> YearList { get; set; } = default!;

        /// <summary>
        /// All attendance rows of the staff member, loaded once per OnInitializedAsync; chart
        /// counts, grid filters and exports are all taken from this list. Each AttendDate is
        /// expected to start with "yyyy/MM".
        /// </summary>
        public List<DtoForStaffAttendance> Attendances { get; set; } = default!;

        /// <summary>
        /// The row whose AttendDate equals the picked date, or null when that day has no record; a
        /// positive Id here means a punch out rather than a punch in.
        /// </summary>
        public DtoForStaffAttendance Attendance { get; set; } = default!;

        public List<int> MonthList { get; set; } = Enumerable.Range(1, 12).ToList();

        /// <summary>
        /// Month ids paired with their names, computed for the year shown at load time.
        /// </summary>
        public List<DtoForMonth> Months { get; set; } = new();

        /// <summary>
        /// Office calendar entries of the shown month, a subset of OfficeCalendars.
        /// </summary>
        public List<DtoForOfficeCalender> MonthlyCalendars { get; set; } = default!;

        /// <summary>
        /// All office calendar entries of the shown year, as last fetched.
        /// </summary>
        public List<DtoForOfficeCalender> OfficeCalendars { get; set; } = default!;

        /// <summary>
        /// Weekday of day 1 of the shown month.
        /// </summary>
        public DayOfWeek DayOfWeek { get; set; } = default!;

        /// <summary>
        /// One cell per day of the shown month, rebuilt on every month change.
        /// </summary>
        public List<CalenderItem> CalenderItems { get; set; } = new();

        /// <summary>
        /// MonthName, MonthId, Year and MonthEndDay start at today's Nepali date and then follow
        /// navigation; they always describe the same shown month.
        /// </summary>
        public string MonthName { get; set; } = DateTime.Now.ToNepaliDate().MonthName.ToString();

        public int MonthId { get; set; } = DateTime.Now.ToNepaliDate().Month;

        public int Year { get; set; } = DateTime.Now.ToNepaliDate().Year;

        public int MonthEndDay { get; set; } = DateTime.Now.ToNepaliDate().MonthEndDay;

        /// <summary>
        /// First day of the shown month.
        /// </summary>
        public NepaliDate NepaliDate { get; set; } = default!;

        /// <summary>
        /// Picked date in the format AttendDate uses; cleared when moving to another month and used
        /// as AttendDate of every record sent.
        /// </summary>
        public string SelectedDate { get; set; } = default!;

        public bool ShowSpinner { get; set; } = false;

        /// <summary>
        /// True only when the tenant office profile flag is exactly true; a missing profile leaves
        /// it false.
        /// </summary>
        public bool ShowAttendanceDetail { get; set; } = false;

        public bool ShowAttendanceDetailDialog { get; set; } = false;

        public DtosForOrgnAuthResponse AuthResponse { get; set; } = default!;

        /// <summary>
        /// Present, absent and leave counts for the shown month; keys match those of Colors.
        /// </summary>
        public Dictionary<string, int> PieData { get; set; } = default!;

        public Dictionary<string, string> Colors { get; set; } = new()
        {
            { "Present","rgb(52 88 235)" },
            { "Absent", "rgb(108, 1, 138)" },
            { "Leave", "rgb(255, 255, 0)" }
        };

        /// <summary>
        /// Gets a new GUID on every recount, so its value differs after each refresh of PieData.
        /// </summary>
        public string RefreshAttendancePieDataKey { get; set; } = default!;

        /// <summary>
        /// OfficeId and YearId are read from local storage on load and copied into each record
        /// sent.
        /// </summary>
        public short OfficeId { get; set; } = default!;

        public short YearId { get; set; } = default!;

        /// <summary>
        /// Chooses what the punch-in button does: Absent and Leave open their forms, any other
        /// value punches in.
        /// </summary>
        public AttendanceStatusType AttendanceStatus { get; set; } = AttendanceStatusType.Present;

        public bool ShowConfirmationDialog { get; set; } = false;

        public bool ShowExcelConfirmation { get; set; } = false;

        public bool ShowPdfConfirmation { get; set; } = false;

        /// <summary>
        /// True exports only the shown month; false exports the whole shown year.
        /// </summary>
        public bool IsExportMonthly { get; set; } = true;

        public DtoForStaffInfo PdfEmployeeInfo { get; set; } = default!;

        /// <summary>
        /// Local time proposed for a punch; reset to now each time a day is picked and converted to
        /// UTC text when sent.
        /// </summary>
        public DateTime PunchTime { get; set; }

        public DtoForSubMenus SubMenu { get; set; } = default!;

        public ScomsGrid<DtoForStaffAttendance> AttendancesGrid { get; set; } = default!;

        /// <summary>
        /// Id held between opening the delete confirmation and confirming it.
        /// </summary>
        public int AttendanceIdToDelete { get; set; } = 0;

        public bool ShowDeleteConfirmation { get; set; } = false;

        public bool DisableDeleteConfirmationPrimaryBtn { get; set; } = false;

        public string DeleteConfirmationPrimaryBtnText { get; set; } = default!;

        public bool ShowAbsentFormDialog { get; set; } = false;

        public bool DisableAbsentFormDialogPrimaryBtn { get; set; } = false;

        public string AbsentFormDialogPrimaryBtnText { get; set; } = default!;

        public bool ShowLeaveFormDialog { get; set; } = false;

        public bool DisableLeaveFormDialogPrimaryBtn { get; set; } = false;

        public string LeaveFormDialogPrimaryBtnText { get; set; } = default!;

        /// <summary>
        /// Shared by the absent and leave forms and emptied each time either opens.
        /// </summary>
        public string Remarks { get; set; } = default!;

        /// <summary>
        /// Also called again after every successful write to reload data, so it must rebuild the
        /// grid from the current Year and MonthId rather than from today.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;

                SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);

                // Range covers both ends: count is MaxYear minus MinYear plus one, then reversed
                // so the newest year is first.
                YearList = Enumerable.Range(NepaliDate.MinValue.Year, NepaliDate.MaxValue.Year - NepaliDate.MinValue.Year + 1).OrderByDescending(year => year).ToList();

                NepaliDate = new(Year, MonthId, 1);

                DayOfWeek = NepaliDate.DayOfWeek;

                CalenderItems.Clear();

                // Uses the stored MonthEndDay, so when re-run after navigation the cell count
                // matches the month the navigation set.
                CalenderItems.AddRange(Enumerable.Range(1, MonthEndDay).Select(x => new CalenderItem
                {
                    Date = new NepaliDate(Year, MonthId, x)
                }));

                Months = MonthList.Select(x => new DtoForMonth { MonthID = (short)x, MonthName = new NepaliDate(Year, x, 1).MonthName.ToString() }).ToList();

                // Attendances must be loaded before RefreshAttendancePieData below, which counts
                // from it.
                Attendances = await EmployeeAttendanceClient.GetStaffAttendancesAsync(int.Parse(StaffId)).ConfigureAwait(false);

                // Fills OfficeCalendars with the whole year as a side effect.
                MonthlyCalendars = await MonthlyCalenderAsync().ConfigureAwait(false);

                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

                OfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);

                YearId = await LocalStorageService.GetItemAsync<short>("userYear").ConfigureAwait(false);

                // A null AuthResponse or profile yields false instead of throwing.
                ShowAttendanceDetail = AuthResponse?.TenantOfficesProfile?.ShowAttendanceTime == true;

                // Any exception above lands in the catch, so a failed load shows a toast and
                // leaves the earlier fields as they were.
                RefreshAttendancePieData();
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Runs on success and on failure, so the spinner never stays on.
                ShowSpinner = false;

                // InvokeAsync returns to the renderer's context, needed because
                // ConfigureAwait(false) may have moved the continuation off it.
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Recounts the chart for the shown month only.
        /// </summary>
        private void RefreshAttendancePieData() 
        {
			// Matches on the first seven characters of AttendDate; for Year 2081 and MonthId 4 the
			// key is "2081/04". A row with a shorter AttendDate makes Substring throw. Any status
			// other than these three is counted nowhere.
			int presentCount = Attendances.Where(x => x.AttendDate.Substring(0, 7) == $"{Year}/{MonthId:00}").Count(x => x.Status == AttendanceStatusType.Present);
			int absentCount = Attendances.Where(x => x.AttendDate.Substring(0, 7) == $"{Year}/{MonthId:00}").Count(x => x.Status == AttendanceStatusType.Absent);
			int leaveCount = Attendances.Where(x => x.AttendDate.Substring(0, 7) == $"{Year}/{MonthId:00}").Count(x => x.Status == AttendanceStatusType.Leave);

            PieData = new()
            {
                { "Present", presentCount },
                { "Absent", absentCount },
                { "Leave", leaveCount }
            };

            // A new key marks that the chart data changed even when the counts are equal.
            RefreshAttendancePieDataKey = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Fetches every entry of the shown year by year string, keeps the full list in
        /// OfficeCalendars and returns only the shown month's entries.
        /// </summary>
        private async Task<List<DtoForOfficeCalender>> MonthlyCalenderAsync()
        {
            // Load only current month
            OfficeCalendars = await CalendarClient.OfficeCalenderAsync($"{Year}").ConfigureAwait(false);

            return OfficeCalendars.Where(x => x.MonthId == MonthId).ToList();
        }

        /// <summary>
        /// Steps back one month and rebuilds everything for it.
        /// </summary>
        private async Task PreviousMonthAsync()
        {
            SelectedDate = string.Empty;

            // January wraps to December of the year before: 2081 month 1 becomes 2080 month 12.
            MonthId--;

            if (MonthId == 0)
            {
                Year--;

                MonthId = 12;
            }

            NepaliDate = new(Year, MonthId, 1);

            CalenderItems.Clear();

            CalenderItems.AddRange(Enumerable.Range(1, NepaliDate.MonthEndDay).Select(x => new CalenderItem
            {
                Date = new NepaliDate(Year, MonthId, x)
            }));

            DayOfWeek = NepaliDate.DayOfWeek;

            MonthEndDay = NepaliDate.MonthEndDay;

            MonthName = NepaliDate.MonthName.ToString();

            MonthlyCalendars = await MonthlyCalenderAsync().ConfigureAwait(false);

            RefreshAttendancePieData();
        }

        /// <summary>
        /// Steps forward one month and rebuilds everything for it, stopping at the last month the
        /// library supports.
        /// </summary>
        private async Task NextMonthAsync()
        {
            // Past December of the library's last year no date can be built, so the method does
            // nothing there.
            if (Year == NepaliDate.MaxValue.Year && MonthId == 12)
                return;

            SelectedDate = string.Empty;

            MonthId++;

            // December wraps to January of the next year: 2080 month 12 becomes 2081 month 1.
            if (MonthId > 12)
            {
                Year++;

                MonthId = 1;
            }

            var nepaliDate = new NepaliDate(Year, MonthId, 1);

            CalenderItems.Clear();

            CalenderItems.AddRange(Enumerable.Range(1, nepaliDate.MonthEndDay).Select(x => new CalenderItem
            {
                Date = new NepaliDate(Year, MonthId, x)
            }));

            DayOfWeek = nepaliDate.DayOfWeek;

            MonthEndDay = nepaliDate.MonthEndDay;

            MonthName = nepaliDate.MonthName.ToString();

            MonthlyCalendars = await MonthlyCalenderAsync().ConfigureAwait(false);

            RefreshAttendancePieData();
        }

        /// <summary>
        /// Opens the detail dialog for a clicked day and loads its attendance row, if any.
        /// </summary>
        private async Task SelectDate(MouseEventArgs e, string date)
        {
            // Can't get attendance detail while static action mode is on or date was held in future
            if (NepaliDate.Parse(date) > NepaliDate.Now || ShowStaticActionsOnly)
                return;

            // The parent is told first; the local selection and dialog follow after its handler
            // completes.
            await OnDateSelected.InvokeAsync(date).ConfigureAwait(false);

            SelectedDate = date;

            // Null when no row exists for that day; later steps treat null as nothing punched yet.
            Attendance = Attendances.Where(x => x.AttendDate == date).FirstOrDefault();

            // Set default punch time to current local time
            PunchTime = TimeZoneHelper.GetLocalTimeFromUtc(DateTime.UtcNow);

            ShowAttendanceDetailDialog = true;
        }

        /// <summary>
        /// Closes the dialog whatever the status argument.
        /// </summary>
        private void HandleAttendanceDetailDialog(bool status)
        {
            ShowAttendanceDetailDialog = false;
        }

        /// <summary>
        /// This rebuilds the day cells, the first weekday, the month length, the name, the office
        /// calendar entries and the chart for the current Year and MonthId. The month and year
        /// dropdowns share it.
        /// </summary>
        private async Task ChangeYearMonthAsync()
        {
            NepaliDate = new(Year, MonthId, 1);

            CalenderItems.Clear();

            CalenderItems.AddRange(Enumerable.Range(1, NepaliDate.MonthEndDay).Select(x => new CalenderItem
            {
                Date = new NepaliDate(Year, MonthId, x)
            }));

            DayOfWeek = NepaliDate.DayOfWeek;

            MonthEndDay = NepaliDate.MonthEndDay;

            MonthName = NepaliDate.MonthName.ToString();

            MonthlyCalendars = await MonthlyCalenderAsync().ConfigureAwait(false);

            RefreshAttendancePieData();
        }

        /// <summary>
        /// Sets the year, keeping the current month, then rebuilds.
        /// </summary>
        private async Task OnYearChanged(int year) 
        {
            Year = year;

            await ChangeYearMonthAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Sets the month, keeping the current year, then rebuilds.
        /// </summary>
        private async Task OnMonthChanged(int monthId) 
        {
            MonthId = monthId;

            await ChangeYearMonthAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Dispatches the punch-in button on AttendanceStatus.
        /// </summary>
        private async Task OnPunchInBtnClickedAsync()
        {
            switch (AttendanceStatus)
            {
                case AttendanceStatusType.Absent:
                    OpenAbsentFormDialog();
                    break;
                
                case AttendanceStatusType.Leave:
                    OpenLeaveFormDialog();
                    break;
                
                default:
                    // IF condition to show confirmation
                    // is currently logged in user is the same as selected attendance staff
                    // Then don't show dialog

                    if (AuthResponse?.EmployeeInfo?.StaffId != int.Parse(StaffId))
                    {
                        // Also taken when AuthResponse or its EmployeeInfo is null, because a null
                        // StaffId never equals the parsed id. The confirmation handler then
                        // finishes the punch.
                        ShowConfirmationDialog = true;

                        return;
                    }

                    // Signed-in staff member punching for themselves: no confirmation.
                    await PunchInAsync().ConfigureAwait(false);

                    break;
            }
        }

        /// <summary>
        /// Same-user check as punch in; confirmation is needed when punching out for someone else.
        /// </summary>
        private async Task OnPunchOutBtnClickedAsync()
        {
            if (AuthResponse?.EmployeeInfo?.StaffId != int.Parse(StaffId))
            {
                ShowConfirmationDialog = true;

                return;
            }

            // A null Attendance here fails inside PunchOutAsync and is shown as an error toast.
            await PunchOutAsync(Attendance).ConfigureAwait(false);
        }

        /// <summary>
        /// Creates a present record for SelectedDate with the in time and sends it.
        /// </summary>
        private async Task PunchInAsync()
        {
            try
            {
                // Only the time of day is sent as "HH:mm:ss" in UTC; AttendDate comes from
                // SelectedDate, not from the converted value.
                var attendance = new DtoForStaffAttendance
                {
                    StaffId = Convert.ToInt32(StaffId),
                    OfficeIn = PunchTime.ToUniversalTime().ToString("HH:mm:ss"),     // Punch time is local time
                    AttendDate = SelectedDate,
                    OfficeInChannel = AttendanceChannel.Web,
                    OfficeId = OfficeId,
                    Status = AttendanceStatusType.Present,
                    YearId = YearId
                };

                var response = await EmployeeAttendanceClient.PunchInAsync(attendance).ConfigureAwait(false);

                // A rejected request shows the server message and leaves the dialog open.
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                }
                else
                {
                    ToastService.ShowSuccess("Punch in successfully");

                    // Close attendance detail dialog
                    ShowAttendanceDetailDialog = false;

                    // Refresh update month data
                    await OnInitializedAsync().ConfigureAwait(false);
                }
            }
            catch (HttpRequestException ex)
            {
                // HTTP failures go through the shared handler; anything else shows its own
                // message.
                HandleException.HttpRequestException(ex, ToastService, null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Fills the out time and channel on the given row and sends it; the row must not be null.
        /// </summary>
        private async Task PunchOutAsync(DtoForStaffAttendance attendance)
        {
            try
            {
                // Same UTC time-of-day format as the in time.
                attendance.OfficeOut = PunchTime.ToUniversalTime().ToString("HH:mm:ss"); // Punch time is local time

                attendance.OfficeOutChannel = AttendanceChannel.Web;

                var response = await EmployeeAttendanceClient.PunchOutAsync(attendance).ConfigureAwait(false);

                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                }
                else
                {
                    ToastService.ShowSuccess("Punch out successfully");

                    // Close attendance detail dialog
                    ShowAttendanceDetailDialog = false;

                    // Refresh update month data
                    await OnInitializedAsync().ConfigureAwait(false);
                }
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService, null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Confirmation handler shared by punch in and punch out; false only closes the dialog.
        /// </summary>
        private async Task HandleCofirmationDialogAsync(bool status)
        {
            if (!status)
            {
                ShowConfirmationDialog = false;

                return;
            }

            // Check if we are punching out or punching in
            if (Attendance?.Id > 0)
            {
                // An existing row with a positive Id is punched out; a null Attendance or an Id of
                // zero or less leads to punch in.
                await PunchOutAsync(Attendance).ConfigureAwait(false);
            }
            else
            {
                await PunchInAsync().ConfigureAwait(false);
            }

            // Closed after the call whether it succeeded or not.
            ShowConfirmationDialog = false;
        }

        // Source filter from main source
        private List<DtoForStaffAttendance> FilterAttendanceByYearAndMonth()
        {
            // Same "yyyy/MM" prefix match as the chart counts.
            return Attendances.Where(x => x.AttendDate.Substring(0, 7) == $"{Year}/{MonthId:00}").ToList();
        }

        /// <summary>
        /// Builds the header block, column titles and rows shared by both export formats.
        /// </summary>
        private (string[][] headerDetails, List<string> columns, List<object> data) PrepareExportData()
        {
            // The yearly branch matches the first four characters, so Year 2081 keeps every row
            // whose AttendDate starts with "2081".
            var attendances = IsExportMonthly ? FilterAttendanceByYearAndMonth() : Attendances.Where(x => x.AttendDate.Substring(0, 4) == $"{Year}").ToList();

            // Each inner array is a label and value pair shown above the table.
            var headerDetails = new string[][]
           {
                    new[] { "Staff ID", StaffId },
                    new[] { "Designation", Designation },
                    new[] { "Staff Name", StaffName },

           };

            // Status becomes one letter: Present is P, Absent is A, and every other status is L.
            // In and out times are passed on unchanged.
            var data = attendances.Select(x => new
            {
                Date = x.AttendDate,
                Status = x.Status switch
                {
                    AttendanceStatusType.Present => "P",
                    AttendanceStatusType.Absent => "A",
                    _ => "L"
                },
                InTime = x.OfficeIn,
                OutTime = x.OfficeOut,
                x.Remarks
            }).ToList<object>();

            // Five titles in the same order as the five properties of each row.
            var columns = new List<string>
               {
                "Date", "Status", "In Time", "Out Time", "Remarks"
               };

            return (headerDetails, columns, data);
        }

        /// <summary>
        /// Confirmation handler for PDF export; false only closes the dialog.
        /// </summary>
        private async Task ExportToPdfAsync(bool status)
        {
            if (!status)
            {
                ShowPdfConfirmation = false;

                return;
            }

            var (headerDetails, columns, data) = PrepareExportData();

            // The dialog closes before the export runs.
            ShowPdfConfirmation = false;

            await ExportService.ExportToPdfAsync(columns, data, note: "Note: In and out times may differ when employee have not used the attendance device", headerDetails: headerDetails);
        }

        /// <summary>
        /// Confirmation handler for Excel export; false only closes the dialog.
        /// </summary>
        private async Task ExportToExcelAsync(bool status)
        {
            if (!status)
            {
                ShowExcelConfirmation = false;

                return;
            }
            
            var (headerDetails, columns, data) = PrepareExportData();

            ShowExcelConfirmation = false;

            // The file name carries today's Nepali date.
            await ExportService.ExportToExcelAsync(columns, data, fileName: $"Attendance_Report_{DateTime.Now.ToNepaliDate()}", note: "Note: In and out times may differ when employee have not used the attendance device", headerDetails: headerDetails);
        }

        /// <summary>
        /// Picks a grid row color: a row with Id of zero or less gets the same yellow as leave and
        /// unknown statuses, otherwise Present is blue and Absent purple.
        /// </summary>
        private static string RowColorProvider(DtoForStaffAttendance attendance)
        {
            return attendance.Id switch
            {
                <= 0 => "#f7f7bf",
                _ => attendance.Status switch
                {
                    AttendanceStatusType.Present => "#D6EAF8",
                    AttendanceStatusType.Absent => "#bfaddc",
                    _ => "#f7f7bf"
                }
            };
        }

        private bool DisableExportBtn()
        {
            // True when Attendances is null or empty.
            return Attendances?.Any() != true;
        }

        private void ExportPdfBtnClicked()
        {
            ShowPdfConfirmation = true;
        }

        private void ExportExcelBtnClicked()
        {
            ShowExcelConfirmation = true;
        }

        /// <summary>
        /// Stores the id and resets the dialog button before showing it.
        /// </summary>
        private void OpenDeleteAttendanceConfirmationDialog(int attendanceId)
        {
            AttendanceIdToDelete = attendanceId;

            ShowDeleteConfirmation = true;

            DeleteConfirmationPrimaryBtnText = "Delete";

            DisableDeleteConfirmationPrimaryBtn = false;
        }

        /// <summary>
        /// Confirmation handler for deletion; false only closes the dialog.
        /// </summary>
        private async Task DeleteAttendanceAsync(bool status)
        {
            if (!status)
            {
                ShowDeleteConfirmation = false;

                return;
            }

            try
            {
                // The button is disabled and relabeled during the call to block repeat clicks;
                // finally restores both.
                DisableDeleteConfirmationPrimaryBtn = true;

                DeleteConfirmationPrimaryBtnText = "Deleting...";

                var response = await EmployeeAttendanceClient.DeleteAttendanceAsync(AttendanceIdToDelete).ConfigureAwait(false);

                // On failure the confirmation dialog stays open so the user can retry or cancel.
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                }
                else
                {
                    ToastService.ShowSuccess("Attendance deleted successfully");

                    // Close detail dialog
                    ShowAttendanceDetailDialog = false;

                    // Close confirmation dialog
                    ShowDeleteConfirmation = false;

                    // Refresh calendar and grid
                    await OnInitializedAsync().ConfigureAwait(false);
                }
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService, null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                DeleteConfirmationPrimaryBtnText = "Delete";

                DisableDeleteConfirmationPrimaryBtn = false;
            }
        }

        /// <summary>
        /// Resets the absent form before showing it.
        /// </summary>
        private void OpenAbsentFormDialog()
        {
            ShowAbsentFormDialog = true;

            AbsentFormDialogPrimaryBtnText = "Submit";

            DisableAbsentFormDialogPrimaryBtn = false;

            Remarks = string.Empty;
        }

        /// <summary>
        /// Confirmation handler for the absent form; false only closes it.
        /// </summary>
        private async Task SubmitAbsentRecordAsync(bool status)
        {
            if (!status)
            {
                ShowAbsentFormDialog = false;

                return;
            }

            try
            {
                AbsentFormDialogPrimaryBtnText = "Submitting...";

                DisableAbsentFormDialogPrimaryBtn = true;

                // Absent record has no in or out time; remarks come from the form.
                var attendance = new DtoForStaffAttendance
                {
                    StaffId = Convert.ToInt32(StaffId),
                    AttendDate = SelectedDate,
                    OfficeInChannel = AttendanceChannel.Web,
                    OfficeId = OfficeId,
                    Status = AttendanceStatusType.Absent,
                    YearId = YearId,
                    Remarks = Remarks
                };

                var response = await EmployeeAttendanceClient.SubmitAbsentRecordAsync(attendance).ConfigureAwait(false);

                // On failure both dialogs stay open with the remarks kept.
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                }
                else
                {
                    ToastService.ShowSuccess("Absent record submitted successfully.");

                    // Close absent form dialog
                    ShowAbsentFormDialog = false;

                    // Close attendance detail dialog
                    ShowAttendanceDetailDialog = false;

                    InvokeAsync(StateHasChanged);

                    // Refresh update month data
                    await OnInitializedAsync().ConfigureAwait(false);
                }
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService, null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                AbsentFormDialogPrimaryBtnText = "Submit";
                
                DisableAbsentFormDialogPrimaryBtn = false;
            }
        }

        /// <summary>
        /// Resets the leave form before showing it.
        /// </summary>
        private void OpenLeaveFormDialog()
        {
            ShowLeaveFormDialog = true;

            LeaveFormDialogPrimaryBtnText = "Submit";

            DisableLeaveFormDialogPrimaryBtn = false;

            Remarks = string.Empty;
        }

        /// <summary>
        /// Confirmation handler for the leave form; false only closes it.
        /// </summary>
        private async Task SubmitLeaveRecordAsync(bool status)
        {
            if (!status)
            {
                ShowLeaveFormDialog = false;

                return;
            }

            try
            {
                LeaveFormDialogPrimaryBtnText = "Submitting...";

                DisableLeaveFormDialogPrimaryBtn = true;

                var attendance = new DtoForStaffAttendance
                {
                    StaffId = Convert.ToInt32(StaffId),
                    AttendDate = SelectedDate,
                    OfficeInChannel = AttendanceChannel.Web,
                    OfficeId = OfficeId,
                    Status = AttendanceStatusType.Leave,
                    YearId = YearId,
                    Remarks = Remarks
                };

                // The leave client takes a list, so the single record is wrapped in one.
                var response = await EmployeeAttendanceClient.SubmitLeaveRecordAsync(new List<DtoForStaffAttendance> { attendance }).ConfigureAwait(false);

                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                }
                else
                {
                    ToastService.ShowSuccess("Leave record submitted successfully.");

                    // Close leave form dialog
                    ShowLeaveFormDialog = false;

                    // Close attendance detail dialog
                    ShowAttendanceDetailDialog = false;

                    InvokeAsync(StateHasChanged);

                    // Refresh update month data
                    await OnInitializedAsync().ConfigureAwait(false);
                }
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService, null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Runs after success or failure, so the form can be submitted again.
                LeaveFormDialogPrimaryBtnText = "Submit";

                DisableLeaveFormDialogPrimaryBtn = false;
            }
        }
    }
}
