/*
 * Blazor component for entering each student's present days for a chosen class, section and exam
 * type, either typed by hand ("Manual") or fetched for a Nepali date range ("Device").
 * Initialization reads the year and office ids from browser local storage. The head selector then
 * calls OnHandleRefreshButtonAsync, which stores the selection and loads the saved rows through
 * ISchoolAttendanceClient. AttendanceList is the shared working set: the desktop grid binds to it
 * directly, while the mobile list binds to FilteredAttendanceList, a sorted copy rebuilt by
 * SortTypeChanged after each load. Saving goes through a confirmation dialog that stamps ids on
 * every row, posts the whole list and reloads it.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using NepDate;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.ListView;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Radio;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Utilities.Components.Evalutaions;
using System.Linq;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace Allevik.Scoms.Examination.Components.AttendanceEntry
{
    public class SchoolAttendanceComponent : ComponentBase
    {
        [Inject]
        public IExportService ExportService { get; set; }
        [Inject]
        public ISchoolAttendanceClient SchoolAttendanceClient { get; set; }
        [Inject]
        public IToastService ToastService { get; set; }
        [Inject]
        public ILocalStorageService LocalStorageService { get; set; }
        [Inject]
        public IExaminationSetupValidator ExaminationSetupValidator { get; set; }
        /// <summary>
        /// Raised only when a typed present-days value exceeds that row's school days; the row is
        /// passed before its PresentDays is reset to 0.
        /// </summary>
        [Parameter]
        public EventCallback<DtoForSchoolAttendance> OnTextInputChanged { get; set; }
        /// <summary>
        /// When false, menu actions keyed "pdfAction" or "excelAction" are skipped while the
        /// toolbar renders; other actions still show.
        /// </summary>
        [Parameter]
        public bool ShowExportAction { get; set; } = true;
        /// <summary>
        /// ClassId, ExamTypeId and SectionId are not parameters; only OnHandleRefreshButtonAsync
        /// sets them, and they feed the loads, the save and the export file name.
        /// </summary>
        public short ClassId { get; set; }
        public short ExamTypeId { get; set; }
        public short SectionId { get; set; }
        [Parameter]
        public Guid SubMenuId { get; set; }
        [Parameter]
        public string ApplicationUrl { get; set; }
        [Parameter]
        public string MenuUrl { get; set; }
        /// <summary>
        /// Rows for the current selection; null until the first refresh or ClearGrid. It is
        /// replaced on every load and changed in place by the school-days, present-days and save
        /// steps, so render code and DisableUpdateBtn guard it with ?. checks.
        /// </summary>
        public List<DtoForSchoolAttendance> AttendanceList { get; set; }
        /// <summary>
        /// Mobile view of AttendanceList: either the same list object or a sorted copy holding the
        /// same row objects, so edits made through it reach AttendanceList either way.
        /// </summary>
        public List<DtoForSchoolAttendance> FilteredAttendanceList { get; set; }
        /// <summary>
        /// YearId and OfficeId are read once in OnInitializedAsync from the "userYear" and
        /// "officeId" local-storage keys and used by every fetch and the save.
        /// </summary>
        public short YearId { get; set; }
        public short OfficeId { get; set; }
        public bool ShowSpinner { get; set; }
        /// <summary>
        /// True selects manual entry, false device mode. It switches the toolbar controls, makes
        /// the present-days inputs read-only when false, and LoadAttendancesAsync forces it back to
        /// true after every saved-list load.
        /// </summary>
        public bool IsManual { get; set; } = true;
        /// <summary>
        /// Both dates start as today converted to the Nepali calendar and held as strings;
        /// FromDateSelected and ToDateSelected parse them back with NepaliDate.Parse.
        /// </summary>
        public string FromDate { get; set; } = DateTime.Now.ToNepaliDate().ToString();
        public string ToDate { get; set; } = DateTime.Now.ToNepaliDate().ToString();
        /// <summary>
        /// Set by the component reference capture only when the desktop grid renders, so it stays
        /// null on mobile; the search box is likewise desktop-only.
        /// </summary>
        public ScomsGridView<DtoForSchoolAttendance> AttendanceGridView { get; set; }
        /// <summary>
        /// Value typed into the school-days box. It reaches the rows only on Enter or the add
        /// button, after the check against ScomsConfig.SchoolDays.
        /// </summary>
        public short SchoolDays { get; set; }
        public DtoForSubMenus SubMenu { get; set; }
        /// <summary>
        /// These three drive the confirmation dialog: while a submit runs, the primary button is
        /// disabled and reads "Saving...", and the save method's finally block restores both.
        /// </summary>
        public bool ShowUpdateConfirmationDialog { get; set; } = false;
        public bool DisableUpdateConfirmationDialogPrimaryBtn { get; set; } = false;
        public string UpdateConfirmationDialogPrimaryBtnText { get; set; } = "Yes";
        public string ClassName { get; set; }
        public string ExamTypeName { get; set; }
        public string SectionName { get; set; }
        /// <summary>
        /// Set after each refresh by ExaminationSetupValidator. When true, the present-days inputs
        /// are read-only and DisableUpdateBtn returns true.
        /// </summary>
        public bool DisableAttendanceEntry { get; set; } = false;
        /// <summary>
        /// Chosen in the mobile dropdown. Values at or below the enum's default mean no sort, which
        /// makes FilteredAttendanceList the AttendanceList object itself.
        /// </summary>
        public MarksSortType SortType { get; set; }
        /// <summary>
        /// Resolves this page's sub-menu, whose Actions become the toolbar buttons, and reads the
        /// year and office ids. Any exception is toasted and the spinner cleared, so the page still
        /// renders with whatever was read before the failure.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                // Both URL parameters get a leading slash prefixed before the lookup.
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
                YearId = await LocalStorageService.GetItemAsync<short>("userYear").ConfigureAwait(false);
                OfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);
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
        /// <summary>
        /// Head-component refresh handler. From the selection it keeps only the class, section and
        /// exam-type ids and names. It empties the list and renders once, loads the saved rows,
        /// asks the validator whether entry is locked, and renders again.
        /// </summary>
        public async Task OnHandleRefreshButtonAsync(short levelId, short classId, short sectionId, short examTypeId, short yearId, short groupTypeId, string className, string sectionName, string examTypeName, string year, string groupType, List<DtoForStudentClasses> Classes, List<DtoForExamType> ExamTypes, DtoForExamType ExamType)
        {
            try
            {
                ShowSpinner = true;
                ClassId = classId;
                SectionId = sectionId;
                ExamTypeId = examTypeId;
                ClassName = className;
                ExamTypeName = examTypeName;
                SectionName = sectionName;
                // Emptying the list and rendering before the fetch keeps the previous selection's
                // rows off screen while loading.
                AttendanceList = new List<DtoForSchoolAttendance>();
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
                await LoadAttendancesAsync().ConfigureAwait(false);
                // The lock check runs after the load and uses ScomsConfig.UserYear, not the YearId
                // read from local storage. If it throws, the rows stay loaded and
                // DisableAttendanceEntry keeps its previous value.
                DisableAttendanceEntry = await ExaminationSetupValidator.IsEntryDisableAsync(ScomsConfig.UserYear, ClassId, ExamTypeId).ConfigureAwait(false);
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // HTTP failures go to the shared HandleException helper with the toast service;
                // any other exception shows its message.
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // The spinner is cleared and a render is requested on every outcome.
                ShowSpinner = false;
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Called whenever the head selection changes; it swaps in an empty list, and the next
        /// refresh reloads it.
        /// </summary>
        public void ClearGrid()
        {
            AttendanceList = new List<DtoForSchoolAttendance>();
        }
        /// <summary>
        /// Fetches the saved rows for the current year, exam type, class, office and section,
        /// orders them by roll number, rebuilds the mobile view with the current SortType and
        /// returns to manual mode. On error the assignment never happens, so AttendanceList keeps
        /// what it held before the call.
        /// </summary>
        private async Task LoadAttendancesAsync()
        {
            try
            {
                ShowSpinner = true;
                AttendanceList = await SchoolAttendanceClient.GetSchoolAttendanceAsync(YearId, ExamTypeId, ClassId, OfficeId, SectionId).ConfigureAwait(false);
                // Example: roll numbers 3, 1, 2 come back as 1, 2, 3. The grid shows this order,
                // and so does the mobile list while no sort type is chosen.
                AttendanceList = AttendanceList.OrderBy(x => x.RollNo).ToList();
                // Must follow the reassignment above, because the no-sort branch makes
                // FilteredAttendanceList the very list object assigned here.
                SortTypeChanged(SortType);
                IsManual = true;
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
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Opens the dialog with a fresh, enabled "Yes" button; the dialog's OnClose then calls
        /// UpdateSchoolAttendanceConfirmationSubmitAsync.
        /// </summary>
        private void OpenUpdateConfirmationDialog()
        {
            ShowUpdateConfirmationDialog = true;
            DisableUpdateConfirmationDialogPrimaryBtn = false;
            UpdateConfirmationDialogPrimaryBtnText = "Yes";
        }
        /// <summary>
        /// Handles the dialog result: false only hides the dialog. On true, every row gets the
        /// current exam type, class, year and office, and the full list is posted. A failed
        /// response or an exception is toasted and leaves the dialog open so the user can retry.
        /// </summary>
        private async Task UpdateSchoolAttendanceConfirmationSubmitAsync(bool status)
        {
            if (!status)
            {
                ShowUpdateConfirmationDialog = false; ;
                return;
            }
            try
            {
                DisableUpdateConfirmationDialogPrimaryBtn = true;
                UpdateConfirmationDialogPrimaryBtnText = "Saving...";
                // Rows from either load path are stamped here, so device-fetched rows are saved
                // under the selection made in the head component.
                AttendanceList.ForEach(x =>
                {
                    x.ExamTypeId = ExamTypeId;
                    x.ClassId = ClassId;
                    x.AyearId = YearId;
                    x.OfficeId = OfficeId;
                });
                Response response = await SchoolAttendanceClient.SubmitAttendanceAsync(AttendanceList).ConfigureAwait(false);
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }
                ToastService.ShowSuccess("Attendance updated successfully");
                // Reloading after success replaces any device rows with the saved ones and sets
                // IsManual back to true.
                await LoadAttendancesAsync().ConfigureAwait(false);
                // Hidden only after the reload. The dialog closes even if the reload fails,
                // because LoadAttendancesAsync handles its own errors.
                ShowUpdateConfirmationDialog = false;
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
                // Runs on every outcome, including the early return for a failed response, so the
                // primary button is usable again.
                DisableUpdateConfirmationDialogPrimaryBtn = false;
                UpdateConfirmationDialogPrimaryBtnText = "Yes";
            }
        }
        /// <summary>
        /// Copies SchoolDays onto every row, overwriting each row's value. Example with a limit of
        /// 30: entering 32 shows the limit in a toast, resets the box to 0 and changes no row;
        /// entering 26 sets every row's SchoolDays to 26.
        /// </summary>
        private void AddSchoolDaysToAttendances()
        {
            if (!ValidateSchoolDays())
            {
                ToastService.ShowError($"School days cannot be greater than {ScomsConfig.SchoolDays}");
                SchoolDays = 0;
                return;
            }
            foreach (var attendance in AttendanceList)
            {
                attendance.SchoolDays = SchoolDays;
            }
        }

        /// <summary>
        /// Only the Enter key applies the value; other keys just edit the box through its
        /// ValueChanged binding.
        /// </summary>
        private void OnSchoolDaysKeyDown(KeyboardEventArgs e)
        {
            if (e.Key == "Enter")
            {
                AddSchoolDaysToAttendances();
            }
        }
        /// <summary>
        /// Checks only the upper bound from ScomsConfig.SchoolDays; a value equal to it passes.
        /// </summary>
        private bool ValidateSchoolDays()
        {
            return SchoolDays <= ScomsConfig.SchoolDays;
        }
        /// <summary>
        /// Runs on each input in a present-days box and checks the typed value against that row's
        /// school days. Example: with 25 school days, typing 27 shows a toast, hands the row to
        /// OnTextInputChanged if a parent bound it (otherwise waits 10 ms), then sets PresentDays
        /// to 0. Typing 25 or less does nothing here.
        /// </summary>
        private async Task OnPresentDaysInputAsync(short value, DtoForSchoolAttendance attendance)
        {
            if (value > attendance.SchoolDays)
            {
                ToastService.ShowError("The number of present days cannot exceed the number of school days");
                if (OnTextInputChanged.HasDelegate)
                {
                    await OnTextInputChanged.InvokeAsync(attendance).ConfigureAwait(false);
                }
                else
                {
                    await Task.Delay(10).ConfigureAwait(false);
                }
                attendance.PresentDays = 0;
            }
        }
        /// <summary>
        /// Refuses a from date later than the current to date, with a toast, and keeps the old
        /// value. Equal dates are accepted. Both strings are compared as parsed Nepali dates.
        /// </summary>
        private void FromDateSelected(string fromDate)
        {
            if (NepaliDate.Parse(fromDate) > NepaliDate.Parse(ToDate))
            {
                ToastService.ShowError("From date cannot be greater than to date");
                return;
            }
            FromDate = fromDate;
        }
        /// <summary>
        /// Mirror of FromDateSelected: a to date earlier than FromDate is refused and ToDate stays
        /// unchanged.
        /// </summary>
        private void ToDateSelected(string toDate)
        {
            if (NepaliDate.Parse(toDate) < NepaliDate.Parse(FromDate))
            {
                ToastService.ShowError("To date cannot be less than from date");
                return;
            }
            ToDate = toDate;
        }
        /// <summary>
        /// Fetches rows for the chosen date range, which takes the place of the exam type used by
        /// the saved-list fetch, then fills gaps in SchoolDays. It leaves IsManual as it is, does
        /// not order by roll number, and requests no render itself; the Blazor event that invoked
        /// it re-renders once it completes.
        /// </summary>
        private async Task GetAttendanceFromDeviceAsync()
        {
            try
            {
                ShowSpinner = true;
                AttendanceList = await SchoolAttendanceClient.GetSchoolAttendanceAsync(FromDate, ToDate, ClassId, OfficeId, YearId, SectionId).ConfigureAwait(false);
                // Rows with zero or negative school days copy the value of the first row that has
                // a positive one. Example: rows with 0, 24, 0 become 24, 24, 24. If no row is
                // positive, every non-positive row becomes 0.
                AttendanceList.ForEach(x =>
                {
                    if (x.SchoolDays <= 0)
                    {
                        x.SchoolDays = AttendanceList.FirstOrDefault(c => c.SchoolDays > 0)?.SchoolDays ?? 0;
                    }
                });
                SortTypeChanged(SortType);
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
            }
        }
        /// <summary>
        /// True when entry is locked, or when the list exists and no row has PresentDays above 0. A
        /// null list makes the ?. chain null, and "null is false" is false, so the result then
        /// depends only on the lock.
        /// </summary>
        private bool DisableUpdateBtn() => AttendanceList?.Any(x => x.PresentDays > 0) is false
            || DisableAttendanceEntry;
        /// <summary>
        /// Switching to Manual reloads the saved rows. Switching to Device fetches at once with the
        /// current date range, so device data shows before any new dates are picked.
        /// </summary>
        private async Task OnSelectedOptionChangedAsync(bool isManual)
        {
            IsManual = isManual;
            if (IsManual)
            {
                await LoadAttendancesAsync().ConfigureAwait(false);
                return;
            }

            await GetAttendanceFromDeviceAsync().ConfigureAwait(false);
        }
        /// <summary>
        /// Stores both ends of the picker's range; the next device fetch uses them.
        /// </summary>
        private void OnDateRangeChanged(CYRODEXDateRange dateRange)
        {
            FromDate = dateRange.FromDate;
            ToDate = dateRange.ToDate;
        }
        /// <summary>
        /// Gathers what the grid currently shows: the visible column headings and the visible rows.
        /// Either part is null when no grid has been captured, as on mobile, and is passed on as it
        /// is to the export service.
        /// </summary>
        private (List<string> columns, List<object> data) PrepareExportData()
        {
            var columns = AttendanceGridView?.GetVisibleColumns()?
                                .Select(x => x.Heading)
                                .ToList();

            var data = AttendanceGridView?.GetVisibleData();

            return (columns, data);
        }
        private async Task ExportToPdfAsync()
        {
            var (columns, data) = PrepareExportData();
            await ExportService.ExportToPdfAsync(columns, data).ConfigureAwait(false);
        }
        private async Task ExportToExcelAsync()
        {
            var (columns, data) = PrepareExportData();
            await ExportService.ExportToExcelAsync(columns, data, GetFileName()).ConfigureAwait(false);
        }
        /// <summary>
        /// Example: exam type "Final", class "Five" and section id 2 named "A" give
        /// Attendance_Entry_Final_Five_A. With section id 0 the section is left out, and no
        /// extension is added here.
        /// </summary>
        private string GetFileName()
        {
            var filename = "Attendance_Entry_" + ExamTypeName + "_" + ClassName; ;

            if (SectionId > 0)
            {
                filename += "_" + SectionName;
            }

            return filename;
        }
        /// <summary>
        /// Disabled only when the grid reports an empty sorted source; a missing grid or source
        /// yields null, and "null is false" is false, so export stays enabled.
        /// </summary>
        private bool DisableExportBtn() => AttendanceGridView?.SortedDataSource?.Any() is false;
        /// <summary>
        /// Rebuilds FilteredAttendanceList for the mobile list. The first arm is tested first and
        /// maps the default value, and anything below it, to AttendanceList itself. Each named
        /// value gives a new list sorted ascending by that field, and any other value keeps the
        /// current list. Sorting copies the list but not the rows, so mobile edits still land in
        /// AttendanceList.
        /// </summary>
        private void SortTypeChanged(MarksSortType sortType)
        {
            SortType = sortType;
            FilteredAttendanceList = sortType switch
            {
                _ when sortType <= default(MarksSortType)
                => AttendanceList,
                MarksSortType.RollNo
                => AttendanceList.OrderBy(x => x.RollNo).ToList(),
                MarksSortType.StudentId
                => AttendanceList.OrderBy(x => x.StudentId).ToList(),
                MarksSortType.StudentName
                => AttendanceList.OrderBy(x => x.StudentName).ToList(),
                _
                => FilteredAttendanceList,
            };
        }
        /// <summary>
        /// Builds the page: head selector, then a toolbar that shows either the device date range
        /// or the school-days box, search and menu action buttons, then a spinner, a mobile list
        /// with a sort dropdown, or the desktop grid, and last the confirmation dialog. Sequence
        /// numbers are fixed per source position for Blazor's diffing, so new elements need their
        /// own unique numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mt-1");
            builder.OpenComponent<ExaminationHeadComponent>(2);
            builder.AddComponentParameter(3, "ClearableGroupType", true);
            builder.AddComponentParameter(4, "ClassSectionByTeacher", true);
            // Any change in the head selection empties the grid; OnRefresh carries the full
            // selection to OnHandleRefreshButtonAsync.
            builder.AddComponentParameter(5, "OnSelectionChanged", EventCallback.Factory.Create(this, ClearGrid));
            builder.AddComponentParameter(6, "OnRefresh", new Func<short, short, short, short, short, short, string, string, string, string, string, List<DtoForStudentClasses>, List<DtoForExamType>, DtoForExamType, Task>(OnHandleRefreshButtonAsync));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "card");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "card-header py-1 px-2");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "d-flex gap-1 align-items-md-center flex-column flex-md-row");

            builder.OpenElement(14, "div");
            builder.OpenComponent<ScomsRadioGroup<bool>>(15);
            builder.AddComponentParameter(16, "SelectedOption", IsManual);
            builder.AddComponentParameter(17, "SelectedOptionChanged", EventCallback.Factory.Create<bool>(this, OnSelectedOptionChangedAsync));
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(radioBuilder =>
            {
                radioBuilder.OpenComponent<ScomsRadio<bool>>(19);
                radioBuilder.AddComponentParameter(20, "Value", true);
                radioBuilder.AddAttribute(21, "ChildContent", (RenderFragment)(labelBuilder => labelBuilder.AddMarkupContent(22, "Manual")));
                radioBuilder.CloseComponent();
                radioBuilder.OpenComponent<ScomsRadio<bool>>(24);
                radioBuilder.AddComponentParameter(25, "Value", false);
                radioBuilder.AddAttribute(26, "ChildContent", (RenderFragment)(labelBuilder => labelBuilder.AddMarkupContent(27, "Device")));
                radioBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // Device mode shows the date range picker and the fetch button; manual mode shows the
            // school-days controls.
            if (!IsManual)
            {
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "d-flex gap-1");
                builder.OpenComponent<CYRODEXDateRangePicker>(30);
                builder.AddComponentParameter(31, "OnDateRangeChanged", EventCallback.Factory.Create<CYRODEXDateRange>(this, OnDateRangeChanged));
                builder.AddComponentParameter(32, "Width", "400px");
                builder.AddComponentParameter(33, "MobileWidth", "100%");
                builder.AddComponentParameter(34, "FromDate", FromDate);
                builder.AddComponentParameter(35, "ToDate", ToDate);
                builder.CloseComponent();
                builder.OpenComponent<ScomsButton>(37);
                builder.AddComponentParameter(38, "Title", "Get Attendance From Device");
                builder.AddComponentParameter(39, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GetAttendanceFromDeviceAsync));
                builder.AddAttribute(40, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(41, "<i class=\"fa fa-download\"></i>")));
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(42, "div");
                builder.AddAttribute(43, "class", "d-flex gap-1");
                // The school-days box and add button appear only once the list has rows.
                if (AttendanceList?.Any() is true)
                {
                    builder.OpenElement(44, "div");
                    builder.AddAttribute(45, "class", "flex-grow-1 flex-md-grow-0");
                    builder.OpenComponent<ScomsNumericTextBox<short>>(46);
                    builder.AddComponentParameter(47, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnSchoolDaysKeyDown));
                    builder.AddComponentParameter(48, "Placeholder", "School Days");
                    builder.AddComponentParameter(49, "Value", SchoolDays);
                    // ValueChanged only stores the typed value; it reaches the rows on Enter or
                    // the add button.
                    builder.AddComponentParameter(50, "ValueChanged", EventCallback.Factory.Create<short>(this, value => SchoolDays = value));
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.OpenComponent<ScomsButton>(52);
                    builder.AddComponentParameter(53, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddSchoolDaysToAttendances));
                    builder.AddComponentParameter(54, "TooltipPosition", TooltipPosition.Bottom);
                    builder.AddComponentParameter(55, "Title", "Add School Days");
                    builder.AddAttribute(56, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(57, "<i class=\"fa fa-plus\"></i>")));
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }

            builder.AddMarkupContent(58, "<div class=\"mx-auto\"></div>");
            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "d-flex gap-1");
            // The search box is desktop-only because it calls AttendanceGridView, which exists
            // only when the grid renders.
            if (!ScomsConfig.IsMobileDevice)
            {
                builder.OpenElement(61, "div");
                builder.AddAttribute(62, "class", "flex-grow-1 flex-md-grow-0");
                builder.OpenComponent<ScomsTextBox>(63);
                builder.AddComponentParameter(64, "Placeholder", "Search");
                builder.AddComponentParameter(65, "OnInput", EventCallback.Factory.Create<string>(this, new Action<string>(e => AttendanceGridView.Search(e))));
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.OpenElement(66, "div");
            // Toolbar buttons come from the sub-menu's Actions, and none render when there is no
            // sub-menu. Each button's click and disabled state go to ActionService, with this
            // instance and the action's Function or Method value.
            foreach (var action in SubMenu?.Actions ?? [])
            {
                if (!ShowExportAction && (action.Key == "pdfAction" || action.Key == "excelAction"))
                {
                    continue;
                }
                builder.OpenComponent<ScomsButton>(67);
                builder.AddComponentParameter(68, "Title", action?.Title);
                builder.AddComponentParameter(69, "ButtonClass", action?.ButtonClass);
                builder.AddComponentParameter(70, "TooltipPosition", TooltipPosition.Bottom);
                // Each foreach iteration has its own action variable, so every button's lambda
                // keeps its own action.
                builder.AddComponentParameter(71, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                builder.AddComponentParameter(72, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddAttribute(73, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.OpenElement(74, "i");
                    iconBuilder.AddAttribute(75, "class", action?.Icon);
                    iconBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The spinner replaces the data view while loading; otherwise mobile devices get a
            // sortable list and other devices get the grid.
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(76);
                builder.CloseComponent();
            }
            else if (ScomsConfig.IsMobileDevice)
            {
                builder.OpenElement(77, "div");
                builder.AddAttribute(78, "class", "mt-1");
                builder.OpenComponent<ScomsDropdownList<MarksSortType, string>>(79);
                builder.AddComponentParameter(80, "EnableFilter", true);
                builder.AddComponentParameter(81, "Label", "Sort By");
                builder.AddComponentParameter(82, "FloatingLabel", true);
                builder.AddComponentParameter(83, "Clearable", true);
                builder.AddComponentParameter(84, "SelectedValue", SortType);
                builder.AddComponentParameter(85, "SelectedValueChanged", EventCallback.Factory.Create<MarksSortType>(this, SortTypeChanged));
                // The dropdown lists the enum names. Each name is parsed back to its value, and
                // its text comes from EnumHelper.GetDescription.
                builder.AddComponentParameter(86, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(MarksSortType)).ToList());
                builder.AddComponentParameter(87, "GetItemValue", new Func<string, MarksSortType>(item => Enum.Parse<MarksSortType>(item)));
                builder.AddComponentParameter(88, "GetItemText", new Func<string, string>(item => EnumHelper.GetDescription(Enum.Parse<MarksSortType>(item))));
                builder.AddComponentParameter(89, "Placeholder", "Sort By");
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenComponent<ScomsListViewComponent<DtoForSchoolAttendance>>(90);
                builder.AddComponentParameter(91, "Height", "94%");
                builder.AddComponentParameter(92, "DataSource", FilteredAttendanceList);
                builder.AddComponentParameter(93, "CssClass", "mt-1");
                builder.AddComponentParameter(94, "Style", "background-color: whitesmoke");
                builder.AddComponentParameter(95, "Template", (RenderFragment<DtoForSchoolAttendance>)(context => itemBuilder =>
                {
                    itemBuilder.OpenElement(96, "div");
                    itemBuilder.AddAttribute(97, "class", "d-flex align-items-center gap-1");
                    itemBuilder.OpenElement(98, "div");
                    itemBuilder.OpenElement(99, "p");
                    itemBuilder.AddContent(100, context?.StudentName);
                    itemBuilder.AddContent(101, " (Roll No: ");
                    itemBuilder.AddContent(102, context?.RollNo);
                    itemBuilder.AddContent(103, ")");
                    itemBuilder.CloseElement();
                    itemBuilder.OpenElement(105, "div");
                    itemBuilder.AddAttribute(106, "class", "mb-1 d-flex gap-2 align-items-center");
                    itemBuilder.OpenElement(107, "p");
                    itemBuilder.AddMarkupContent(108, "<strong>School Days: </strong>");
                    itemBuilder.AddContent(109, context?.SchoolDays);
                    itemBuilder.CloseElement();
                    itemBuilder.OpenElement(111, "div");
                    itemBuilder.AddAttribute(112, "class", "flex-grow-1");
                    itemBuilder.OpenComponent<ScomsNumericTextBox<short>>(113);
                    itemBuilder.AddComponentParameter(114, "FloatingLabel", true);
                    itemBuilder.AddComponentParameter(115, "Label", "Present Days");
                    // Inputs are read-only in device mode or when entry is locked; the grid column
                    // below uses the same rule.
                    itemBuilder.AddComponentParameter(116, "ReadOnly", !IsManual || DisableAttendanceEntry);
                    // OnInput checks the value against the row's school days, while ValueChanged
                    // writes it into the row.
                    itemBuilder.AddComponentParameter(117, "OnInput", EventCallback.Factory.Create<short>(this, e => OnPresentDaysInputAsync(e, context)));
                    itemBuilder.AddComponentParameter(118, "Value", context.PresentDays);
                    itemBuilder.AddComponentParameter(119, "ValueChanged", EventCallback.Factory.Create<short>(this, value => context.PresentDays = value));
                    itemBuilder.CloseComponent();
                    itemBuilder.CloseElement();
                    itemBuilder.CloseElement();
                    itemBuilder.CloseElement();
                    itemBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<ScomsGridView<DtoForSchoolAttendance>>(120);
                // The grid binds AttendanceList directly, not FilteredAttendanceList, and relies
                // on its own column sorting.
                builder.AddComponentParameter(121, "DataSource", (IEnumerable<DtoForSchoolAttendance>)AttendanceList);
                builder.AddComponentParameter(122, "MaxHeight", "60vh");
                builder.AddComponentParameter(123, "EnableSorting", true);
                builder.AddComponentParameter(124, "EmptyMessage", "No attendance report available");
                builder.AddComponentParameter(125, "EnableHover", true);
                builder.AddAttribute(126, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<GridColumns>(127);
                    gridBuilder.AddAttribute(128, "ChildContent", (RenderFragment)(columnsBuilder =>
                    {
                        columnsBuilder.OpenComponent<GridColumn>(129);
                        columnsBuilder.AddComponentParameter(130, "Heading", "Student Name");
                        columnsBuilder.AddComponentParameter(131, "Field", "StudentName");
                        columnsBuilder.AddComponentParameter(132, "Sortable", true);
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(134);
                        columnsBuilder.AddComponentParameter(135, "Heading", "Section");
                        columnsBuilder.AddComponentParameter(136, "Field", "SectionName");
                        columnsBuilder.AddComponentParameter(137, "Sortable", true);
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(139);
                        columnsBuilder.AddComponentParameter(140, "Heading", "Roll No");
                        columnsBuilder.AddComponentParameter(141, "Field", "RollNo");
                        columnsBuilder.AddComponentParameter(142, "Sortable", true);
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(144);
                        columnsBuilder.AddComponentParameter(145, "Heading", "School Days");
                        columnsBuilder.AddComponentParameter(146, "Field", "SchoolDays");
                        columnsBuilder.AddComponentParameter(147, "Sortable", true);
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(149);
                        columnsBuilder.AddComponentParameter(150, "Heading", "Present Days");
                        columnsBuilder.AddComponentParameter(151, "Field", "PresentDays");
                        columnsBuilder.AddAttribute(152, "Template", (RenderFragment<object>)(context => cellBuilder =>
                        {
                            // The cell context arrives as object and is cast back to the row type.
                            var attendance = context as DtoForSchoolAttendance;
                            cellBuilder.OpenComponent<ScomsNumericTextBox<short>>(153);
                            cellBuilder.AddComponentParameter(154, "ReadOnly", !IsManual || DisableAttendanceEntry);
                            cellBuilder.AddComponentParameter(155, "OnInput", EventCallback.Factory.Create<short>(this, e => OnPresentDaysInputAsync(e, attendance)));
                            cellBuilder.AddComponentParameter(156, "Value", attendance.PresentDays);
                            cellBuilder.AddComponentParameter(157, "ValueChanged", EventCallback.Factory.Create<short>(this, value => attendance.PresentDays = value));
                            cellBuilder.CloseComponent();
                        }));
                        columnsBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }));
                // Sets AttendanceGridView to the grid instance used by search, export and the
                // export-button check.
                builder.AddComponentReferenceCapture(158, value => AttendanceGridView = (ScomsGridView<DtoForSchoolAttendance>)value);
                builder.CloseComponent();
            }

            // The dialog is always in the tree and ShowUpdateConfirmationDialog controls its
            // visibility. OnClose's bool goes to UpdateSchoolAttendanceConfirmationSubmitAsync,
            // where true saves and false hides the dialog.
            builder.OpenComponent<ScomsDialog>(159);
            builder.AddComponentParameter(160, "ShowDialog", ShowUpdateConfirmationDialog);
            builder.AddComponentParameter(161, "PrimaryButtonText", UpdateConfirmationDialogPrimaryBtnText);
            builder.AddComponentParameter(162, "DisablePrimaryButton", DisableUpdateConfirmationDialogPrimaryBtn);
            builder.AddComponentParameter(163, "OnClose", EventCallback.Factory.Create<bool>(this, UpdateSchoolAttendanceConfirmationSubmitAsync));
            builder.AddAttribute(164, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(165, "Confirmation")));
            builder.AddAttribute(166, "ChildContent", (RenderFragment)(bodyBuilder => bodyBuilder.AddMarkupContent(167, "<p>Are you sure you want to update the attendance?</p>")));
            builder.CloseComponent();
        }
    }
}
