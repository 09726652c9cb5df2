/*
 * Shows one student's attendance on a Nepali-calendar month grid, with office calendar entries,
 * present/absent/leave counts, punch-in and punch-out, deletion and PDF or Excel export.
 * OnInitializedAsync builds the grid for the current Year and MonthId, then loads attendances, the
 * month's office calendar entries, organisation and office data from local storage, and the pie
 * counts. Month navigation and the year or month selectors rebuild the grid and the counts at
 * once, and refetch the office calendar in the background. SelectDate sets SelectedDate and
 * Attendance, which the punch and delete actions then use. After each successful change,
 * OnInitializedAsync is called again to reload everything.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.Students;
using Microsoft.JSInterop;
using CYRODEX.Shared.Enum;
using NepDate;
using CYRODEX.Shared.Scoms;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Interface;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared;
using Allevik.Scoms.Shared.Services;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Components.Grid;
using CYRODEX.Shared.Dtos.Auth;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.StudentProfile
{
    public partial class StudentCalendar
    {
        [Inject] public IJSRuntime JsRuntime { get; set; }
        [Inject] public IExportService ExportService { get; set; }
        [Inject] public ILocalStorageService LocalStorageService { get; set; }
        [Inject] public IAttendanceClient AttendanceClient { get; set; }
        [Inject] public IOfficeCalendarClient CalendarClient { get; set; }
        [Inject] public IToastService ToastService { get; set; }

        [Parameter] public string ThemeColor { get; set; } = ScomsConfig.ColorPalette.Primary;
        [Parameter] public EventCallback<string> OnDateSelected { get; set; }
        [Parameter] public string StudentId { get; set; }
        [Parameter] public short ClassId { get; set; }
        [Parameter] public Allevik.Scoms.Shared.Dtos.StudentInfoDto PdfStudentInfo { get; set; }
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string ApplicationUrl { get; set; }
        [Parameter] public string MenuUrl { get; set; }
        [Parameter] public string StudentStatus { get; set; }
        [Parameter] public bool ShowStaticActionsOnly { get; set; }
        /// <summary>
        /// Number of rows per page in the list view; defaults to three.
        /// </summary>
        [Parameter] public int ListViewPageSize { get; set; } = 3;

        public List<int> YearList { get; set; }
        /// <summary>
        /// Month numbers 1 to 12, which feed the month selector and the Months name list.
        /// </summary>
        public List<int> MonthList { get; set; } = Enumerable.Range(1, 12).ToList();
        public List<DtoForMonth> Months { get; set; } = new();
        public List<CalenderItem> CalenderItems { get; set; } = new();
        public List<DtoForOfficeCalender> MonthlyCalendars { get; set; }
        public List<DtoForOfficeCalender> OfficeCalendars { get; set; }
        public List<DtoForAttendance> Attendances { get; set; }

        public ScomsGrid<DtoForAttendance> AttendancesGrid { get; set; }
        public DtoForAttendance Attendance { get; set; }

        /// <summary>
        /// These four values start from today's Nepali date, so the first render opens on the
        /// current month; MonthEndDay sizes the first grid in OnInitializedAsync.
        /// </summary>
        public string MonthName { get; set; } = DateTime.Now.ToNepaliDate().MonthName.ToString();
        public int MonthId { get; set; } = DateTime.Now.ToNepaliDate().Month;
        public int Year { get; set; } = DateTime.Now.ToNepaliDate().Year;
        public DayOfWeek DayOfWeek { get; set; }
        public NepaliDate NepaliDate { get; set; }
        public int MonthEndDay { get; set; } = DateTime.Now.ToNepaliDate().MonthEndDay;
        public string SelectedDate { get; set; }
        public DtosForOrgnAuthResponse AuthResponse { get; set; }
        public Dictionary<string, int> PieData { get; set; }

        public short OfficeId { get; set; }
        public short YearId { get; set; }
        public bool ShowSpinner { get; set; } = false;
        public bool ShowAttendanceDetail { get; set; } = false;
        public bool ShowAttendanceDetailDialog { get; set; } = false;

        public bool ShowExcelConfirmation { get; set; } = false;
        public bool ShowPdfConfirmation { get; set; } = false;
        public bool IsExportMonthly { get; set; } = true;
        public DtoForOfficeDetail OfficeDetails { get; set; }
        public DtoForSubMenus SubMenu { get; set; }
        public bool DisablePunchInBtn { get; set; }
        public bool DisablePunchOutBtn { get; set; }
        public int AttendanceIdToDelete { get; set; }
        public bool ShowDeleteConfirmation { get; set; }
        public bool DisableDeleteConfirmationPrimaryBtn { get; set; }
        public string DeleteConfirmationPrimaryBtnText { get; set; }

        /// <summary>
        /// Keys match the PieData keys, so each chart slice can find its colour by label.
        /// </summary>
        public Dictionary<string, string> Colors { get; set; } = new Dictionary<string, string>()
        {
            {"Present", "rgb(52 88 235)"},
            {"Absent", "rgb(108, 1, 138)"},
            {"Leave", "rgb(255, 255, 0)"}
        };

        /// <summary>
        /// Also called again after punch-in, punch-out and delete to reload data, so it rebuilds
        /// the grid from the current Year, MonthId and MonthEndDay rather than from today.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;

                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

                // Years from the library's minimum to its maximum supported year, newest first,
                // for the year selector.
                YearList = Enumerable.Range(NepaliDate.MinValue.Year, NepaliDate.MaxValue.Year - NepaliDate.MinValue.Year + 1).OrderByDescending(year => year).ToList();

                NepaliDate = new NepaliDate(Year, MonthId, 1);
                DayOfWeek = NepaliDate.DayOfWeek;

                CalenderItems.Clear();
                // One cell per day of the month, for example 30 cells when MonthEndDay is 30;
                // DayOfWeek of the first day tells the view where the first cell goes.
                CalenderItems.AddRange(Enumerable.Range(start: 1, MonthEndDay).Select(x => new CalenderItem { Date = new NepaliDate(Year, MonthId, x) }));

                Months = MonthList.Select(x => new DtoForMonth { MonthID = (short)x, MonthName = new NepaliDate(Year, x, 1).MonthName.ToString() }).ToList();

                // int.Parse throws on a null or non-numeric StudentId; the catch below turns that
                // into an error toast.
                Attendances = await AttendanceClient.GetAttendancesAsync(int.Parse(StudentId)).ConfigureAwait(false);
                MonthlyCalendars = await MonthlyCalenderAsync().ConfigureAwait(false);

                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

                OfficeDetails = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);

                // The attendance time detail stays hidden when the organisation info or its
                // profile is missing from local storage.
                ShowAttendanceDetail = AuthResponse?.TenantOfficesProfile?.ShowAttendanceTime ?? false;

                // Office and year ids are read here because PunchInAsync copies them into the new
                // attendance record.
                OfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);

                YearId = await LocalStorageService.GetItemAsync<short>("userYear").ConfigureAwait(false);

                RefreshAttendancePieData();
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                ShowSpinner = false;
                // Continuations after ConfigureAwait(false) may run off the renderer's context, so
                // the re-render is dispatched through InvokeAsync.
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Keeps attendances whose BsDate starts with the shown year and two-digit month; for Year
        /// 2081 and MonthId 4 the key is "2081/04", which matches "2081/04/15".
        /// </summary>
        private List<DtoForAttendance> FilterAttendanceByYearAndMonth()
        {
            return Attendances.Where(x =>
            {
                string dateMonth = x.BsDate.Substring(0, 7);
                return dateMonth == $"{Year}/{MonthId.ToString("00")}";
            }).ToList();
        }

        /// <summary>
        /// Counts present, absent and leave records in the shown month with the same year/month
        /// prefix match, so records of other months never affect the chart.
        /// </summary>
        private void RefreshAttendancePieData()
        {
            int present = Attendances.Where(x => x.BsDate.Substring(0, 7) == $"{Year}/{MonthId:00}").Count(x => x.Status == AttendanceStatusType.Present);
            int absent = Attendances.Where(x => x.BsDate.Substring(0, 7) == $"{Year}/{MonthId:00}").Count(x => x.Status == AttendanceStatusType.Absent);
            int leave = Attendances.Where(x => x.BsDate.Substring(0, 7) == $"{Year}/{MonthId:00}").Count(x => x.Status == AttendanceStatusType.Leave);
            PieData = new Dictionary<string, int>()
            {
                {"Present", present},
                {"Absent", absent},
                {"Leave", leave}
            };
        }

        /// <summary>
        /// Stops at the first month of the earliest supported year, so no NepaliDate outside the
        /// library's range gets built.
        /// </summary>
        private void PreviousMonthAsync()
        {
            if (Year == NepaliDate.MinValue.Year && MonthId == 1)
                return;

            // Clears the selection so no day stays highlighted in the new month.
            SelectedDate = string.Empty;
            MonthId--;
            // Month 0 wraps to month 12 of the previous year, for example 2081/01 becomes 2080/12.
            if (MonthId == 0)
            {
                Year -= 1;
                MonthId = 12;
            }

            NepaliDate = new NepaliDate(Year, MonthId, 1);
            CalenderItems.Clear();
            CalenderItems.AddRange(Enumerable.Range(start: 1, NepaliDate.MonthEndDay).Select(x => new CalenderItem { Date = new NepaliDate(Year, MonthId, x) }));

            DayOfWeek = NepaliDate.DayOfWeek;
            MonthEndDay = NepaliDate.MonthEndDay;
            MonthName = NepaliDate.MonthName.ToString();
            // The grid and the counts update at once; the office calendar fetch runs without
            // awaiting and triggers its own re-render when it finishes.
            RefreshAttendancePieData();
            _ = RefreshMonthlyCalendarsAsync();
        }

        /// <summary>
        /// Catches its own failures and shows a toast, because callers discard the task and would
        /// otherwise never observe an exception.
        /// </summary>
        private async Task RefreshMonthlyCalendarsAsync()
        {
            try
            {
                MonthlyCalendars = await MonthlyCalenderAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }

        /// <summary>
        /// Fetches the whole year's office calendar into OfficeCalendars and returns only the
        /// entries for the shown month.
        /// </summary>
        private async Task<List<DtoForOfficeCalender>> MonthlyCalenderAsync()
        {
            OfficeCalendars = await CalendarClient.OfficeCalenderAsync(Year.ToString()).ConfigureAwait(false);

            return OfficeCalendars.Where(x => x.MonthId == MonthId).ToList();
        }

        private void NextMonthAsync()
        {
            // Stops at month 12 of the latest supported year, mirroring the lower bound in
            // PreviousMonthAsync.
            if (Year == NepaliDate.MaxValue.Year && MonthId == 12)
                return;

            SelectedDate = string.Empty;
            MonthId++;
            // Month 13 wraps to month 1 of the next year, for example 2080/12 becomes 2081/01.
            if (MonthId > 12)
            {
                Year += 1;
                MonthId = 1;
            }

            NepaliDate nepaliDate = new NepaliDate(Year, MonthId, 1);
            CalenderItems.Clear();
            CalenderItems.AddRange(Enumerable.Range(start: 1, nepaliDate.MonthEndDay)
                .Select(x => new CalenderItem { Date = new NepaliDate(Year, MonthId, x) }));

            DayOfWeek = nepaliDate.DayOfWeek;
            MonthEndDay = nepaliDate.MonthEndDay;
            MonthName = nepaliDate.MonthName.ToString();
            RefreshAttendancePieData();
            _ = RefreshMonthlyCalendarsAsync();
        }

        /// <summary>
        /// The date string must be parseable by NepaliDate.Parse and is also compared with BsDate,
        /// so both use the same format.
        /// </summary>
        private async Task SelectDate(MouseEventArgs e, string date)
        {
            // Days after today cannot be selected, so no attendance can be opened for a future
            // date.
            if (NepaliDate.Parse(date) > DateTime.Now.ToNepaliDate())
                return;

            if (ShowStaticActionsOnly)
                return;

            // The parent is notified before local state changes, and in static-actions mode it is
            // not notified at all.
            await OnDateSelected.InvokeAsync(date).ConfigureAwait(false);
            SelectedDate = date;
            // Attendance is null when no record exists for that date; the dialog opens either way.
            this.Attendance = Attendances.Where(x => x.BsDate == date).FirstOrDefault();
            ShowAttendanceDetailDialog = true;
        }

        /// <summary>
        /// Closes the dialog whatever status it receives.
        /// </summary>
        private void HandleAttendanceDetailDialog(bool status)
        {
            ShowAttendanceDetailDialog = false;
        }


        /// <summary>
        /// Shared rebuild for the year and month selectors; it has no range guard because both
        /// values come from YearList and MonthList.
        /// </summary>
        private void ChangeYearMonth()
        {
            NepaliDate = new NepaliDate(Year, MonthId, 1);
            CalenderItems.Clear();
            CalenderItems.AddRange(Enumerable.Range(start: 1, NepaliDate.MonthEndDay)
                .Select(x => new CalenderItem { Date = new NepaliDate(Year, MonthId, x) }));

            DayOfWeek = NepaliDate.DayOfWeek;
            MonthEndDay = NepaliDate.MonthEndDay;
            MonthName = NepaliDate.MonthName.ToString();
            RefreshAttendancePieData();
            _ = RefreshMonthlyCalendarsAsync();
        }

        private void OnYearChanged(int year)
        {
            Year = year;
            ChangeYearMonth();
        }

        private void OnMonthChanged(int monthId)
        {
            MonthId = monthId;
            ChangeYearMonth();
        }

        /// <summary>
        /// Saves one Present record for SelectedDate, so SelectDate must have run first.
        /// </summary>
        private async Task PunchInAsync()
        {
            try
            {
                DisablePunchInBtn = true;
                List<DtoForAttendance> attendanceList = new()
                {
                    new DtoForAttendance
                    {
                        // Convert.ToInt32 throws on a non-numeric StudentId; the general catch
                        // reports it. The in time is UTC in 24-hour form, and InBy falls back to 0
                        // when no staff info is stored.
                        StudentID = Convert.ToInt32(StudentId),
                        InTime = DateTime.UtcNow.ToString("HH:mm:ss"),
                        InBy = AuthResponse?.EmployeeInfo?.StaffId??0,
                        Status = AttendanceStatusType.Present,
                        BsDate = SelectedDate,
                        OfficeId = OfficeId,
                        YearId = YearId,
                        ClassId = ClassId,
                        Remarks = "Present"
                    }
                };

                CYRODEX.Shared.Dtos.Response.Response response = await AttendanceClient.StudentsInAttendance(attendanceList).ConfigureAwait(false);

                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message, true);
                    return;
                }

                ToastService.ShowSuccess("Punch in successfully");
                this.ShowAttendanceDetailDialog = false;
                // Reloads attendances, calendar and counts so the new record shows in the grid and
                // the chart.
                await OnInitializedAsync().ConfigureAwait(false);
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
                // Runs after success, failure and the early return alike, so the button is always
                // enabled again.
                DisablePunchInBtn = false;
            }
        }

        /// <summary>
        /// Writes OutTime and OutBy onto the passed object itself, so those values remain on it
        /// even when the request fails.
        /// </summary>
        private async Task PunchOutAsync(DtoForAttendance attendance)
        {
            try
            {
                DisablePunchOutBtn = true;
                attendance.OutTime = DateTime.UtcNow.ToString("HH:mm:ss");
                attendance.OutBy = AuthResponse?.EmployeeInfo?.StaffId??0;
                List<DtoForAttendance> attendanceList = new()
                {
                    attendance
                };

                CYRODEX.Shared.Dtos.Response.Response response = await AttendanceClient.StudentsOutAttendance(attendanceList).ConfigureAwait(false);

                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message, true);
                    return;
                }

                ToastService.ShowSuccess("Punch out successfully");
                this.ShowAttendanceDetailDialog = false;
                await OnInitializedAsync().ConfigureAwait(false);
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
                DisablePunchOutBtn = false;
            }
        }

        /// <summary>
        /// Any record with a non-positive AttendanceId gets the pale yellow also used for leave and
        /// any status other than Present or Absent.
        /// </summary>
        private static string RowColorProvider(DtoForAttendance attendance)
        {
            return attendance.AttendanceId <= 0 ? "#f7f7bf" : attendance.Status switch
            {
                AttendanceStatusType.Present => "#D6EAF8",
                AttendanceStatusType.Absent => "#bfaddc",
                _ => "#f7f7bf"
            };
        }

        /// <summary>
        /// Monthly export uses the shown month; yearly export keeps records whose first four BsDate
        /// characters equal Year, such as "2081".
        /// </summary>
        private (string[][], List<string> columns, List<object> data) PrepareExportData()
        {
            var filteredData = IsExportMonthly
                ? FilterAttendanceByYearAndMonth()
                : Attendances.Where(x => x.BsDate.Substring(0, 4) == $"{Year}").ToList();

            // Each header value is null when PdfStudentInfo is null, and the pair is exported with
            // an empty value.
            var headerDetails = new string[][]
            {
                new[] { "Student ID", PdfStudentInfo?.Id.ToString() },
                new[] { "Section", PdfStudentInfo?.SectionName },
                new[] { "Name", PdfStudentInfo?.StudentName },
                new[] { "Roll No.", PdfStudentInfo?.RollNo.ToString() },
                new[] { "Class", PdfStudentInfo?.ClassName }
            };
            // Each status becomes one letter: Present is P, Absent is A and every other status is
            // L. Property order matches the columns list below.
            var data = filteredData.Select(x => new
            {
                x.BsDate,
                Status = x.Status switch
                {
                    AttendanceStatusType.Present => "P",
                    AttendanceStatusType.Absent => "A",
                    _ => "L"
                },
                x.InTime,
                x.OutTime,
                x.Remarks
            }).ToList<object>();
            List<string> columns = ["Date", "Status", "In Time", "Out Time", "Remarks"];

            return new(headerDetails, columns, data);

        }

        /// <summary>
        /// A false status means the user cancelled, so the dialog only closes.
        /// </summary>
        private async Task ExportToPdfAsync(bool status)
        {
            if (!status)
            {
                ShowPdfConfirmation = false;
                return;
            }

            var (headerDetails, columns, data) = PrepareExportData();

            // The dialog closes before the export is awaited, so it does not stay open while the
            // file is produced.
            ShowPdfConfirmation = false;

            await ExportService.ExportToPdfAsync(
                columns,
                data,
                note:"Note: In and out times may differ when students have not used the attendance device",
                headerDetails: headerDetails);
        }

        private async Task ExportToExcelAsync(bool status)
        {
            if (!status)
            {
                ShowExcelConfirmation = false;
                return;
            }

            var (headerDetails, columns, data) = PrepareExportData();

            ShowExcelConfirmation = false;

            // The file name carries today's Nepali date, not the exported month or year.
            await ExportService.ExportToExcelAsync(
                columns,
                data,
                $"Attendance_Report_{DateTime.Now.ToNepaliDate()}",
                null,
                "Note: In and out times may differ when students have not used the attendance device",
                headerDetails);
        }

        /// <summary>
        /// Checks all loaded attendances, not just the shown month, so the buttons stay enabled for
        /// a month with no records; null covers the time before loading finishes.
        /// </summary>
        private bool DisableExportBtn()
        {
            return Attendances is null || !Attendances.Any();
        }

        private void OpenPdfConfirmation()
        {
            ShowPdfConfirmation = true;
        }

        private void OpenExcelConfirmation()
        {
            ShowExcelConfirmation = true;
        }

        /// <summary>
        /// True only when StudentStatus is exactly "D".
        /// </summary>
        private bool DisablePunchBtnForDropout()
        {
            return StudentStatus == "D";
        }

        /// <summary>
        /// Resets the button text and enabled state, which a previous delete may have left changed.
        /// </summary>
        private void OpenDeleteAttendanceConfirmationDialog(int attendanceId)
        {
            AttendanceIdToDelete = attendanceId;
            ShowDeleteConfirmation = true;
            DeleteConfirmationPrimaryBtnText = "Delete";
            DisableDeleteConfirmationPrimaryBtn = false;
        }

        /// <summary>
        /// A false status cancels and only closes the confirmation.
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
                DisableDeleteConfirmationPrimaryBtn = true;
                DeleteConfirmationPrimaryBtnText = "Deleting...";

                // Deletes the id saved by OpenDeleteAttendanceConfirmationDialog, so that method
                // must have run first.
                CYRODEX.Shared.Dtos.Response.Response response = await AttendanceClient.DeleteAttendanceAsync(AttendanceIdToDelete).ConfigureAwait(false);

                if (!response.IsSuccess)
                {
                    // On failure both dialogs stay open, and the finally block restores the button
                    // so the user can retry.
                    ToastService.ShowError(response.Message, true);

                    return;
                }

                ToastService.ShowSuccess("Attendance deleted successfully");

                this.ShowAttendanceDetailDialog = false;
                ShowDeleteConfirmation = false;
                // Reloads so the removed record vanishes from the grid, the counts and the
                // exports.
                await OnInitializedAsync().ConfigureAwait(false);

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
                DeleteConfirmationPrimaryBtnText = "Delete";
                DisableDeleteConfirmationPrimaryBtn = false;
            }
        }
    }
}
