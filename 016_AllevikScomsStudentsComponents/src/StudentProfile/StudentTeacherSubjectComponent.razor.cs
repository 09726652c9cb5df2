/*
 * A Blazor component that lists and edits a weekly teacher-subject routine for one class and
 * section, or for one staff member when StaffId is set. On init it fills office and year from
 * config when they are not positive and reads office details from local storage. With
 * ForStudentProfile it loads the schedule straight away; otherwise it loads classes, sections and
 * levels and steps level, then class, then section, each step taking the first match and ending in
 * RefreshTeacherSubjectsAsync. The entry dialog fetches subjects and teachers, builds
 * TeacherSubject and submits it once or once per chosen day. After the first render a
 * DotNetObjectReference is handed to JavaScript drag and drop, which calls back into
 * OnRoutineDroppedAsync to move an assignment to a new day and period.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Students.Components.StudentProfile;

public partial class StudentTeacherSubjectComponent : ComponentBase, IDisposable
{
    #region Base Methods
    /// <summary>
    /// Created on first render and passed to JavaScript so the script can call the JSInvokable
    /// methods below; released in Dispose.
    /// </summary>
    private DotNetObjectReference<StudentTeacherSubjectComponent>? _objectReference;
    [Inject] public IJSRuntime JsRuntime { get; set; } = default!;
    [Inject] public IAssignmentClient AssignmentClient { get; set; } = default!;
    [Inject] public IMasterDataService MasterDataService { get; set; } = default!;
    [Inject] public JsInteropService JsInteropService { get; set; } = default!;
    [Inject] public IClassSubjectService ClassSubjectService { get; set; } = default!;
    [Inject] public Blazored.LocalStorage.ILocalStorageService LocalStorageService { get; set; } = default!;
    [Inject] public CYRODEX.UI.Components.Interface.IToastService ToastService { get; set; } = default!;
    [Inject] public IEmployeeInfoClient EmployeeInfoClient { get; set; } = default!;
    [Parameter] public bool EnableMobileCardView { get; set; }
    [Parameter] public int PageSize { get; set; }
    [Parameter] public bool ShowActions { get; set; } = true;
    [Parameter] public string Height { get; set; } = "65vh";
    [Parameter] public Guid SubMenuId { get; set; } = default;
    [Parameter] public string ApplicationUrl { get; set; } = default!;
    [Parameter] public string MenuUrl { get; set; } = default!;

    /// <summary>
    /// ClassId and SectionId start as parameters, but the level, class and section handlers
    /// overwrite them with the current selection.
    /// </summary>
    [Parameter] public short ClassId { get; set; } = default!;
    [Parameter] public short SectionId { get; set; } = default!;
    [Parameter] public bool ForStudentProfile { get; set; } = default!;
    [Parameter] public int StaffId { get; set; } = default!;
    [Parameter] public short OfficeId { get; set; } = default!;
    [Parameter] public short YearId { get; set; } = default!;
    private bool ShowSpinner { get; set; }
    private DtoForTeacherSubject TeacherSubject { get; set; } = default!;
    /// <summary>
    /// Days picked in the dialog's multi-day picker; when non-empty, submit saves one record per
    /// day instead of the single TeacherSubject.
    /// </summary>
    private List<Days> DayIds { get; set; } = new List<Days>();
    private DtoForSubMenus? SubMenu { get; set; }
    private DtoForOfficeDetail OfficeDetail { get; set; } = default!;
    private List<DtoForLevels> Levels { get; set; } = default!;
    private List<DtoForStudentClasses> Classes { get; set; } = default!;
    private List<DtoForStudentClasses> FilteredClasses { get; set; } = default!;
    private List<DtoForStudentSection> Sections { get; set; } = default!;
    private List<DtoForStudentSection> FilteredSections { get; set; } = default!;
    private List<DtoForClassSubject> Subjects { get; set; } = default!;
    private List<DtoForEmployeeDashboard> Teachers { get; set; } = default!;
    private bool ShowEntryDialog { get; set; }
    private bool DisableEntryDialogPrimaryBtn { get; set; }
    private string EntryDialogPrimaryBtnText { get; set; } = default!;
    private string EntryDialogTitle { get; set; } = default!;
    private short LevelId { get; set; } = default!;
    private bool ShowEntryDialogSpinner { get; set; }
    private DtosForOrgnAuthResponse AuthResponse { get; set; } = default!;
    /// <summary>
    /// Any failure while loading is shown as a toast, and the finally block always clears the page
    /// spinner.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            // Zero or negative parameters fall back to the configured office and user year.
            if (OfficeId <= 0) OfficeId = ScomsConfig.OfficeId;
            if (YearId <= 0) YearId = ScomsConfig.UserYear;
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
            OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
            // In profile mode the schedule is fetched with the incoming ClassId and SectionId,
            // skipping master data and the level cascade.
            if (ForStudentProfile) await RefreshTeacherSubjectsAsync();
            else
            {
                // Setting Days limits GetDayPeriodPairs to one weekday, so the staff view shows
                // only today's column.
                if (ForStudentProfile || StaffId > 0)
                {
                    // The weekday number is shifted by one to fit the Days enum, so weekday 0
                    // becomes (Days)1.
                    Days = (Days)((int)NepDate.NepaliDate.Now.DayOfWeek + 1);
                }
                Classes = await MasterDataService.GetClassesAsync().ConfigureAwait(false);
                Sections = await MasterDataService.GetSectionsAsync().ConfigureAwait(false);
                // Only levels whose TypeId matches the office's type are offered.
                Levels = (await MasterDataService.GetLevelsAsync().ConfigureAwait(false)).Where(x => x.TypeId == OfficeDetail.TypeId).ToList();
                // With no matching level LevelId stays 0, and OnLevelChangedAsync then finds no
                // class and shows its warning.
                LevelId = Levels.FirstOrDefault()?.LevelId ?? default;
                await OnLevelChangedAsync(LevelId).ConfigureAwait(false);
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
            ShowSpinner = false;
        }
    }
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            _objectReference = DotNetObjectReference.Create(this);
            // Dragging is enabled only when the component is neither in profile mode nor showing a
            // single staff member.
            await JsRuntime.InvokeVoidAsync("setRoutineDragDropEnabled", !ForStudentProfile && !(StaffId > 0)).ConfigureAwait(false);
            // Must follow the flag above so the script starts with the right enabled state.
            await JsRuntime.InvokeVoidAsync("initRoutineDragAndDrop", _objectReference).ConfigureAwait(false);
        }
    }
    public void Dispose()
    {
        _objectReference?.Dispose();
    }
    #endregion
    #region Public Methods
    /// <summary>
    /// Public so a parent can reload the grid after outside changes.
    /// </summary>
    public async Task RefreshTeacherSubjectsAsync()
    {
        try
        {
            ShowSpinner = true;
            // Renders once before the request so the spinner is visible while waiting.
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            // With a staff id the staff overload is called with the year and a trailing 0;
            // otherwise the schedule is fetched by class, section, office and year. On an
            // exception TeacherSchedules keeps its previous rows.
            TeacherSchedules = StaffId > 0 ? await AssignmentClient.GetTeacherScheduleAsync((int)YearId, StaffId, 0).ConfigureAwait(false) : await AssignmentClient.GetTeacherScheduleAsync(ClassId, SectionId, OfficeId, YearId).ConfigureAwait(false);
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
    /// dayId and periodId come from the grid cell that was clicked; left at 0 they fall back to the
    /// assignment's own day and period.
    /// </summary>
    private async Task OpenTeacherSubjectEntryDialogAsync(TeacherAssignment teacherAssignment, Days dayId = default, int periodId = 0)
    {
        try
        {
            ShowEntryDialog = true;
            EntryDialogTitle = teacherAssignment.Id > 0 ? "Edit Teacher Subject" : "Add Teacher Subject";
            EntryDialogPrimaryBtnText = teacherAssignment.Id > 0 ? "Update" : "Add";
            DisableEntryDialogPrimaryBtn = false;
            ShowEntryDialogSpinner = true;
            // Days picked in an earlier dialog are not carried into this one.
            DayIds = new List<Days>();
            // Subjects and teachers are requested at the same time; if either fails, WhenAll
            // throws and the catch blocks show the error.
            var subjectsTask = Task.Run(async () => await ClassSubjectService.ClassSubjectsAsync(YearId, ClassId).ConfigureAwait(false));
            var teachersTask = Task.Run(async () => await EmployeeInfoClient.EmployeeInfoesAsync(OfficeId).ConfigureAwait(false));
            await Task.WhenAll(subjectsTask, teachersTask).ConfigureAwait(false);
            var subjects = subjectsTask.Result;
            // Keeps the first entry for each SubjectId so the dropdown lists each subject once.
            Subjects = subjects.DistinctBy(x => x.SubjectId).ToList();
            Teachers = teachersTask.Result;
            // Only employees whose GroupId is 2 are kept for the teacher list.
            Teachers = Teachers.Where(x => x.GroupId == 2).ToList();
            // Class and section come from the current selection, not from the assignment. Opening
            // the cell for day 3 and period 2 on a new assignment gives DayId 3 and PeriodId 2.
            TeacherSubject = new DtoForTeacherSubject
            {
                Id = teacherAssignment?.Id ?? default!,
                SubjectId = (short)(teacherAssignment?.SubjectId ?? default!),
                StaffId = (short)(teacherAssignment?.StaffId ?? default!),
                ClassId = ClassId,
                SectionId = SectionId,
                FromTime = teacherAssignment?.FromTime,
                ToTime = teacherAssignment?.ToTime,
                DayId = dayId > 0 ? (Days)dayId : (Days)teacherAssignment?.DayId!,
                PeriodId = (ClassPeriods)(periodId <= 0 ? teacherAssignment?.PeriodId ?? default! : periodId),
                IsClassTeacher = teacherAssignment?.IsClassTeacher ?? default!,
                ParentCommunication = teacherAssignment?.ParentCommunication ?? default!
            };
            // Missing or unparsable times start the pickers at the current time.
            FromTime = DateTime.TryParse(teacherAssignment?.FromTime, out var fromTime) ? fromTime : DateTime.Now;
            ToTime = DateTime.TryParse(teacherAssignment?.ToTime, out var toTime) ? toTime : DateTime.Now;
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
            ShowEntryDialogSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }
    /// <summary>
    /// A new TeacherAssignment has Id 0, so the dialog opens titled "Add Teacher Subject" with an
    /// "Add" button.
    /// </summary>
    public async Task OnTeacherSubjectAddBtnClickedAsync()
    {
        await OpenTeacherSubjectEntryDialogAsync(new TeacherAssignment()).ConfigureAwait(false);
    }
    private async Task TeacherSubjectEntryDialogSubmitAsync(bool status)
    {
        // A false status means the dialog was cancelled, so it closes without saving.
        if (!status)
        {
            ShowEntryDialog = false;
            return;
        }
        try
        {
            DisableEntryDialogPrimaryBtn = true;
            EntryDialogPrimaryBtnText = "Processing...";
            // Office, year (sent as both YearId and AyearId), class and section are refreshed from
            // component state right before sending.
            TeacherSubject.OfficeId = OfficeId;
            TeacherSubject.YearId = YearId;
            TeacherSubject.AyearId = YearId;
            TeacherSubject.ClassId = ClassId;
            TeacherSubject.SectionId = SectionId;
            // The pickers' values are sent as 12-hour text, so 13:05 becomes "01:05 PM".
            TeacherSubject.FromTime = FromTime.ToString("hh:mm tt");
            TeacherSubject.ToTime = ToTime.ToString("hh:mm tt");
            var tasks = new List<Task>();
            // Each selected day gets its own copy of TeacherSubject with only DayId changed, and
            // all copies are sent at once. An exception from any of them goes to the catch blocks
            // and skips the success message.
            if (DayIds?.Count > 0)
            {
                foreach (var dayId in DayIds)
                {
                    var teacherSubject = new DtoForTeacherSubject()
                    {
                        Id = TeacherSubject?.Id ?? default!,
                        SubjectId = TeacherSubject?.SubjectId ?? default!,
                        StaffId = TeacherSubject?.StaffId ?? default!,
                        ClassId = TeacherSubject.ClassId,
                        SectionId = TeacherSubject.SectionId,
                        FromTime = TeacherSubject?.FromTime,
                        ToTime = TeacherSubject?.ToTime,
                        DayId = (Days)dayId,
                        PeriodId = (ClassPeriods)TeacherSubject?.PeriodId!,
                        IsClassTeacher = TeacherSubject?.IsClassTeacher ?? default!,
                        ParentCommunication = TeacherSubject?.ParentCommunication ?? default!,
                        OfficeId = TeacherSubject.OfficeId,
                        YearId = TeacherSubject.YearId,
                        AyearId = TeacherSubject.AyearId,
                    };
                    tasks.Add(ClassSubjectService.SubmitTeacherSubjectsAsync(teacherSubject));
                }
                await Task.WhenAll(tasks).ConfigureAwait(false);
            }
            else
            {
                // With no days chosen a single record is sent; a failed response shows its message
                // and leaves the dialog open for correction.
                var response = await ClassSubjectService.SubmitTeacherSubjectsAsync(TeacherSubject).ConfigureAwait(false);
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }
            }
            ToastService.ShowSuccess("Daily routine saved successfully.");
            ShowEntryDialog = false;
            // The dialog is closed before the reload, so the grid refreshes behind it.
            await RefreshTeacherSubjectsAsync().ConfigureAwait(false);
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
            // Restores the button label whether the save worked or not, keyed on whether the
            // record already has an Id.
            EntryDialogPrimaryBtnText = TeacherSubject.Id > 0 ? "Update" : "Add";
            DisableEntryDialogPrimaryBtn = false;
        }
    }
    /// <summary>
    /// Keeps only classes of the chosen level and the office's type and selects the first one. With
    /// none, the grid is emptied and a warning shown instead of fetching a schedule.
    /// </summary>
    private async Task OnLevelChangedAsync(short levelId)
    {
        LevelId = levelId;
        FilteredClasses = Classes.Where(x => x.LevelId == levelId && x.TypeId == (int)OfficeDetail.TypeId).ToList();
        ClassId = FilteredClasses.FirstOrDefault()?.ClassId ?? default!;
        if (!(ClassId > 0))
        {
            TeacherSchedules = new List<DtoForTeacherSchedule>();
            ToastService.ShowWarning("No class found for the selected level.");
            return;
        }
        await OnClassChangedAsync(ClassId).ConfigureAwait(false);
    }
    /// <summary>
    /// A class id of 0 stops here and leaves the section list as it was.
    /// </summary>
    private async Task OnClassChangedAsync(short classId)
    {
        ClassId = classId;
        if (!(ClassId > 0))
            return;

        // Selects the first section of the class; with none, the grid is emptied and a warning
        // shown.
        FilteredSections = Sections.Where(x => x.ClassID == classId).ToList();
        SectionId = FilteredSections.FirstOrDefault()?.SectionID ?? default!;
        if (!(SectionId > 0))
        {
            TeacherSchedules = new List<DtoForTeacherSchedule>();
            ToastService.ShowWarning("No section found for the selected class.");
            return;
        }
        await RefreshTeacherSubjectsAsync().ConfigureAwait(false);
    }
    /// <summary>
    /// Choosing a section of 0 changes SectionId but does not reload.
    /// </summary>
    private async Task OnSectionChangedAsync(short sectionId)
    {
        SectionId = sectionId;
        if (!(sectionId > 0))
            return;
        await RefreshTeacherSubjectsAsync().ConfigureAwait(false);
    }
    private bool ShowDeleteConfirmation { get; set; }
    private bool DisableDeleteConfirmationPrimaryBtn { get; set; }
    private string DeleteConfirmationPrimaryBtnText { get; set; } = default!;
    /// <summary>
    /// Stores the row so the confirmation callback knows which record to delete.
    /// </summary>
    private void OpenDeleteConfirmation(TeacherAssignment teacherAssignment)
    {
        TeacherAssignmentToDelete = teacherAssignment;
        ShowDeleteConfirmation = true;
        DeleteConfirmationPrimaryBtnText = "Delete";
        DisableDeleteConfirmationPrimaryBtn = false;
    }
    private TeacherAssignment TeacherAssignmentToDelete { get; set; } = default!;
    /// <summary>
    /// A false status closes the confirmation without deleting.
    /// </summary>
    private async Task DeleteTeacherSubjectAsync(bool status)
    {
        if (!status)
        {
            ShowDeleteConfirmation = false;
            return;
        }
        try
        {
            DisableDeleteConfirmationPrimaryBtn = true;
            DeleteConfirmationPrimaryBtnText = "Processing...";
            // If no row was stored, .Value throws and the general catch shows its message.
            var response = await ClassSubjectService.DeleteTeacherSubjectsAsync((TeacherAssignmentToDelete?.Id)!.Value).ConfigureAwait(false);
            // On a failed response the confirmation stays open so the user can retry or cancel.
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }
            ToastService.ShowSuccess("Daily routine deleted successfully.");
            ShowDeleteConfirmation = false;
            await RefreshTeacherSubjectsAsync().ConfigureAwait(false);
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
            DeleteConfirmationPrimaryBtnText = "Delete";
            DisableDeleteConfirmationPrimaryBtn = false;
        }
    }
    #endregion
    #region Utility Methods
    /// <summary>
    /// Rows shown by the grid; each row holds one list of assignments for each weekday, Sun to Sat.
    /// </summary>
    private IEnumerable<DtoForTeacherSchedule> TeacherSchedules { get; set; } = default!;
    private DateTime FromTime { get; set; }
    private DateTime ToTime { get; set; }
    /// <summary>
    /// 0 means every weekday is shown; any other value limits GetDayPeriodPairs to that day.
    /// </summary>
    private Days Days { get; set; } = default!;
    /// <summary>
    /// Bound to the dialog's day picker; the list is copied so later edits to the picker's sequence
    /// do not change it.
    /// </summary>
    private void OnDayIdsChanged(IEnumerable<Days> days)
    {
        DayIds = days.ToList();
    }
    #endregion
    #region Grid View Methods
    private ScomsGridView<DtoForTeacherSchedule>? TeacherSchedulesGridView { get; set; }
    /// <summary>
    /// Pairs each weekday with that row's list of assignments, in order from Sunday to Saturday.
    /// </summary>
    private List<(Days DayId, List<TeacherAssignment> TeacherAssignments)> GetDayPeriodPairs(DtoForTeacherSchedule teacherSchedule)
    {
        var dayPairs = new List<(Days DayId, List<TeacherAssignment> TeacherAssignments)>()
        {
            (Days.Sunday, teacherSchedule.Sun),
            (Days.Monday, teacherSchedule.Mon),
            (Days.Tuesday, teacherSchedule.Tue),
            (Days.Wednesday, teacherSchedule.Wed),
            (Days.Thursday, teacherSchedule.Thu),
            (Days.Friday, teacherSchedule.Fri),
            (Days.Saturday, teacherSchedule.Sat)
        };
        // With Days set to Monday only the (Monday, Mon) pair is returned; with 0 all seven pairs
        // are.
        return Days > 0 ? dayPairs.Where(x => x.DayId == Days).ToList() : dayPairs;
    }
    #endregion

    #region Drop Drag and Drop events for JsInterop
    private bool ShowDropSpinner { get; set; }

    /// <summary>
    /// Called by the script when a drop cannot be completed; it only clears the spinner and shows
    /// an error.
    /// </summary>
    [JSInvokable]
    public void OnRoutineDropFailed()
    {
        ShowDropSpinner = false;
        ToastService.ShowError("Unable to drop the routine.");
    }
    [JSInvokable]
    public async Task OnRoutineDroppedAsync(int id, int newDay, int newPeriod)
    {
        try
        {
            ShowDropSpinner = true;
            var schedules = TeacherSchedules.SelectMany(GetDayPeriodPairs)
            .SelectMany(x => x.TeacherAssignments);
            // If no assignment has this id, the record is built with Id 0 and zero subject and
            // staff.
            var teacherAssignment = schedules.FirstOrDefault(x => x.Id == id);
            var teacherSubject = new DtoForTeacherSubject()
            {
                Id = teacherAssignment?.Id ?? default!,
                SubjectId = (short)(teacherAssignment?.SubjectId ?? default!),
                StaffId = (short)(teacherAssignment?.StaffId ?? default!),
                ClassId = ClassId,
                SectionId = SectionId,
                FromTime = teacherAssignment?.FromTime,
                ToTime = teacherAssignment?.ToTime,
                DayId = (Days)newDay,
                PeriodId = (ClassPeriods)newPeriod,
                IsClassTeacher = teacherAssignment?.IsClassTeacher ?? default!,
                ParentCommunication = teacherAssignment?.ParentCommunication ?? default!,
                OfficeId = OfficeId,
                YearId = YearId,
                AyearId = YearId,
            };
            var response = await ClassSubjectService.SubmitTeacherSubjectsAsync(teacherSubject).ConfigureAwait(false);
            // On failure the schedule is reloaded from the server so the grid again shows the
            // stored routine.
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                await RefreshTeacherSubjectsAsync().ConfigureAwait(false);
                return;
            }
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Clears the drop spinner and re-renders whether the save succeeded or failed.
            ShowDropSpinner = false;
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }
    #endregion
}
