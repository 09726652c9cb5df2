/*
 * Blazor component that loads one day's student attendance for a chosen level, class, group type
 * and section, lets staff mark students present or absent, submits punch-in and punch-out, and
 * lets admins delete entries. OnInitializedAsync reads the organisation, office and year from
 * local storage and fetches master data. It then runs a cascade: OnLevelChangedAsync picks a
 * class, OnClassChangedAsync picks a group type and section, and RefreshAttendanceDataAsync loads
 * the rows. Each filter control re-enters that cascade at its own step. The shared Attendances
 * list is edited in place by the checkboxes, sent whole by the punch methods, and reloaded after
 * every successful write. BuildRenderTree builds the UI by hand, showing a list on mobile and a
 * grid elsewhere.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using NepDate;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Calendar;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.ListView;
using Allevik.Scoms.Shared.Components.Skeleton;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Students.Components.StudentProfile;
using static Allevik.Scoms.Shared.Services.ActionService;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;
using IAssignmentClient = CYRODEX.Client.Interface.HRM.IAssignmentClient;

namespace Allevik.Scoms.Students.Components.Attendance;

/// <summary>
/// Admins work with every class of the chosen level. Other users see only the classes and sections
/// where they are class teacher, and get no level dropdown.
/// </summary>
public class StudentAttendanceSubmissionComponent : ComponentBase
{
    [Inject] public IMasterDataService MasterDataService { get; set; } = default!;
    [Inject] public ILevelsClient LevelsClient { get; set; } = default!;
    [Inject] public IAssignmentClient AssignmentClient { get; set; } = default!;
    [Inject] public IStudentClassClient StudentClassClient { get; set; } = default!;
    [Inject] public IGroupTypeClient GroupTypeClient { get; set; } = default!;
    [Inject] public IAuthService AuthService { get; set; } = default!;
    [Inject] public IAttendanceClient AttendanceClient { get; set; } = default!;
    [Inject] public IStudentSectionClient StudentSectionClient { get; set; } = default!;
    [Inject] public AuthenticationStateProvider AuthenticationStateProvider { get; set; } = default!;
    [Inject] public IExportService ExportService { get; set; } = default!;
    [Inject] public IJSRuntime JSRuntime { get; set; } = default!;
    [Inject] public StateContainerService ContainerService { get; set; } = default!;
    [Inject] public IToastService ToastService { get; set; } = default!;
    [Inject] public NavigationManager NavigationManager { get; set; } = default!;
    [Inject] public ILocalStorageService LocalStorageService { get; set; } = default!;

    /// <summary>
    /// SubMenuId, ApplicationUrl and MenuUrl are used only to look up the toolbar actions from
    /// MenuService. The two URLs get a leading "/" prepended before the lookup.
    /// </summary>
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; } = default!;
    [Parameter] public string MenuUrl { get; set; } = default!;

    /// <summary>
    /// When false, the menu actions keyed "pdfAction" and "excelAction" are skipped while the
    /// toolbar buttons are built.
    /// </summary>
    [Parameter] public bool ShowExportAction { get; set; } = true;

    /// <summary>
    /// Rows for the selected class, date, group type and section. The checkboxes change each row's
    /// Status directly, and punch-in and punch-out send this whole list. Rows with AttendanceId
    /// &gt; 0 are already saved; rows with 0 or less are not yet submitted.
    /// </summary>
    public List<DtoForAttendance> Attendances { get; set; } = [];
    public List<DtoForStudentClasses> Classes { get; set; } = [];
    /// <summary>
    /// Source of the class dropdown. For admins it is Classes filtered by LevelId; for other users
    /// it is their class-teacher assignments, which OnClassChangedAsync also reads to get the
    /// allowed section ids.
    /// </summary>
    public List<DtoForStudentClasses> FilteredClasses { get; set; } = [];
    /// <summary>
    /// Sections returned for the current class. For non-admins this is narrowed to the sections
    /// where the user is class teacher.
    /// </summary>
    public List<DtoForShiftSection>? ShiftSections { get; set; } = [];
    /// <summary>
    /// Section sent with the daily attendance query. When "All Sections" is ticked this is a
    /// freshly constructed DtoForShiftSection, so its default SectionId is sent.
    /// </summary>
    public DtoForShiftSection? ShiftSection { get; set; }
    public List<DtoForLevels> Levels { get; set; } = [];
    public List<DtoForGroupType> GroupTypes { get; set; } = [];
    /// <summary>
    /// Group types whose ClassID matches the current class; these feed the group type dropdown.
    /// </summary>
    public List<DtoForGroupType> FilteredGroupTypes { get; set; } = [];
    public DtoForOfficeDetail OfficeDetail { get; set; } = default!;
    /// <summary>
    /// Assigned by the component reference capture in BuildAttendanceGrid, so it is set only in the
    /// desktop layout. Search, the column chooser and PrepareExportData all go through it.
    /// </summary>
    public ScomsGridView<DtoForAttendance> AttendanceGridView { get; set; } = default!;
    public DtosForOrgnAuthResponse? AuthResponse { get; set; }

    public short YearId { get; set; }
    public short OfficeId { get; set; }
    public short ClassId { get; set; }
    public short LevelId { get; set; }
    public short GroupTypeId { get; set; }
    /// <summary>
    /// Nepali-calendar date string. It defaults to today at start-up, is passed to the attendance
    /// API, and is parsed with NepaliDate.Parse for comparisons.
    /// </summary>
    public string? SelectedDate { get; set; }
    public string? SearchText { get; set; }
    public bool ShowSpinner { get; set; } = false;
    public bool IsAllSections { get; set; }
    public bool ShowPunchInConfirmation { get; set; } = false;
    public bool ShowPunchOutConfirmation { get; set; } = false;
    public bool ShiftSectionSpinner { get; set; } = false;
    public List<string> UserRoles { get; set; } = [];
    public bool ShowActivityForm { get; set; }
    public int StudentId { get; set; }
    /// <summary>
    /// Toggle state shared by the grid header checkbox and the mobile "Select All" checkbox.
    /// </summary>
    public bool IsSelectAll { get; set; } = false;
    /// <summary>
    /// Row chosen for deletion. OpenAttendanceDeleteConfirmation sets it before the delete dialog
    /// opens, and both the dialog text and DeleteAttendanceAsync read it.
    /// </summary>
    public DtoForAttendance? AttendanceToDelete { get; set; }
    public bool ShowDeleteConfirmation { get; set; }
    /// <summary>
    /// The next six properties drive the confirm buttons of the three dialogs. A write in progress
    /// disables the button and swaps its text, and the finally blocks restore both.
    /// </summary>
    public bool DisablePunchInConfirmationPrimaryBtn { get; set; } = false;
    public bool DisablePunchOutConfirmationPrimaryBtn { get; set; } = false;
    public bool DisableDeleteConfirmationPrimaryBtn { get; set; }
    public string PunchInConfirmationPrimaryBtnText { get; set; } = "Yes";
    public string PunchOutConfirmationPrimaryBtnText { get; set; } = "Yes";
    public string DeleteConfirmationPrimaryBtnText { get; set; } = default!;
    /// <summary>
    /// Role names must match exactly. Either "Orgn Admin" or "School Admin" grants the admin view
    /// of classes, levels and the All Sections option.
    /// </summary>
    public bool IsAdmin => UserRoles.Contains("Orgn Admin") || UserRoles.Contains("School Admin");

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // The spinner replaces the whole filter card and data area in BuildRenderTree until
            // the finally block clears it.
            ShowSpinner = true;
            // The keys "orgnInfo", "officeId", "userYear" and "officeDetails" must already be in
            // local storage. OfficeDetail is dereferenced below for its TypeId.
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo");
            UserRoles = await AuthService.GetRolesFromClaimAsync(AuthenticationStateProvider);
            OfficeId = await LocalStorageService.GetItemAsync<short>("officeId");
            YearId = await LocalStorageService.GetItemAsync<short>("userYear");
            OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails");
            
            // All three tasks are started before any is awaited, so the master-data requests run
            // concurrently. Task.WhenAll then waits for all of them, and reading Result afterwards
            // does not block.
            var levelsTask = MasterDataService.GetLevelsAsync();
            var classesTask = MasterDataService.GetClassesAsync();
            var groupTypesTask = MasterDataService.GetGroupTypesAsync();

            await Task.WhenAll(levelsTask, classesTask, groupTypesTask);

            // Only levels whose TypeId matches the current office's type are offered.
            Levels = levelsTask.Result.Where(x => x.TypeId == OfficeDetail.TypeId).ToList();
            Classes = classesTask.Result;
            GroupTypes = groupTypesTask.Result;
            // Defaults to the first level, or 0 when none match. For non-admins the level value
            // plays no part in which classes are loaded.
            LevelId = Levels.FirstOrDefault()?.LevelId ?? 0;
            // The default date is today in the Nepali calendar, so the first load shows today's
            // attendance.
            SelectedDate = NepaliDate.Now.ToString();
            
            // Starts the level → class → section → attendance cascade, so the page opens with data
            // already loaded for the first available choices.
            await OnLevelChangedAsync(LevelId);
        }
        catch (HttpRequestException ex)
        {
            // Extension on HttpRequestException that reports the failure through the toast
            // service.
            ex.HttpRequestException(ToastService);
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
    /// Date picker callback. A blank value is ignored and the previous date is kept.
    /// </summary>
    private async Task DateSelectedAsync(string date)
    {
        if (string.IsNullOrWhiteSpace(date)) return;

        // Both sides are compared as Nepali dates. Picking tomorrow shows an error, leaves
        // SelectedDate unchanged and does not reload.
        if (NepaliDate.Parse(date) > DateTime.Now.ToNepaliDate())
        {
            ToastService.ShowError("Selected date cannot be greater than today's date.");
            return;
        }
        SelectedDate = date;
        await RefreshAttendanceDataAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Reloads Attendances for the current filters. Every filter change and every successful write
    /// ends up here.
    /// </summary>
    private async Task RefreshAttendanceDataAsync()
    {
        try
        {
            ShowSpinner = true;
            // The query runs only with a positive class and a non-blank date; otherwise the
            // existing rows are kept as they are. The group type id and the section id of
            // ShiftSection are passed through unchanged.
            if (ClassId > 0 && !string.IsNullOrWhiteSpace(SelectedDate))
                Attendances = await AttendanceClient.GetDailyAttendanceAsync(ClassId, SelectedDate, YearId, OfficeId,
                   GroupTypeId, ShiftSection.SectionId).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            ex.HttpRequestException(ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
            // The awaits above use ConfigureAwait(false), so the re-render is requested through
            // InvokeAsync, which runs StateHasChanged on the renderer's dispatcher.
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Level dropdown callback, also called once from OnInitializedAsync. It rebuilds the class
    /// list and moves on to the first class.
    /// </summary>
    private async Task OnLevelChangedAsync(short levelId)
    {
        try
        {
            LevelId = levelId;

            if (IsAdmin)
            {
                FilteredClasses = Classes.Where(x => x.LevelId == LevelId).ToList();
            }
            else
            {
                // Non-admins get the classes assigned to their staff id for the current year,
                // keeping only those where they are class teacher.
                var teacherClasses = await AssignmentClient.GetTeacherAssignedClassAsync(
                        (short)AuthResponse?.EmployeeInfo?.StaffId!, YearId).ConfigureAwait(false);
                FilteredClasses = teacherClasses.Where(x => x.IsClassTeacher).ToList();
            }

            // The first class becomes current. With no class the cascade stops here with an error
            // toast, and any previously loaded rows stay in Attendances.
            ClassId = FilteredClasses.FirstOrDefault()?.ClassId ?? 0;
            if (ClassId > 0)
                await OnClassChangedAsync(ClassId).ConfigureAwait(false);
            else
                ToastService.ShowError("No class found for the selected level.");
        }
        catch (HttpRequestException ex)
        {
            ex.HttpRequestException(ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Class dropdown callback. It resets the group type and section to the first available entries
    /// for the class and then reloads. A class id of 0 does nothing.
    /// </summary>
    private async Task OnClassChangedAsync(short classId)
    {
        try
        {
            ClassId = classId;

            if (ClassId > 0)
            {
                ShowSpinner = true;
                // ShiftSectionSpinner swaps the section dropdown for a skeleton while sections
                // load. The finally block clears both flags, including on the early returns below.
                ShiftSectionSpinner = true;
                FilteredGroupTypes = GroupTypes.Where(x=> x.ClassID == classId).ToList();
                // The first group type of the class becomes current, or 0 when the class has none.
                GroupTypeId = FilteredGroupTypes.FirstOrDefault()?.GroupID ?? 0;
                ShiftSections = await StudentSectionClient.ShiftSectionAsync(ClassId)
                    .ConfigureAwait(false);
                if (!IsAdmin)
                {
                    // Collects the section ids of the current class where the user is class
                    // teacher. If the class or its sections are missing, this leaves sectionIds
                    // null.
                    List<short> sectionIds = FilteredClasses
                        .FirstOrDefault(x => x.ClassId == ClassId)?.ClassSections?
                        .Where(x => x.IsClassTeacher)
                        .Select(x => x.SectionID).ToList()!;

                    // The "== true" test treats a null sectionIds as no match. In that case every
                    // section is dropped, and the "No section found" branch below runs.
                    ShiftSections = ShiftSections.Where(x=> sectionIds?.Contains(x.SectionId) == true).ToList();
                }

                // The first remaining section becomes current, whatever the All Sections checkbox
                // shows.
                ShiftSection = ShiftSections.FirstOrDefault();

                // Without a group type or a section the attendance query is skipped. The rows are
                // cleared so that rows of the previous class are not left on screen.
                if (GroupTypeId <= 0)
                {
                    ToastService.ShowError("No group type found for the selected class.");
                    Attendances?.Clear();
                    return;
                }
                if (ShiftSection is null)
                {
                    ToastService.ShowError("No section found for the selected class.");
                    Attendances?.Clear();
                    return;
                }

                await RefreshAttendanceDataAsync().ConfigureAwait(false);
            }
        }
        catch (HttpRequestException ex)
        {
            ex.HttpRequestException(ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
            ShiftSectionSpinner = false;
        }
    }

    /// <summary>
    /// Toggles the admin-only "All Sections" checkbox. Ticking it swaps in an empty section object
    /// and makes the section dropdown read-only; unticking it restores the first section. Either
    /// way the rows are reloaded.
    /// </summary>
    private async Task OnSectionCheckBoxChangedAsync()
    {
        IsAllSections = !IsAllSections;
        ShiftSection = IsAllSections ? new DtoForShiftSection() : ShiftSections?.FirstOrDefault();

        await RefreshAttendanceDataAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// The selection is stored even when null, but a null selection does not trigger a reload.
    /// </summary>
    private async Task OnSectionChangedAsync(DtoForShiftSection shiftSection)
    {
        this.ShiftSection = shiftSection;
        if (shiftSection is null) return;

        await RefreshAttendanceDataAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Group type dropdown callback. The dropdown is clearable, and whatever id arrives, including
    /// 0, is stored and queried straight away.
    /// </summary>
    private async Task OnGroupTypesChangedAsync(short groupTypeId)
    {
        this.GroupTypeId = groupTypeId;
        await RefreshAttendanceDataAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Close handler of the punch-in dialog. False means the dialog was dismissed, true means the
    /// user confirmed.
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

            // Every row gets the current staff id as InBy, or 0 when no staff id is known. Only
            // Present rows are stamped with the current UTC time as "HH:mm:ss", which
            // FormatAttendanceTime later converts to local time. Absent rows are sent without an
            // in time.
            foreach (var attendance in Attendances)
            {
                attendance.InBy = AuthResponse?.EmployeeInfo?.StaffId ?? 0;

                if (attendance.Status == AttendanceStatusType.Present)
                    attendance.InTime = DateTime.UtcNow.ToString("HH:mm:ss");
            }

            // The whole list goes to the server in one call, including rows that are absent or
            // already saved.
            var response = await AttendanceClient.StudentsInAttendance(Attendances).ConfigureAwait(false);
            if (response.IsSuccess)
            {
                ToastService.ShowSuccess("Punch In Successful");
                // On success the dialog closes and the rows are reloaded, so saved rows now carry
                // their AttendanceId and become read-only. On failure the dialog stays open and
                // shows the server's message.
                ShowPunchInConfirmation = false;
                await RefreshAttendanceDataAsync().ConfigureAwait(false);
            }
            else
                ToastService.ShowError(response.Message);
        }
        catch (HttpRequestException ex)
        {
            ex.HttpRequestException(ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Runs on success, failure and exception, so the confirm button always becomes usable
            // again.
            DisablePunchInConfirmationPrimaryBtn = false;
            PunchInConfirmationPrimaryBtnText = "Yes";
        }
    }

    /// <summary>
    /// Punch-out counterpart of PunchInAsync, using the same dialog close flow.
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

            // Only Present rows get an OutTime, again in UTC "HH:mm:ss". All rows get OutBy.
            foreach (var attendance in Attendances)
            {
                attendance.OutBy = AuthResponse?.EmployeeInfo?.StaffId ?? 0;

                if (attendance.Status == AttendanceStatusType.Present)
                    attendance.OutTime = DateTime.UtcNow.ToString("HH:mm:ss");
            }

            var response = await AttendanceClient.StudentsOutAttendance(Attendances).ConfigureAwait(false);
            if (response.IsSuccess)
            {
                ToastService.ShowSuccess("Punch out successful.");
                ShowPunchOutConfirmation = false;
                await RefreshAttendanceDataAsync().ConfigureAwait(false);
            }
            else
                ToastService.ShowError(response.Message);
        }
        catch (HttpRequestException ex)
        {
            ex.HttpRequestException(ToastService);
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
    /// Because == binds tighter than ??, this returns All(...) whenever the list exists. For
    /// example, with two saved rows and one unsaved row it returns false, so punch-in stays
    /// enabled; an empty list returns true. The right-hand side is reached only when Attendances is
    /// null.
    /// </summary>
    private bool DisablePunchIn() => Attendances?.All(x => x.AttendanceId > 0) ?? Attendances?.Any() == false;

    /// <summary>
    /// Decides whether punch-out has nothing left to do.
    /// </summary>
    private bool DisablePunchOut()
    {
        // True when every row is saved and none is Present, for example all absent; All on an
        // empty list is also true.
        if (Attendances?.All(x => x.AttendanceId > 0 && !x.Status.Equals(AttendanceStatusType.Present)) == true)
        {
            //could happen that user enter the attendance without punch out then all is already punch in and todays date
            return true;
        }

        // Otherwise true only when every saved Present row already has an OutTime. For example,
        // with three saved rows, two of them Present and only one having an OutTime, it returns
        // false.
        return Attendances?.Where(x => x is not null && x.AttendanceId > 0 && x.Status == AttendanceStatusType.Present)
                           .All(x => !string.IsNullOrWhiteSpace(x.OutTime)) == true;

    }

    /// <summary>
    /// Flips IsSelectAll and applies it only to rows that are not yet saved. Saved rows keep the
    /// status they were submitted with.
    /// </summary>
    private void OnSelectAllCheckboxChanged()
    {
        IsSelectAll = !IsSelectAll;
        Attendances.Where(x => x.AttendanceId <= 0)
            .ToList()
            .ForEach(x =>
            {
                x.Status = IsSelectAll ? AttendanceStatusType.Present
                                       : AttendanceStatusType.Absent;
            });

        // Requests a re-render so the row checkboxes pick up the changed statuses.
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Colours a grid row by its saved status. Unsaved rows stay white whatever their Status is, so
    /// the colour shows what has been submitted rather than what is ticked.
    /// </summary>
    private static string RowColorProvider(DtoForAttendance attendance) =>
    attendance switch
    {
        { AttendanceId: > 0, Status: AttendanceStatusType.Present } => "#D6EAF8",
        { AttendanceId: > 0, Status: AttendanceStatusType.Absent } => "#FFEBEB",
        _ => "#FFFFFF"
    };

    /// <summary>
    /// Returns false, meaning enabled, only when the list is non-empty, every row is saved, and
    /// DisablePunchOut finds a Present row still missing its OutTime. Otherwise it returns true.
    /// </summary>
    private bool DisablePunchOutBtn()
    {
        if (!Attendances.Any(x => x.AttendanceId <= 0) && !DisablePunchOut())
        {
            if (Attendances.Any())
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// These two only open the confirmation dialogs; the write happens in the dialogs' OnClose
    /// handlers.
    /// </summary>
    private void OnPunchIn() => ShowPunchInConfirmation = true;

    private void OnPunchOut() => ShowPunchOutConfirmation = true;

    /// <summary>
    /// Takes the headings of the grid's visible columns and its visible rows. When no grid has been
    /// captured, as in the mobile layout, both lists come back empty.
    /// </summary>
    private (List<string> columns, List<object> data) PrepareExportData()
    {
        var columns = AttendanceGridView?.GetVisibleColumns()?.Select(x => x.Heading).ToList() ?? [];
        var data = AttendanceGridView?.GetVisibleData() ?? [];
        return (columns, data);
    }

    private async Task ExportToPdfAsync()
    {
        var (columns, data) = PrepareExportData();
        // The PDF export passes null where the Excel export passes a file name; both use the same
        // report title.
        await ExportService.ExportToPdfAsync(columns, data, null, "Daily Attendance Report")
            .ConfigureAwait(false);
    }

    private async Task ExportToExcelAsync()
    {
        var (columns, data) = PrepareExportData();
        await ExportService.ExportToExcelAsync(columns, data, GetFileName(), null, "Daily Attendance Report")
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Builds the Excel file name from the class name, date, group type, optional section name and
    /// then the date again, joined by underscores. A lookup that finds nothing leaves an empty
    /// segment, for example "__".
    /// </summary>
    private string GetFileName()
    {
        string fileName = $"Student_Attendance_Submission_{Classes?.FirstOrDefault(x => x.ClassId == ClassId)?.ClassName}_{SelectedDate}_{GroupTypes?.FirstOrDefault(x => x.GroupID == GroupTypeId)?.GroupType}";
        if (ShiftSection is not null)
        {
            fileName += $"_{ShiftSection.ShiftSection}";
        }
        fileName += $"_{SelectedDate}";

        return fileName;
    }

    /// <summary>
    /// Export stays disabled until at least one row is loaded.
    /// </summary>
    private bool DisableExportBtn() => Attendances?.Any() != true;

    /// <summary>
    /// BuildRenderTree shows StudentActivityEntryComponent while ShowActivityForm is set, passing
    /// this StudentId; its OnClose callback hides it again.
    /// </summary>
    private void OpenStudentActivityForm(DtoForAttendance attendance)
    {
        ShowActivityForm = true;
        StudentId = attendance.StudentID;
    }

    /// <summary>
    /// Changes only the local row. Nothing reaches the server until punch-in is confirmed.
    /// </summary>
    private void OnAttendanceCheckedChanged(DtoForAttendance attendance, bool isChecked)
    {
        attendance.Status = isChecked ? AttendanceStatusType.Present : AttendanceStatusType.Absent;
    }

    /// <summary>
    /// Resets the delete button text and state on every open, because
    /// DeleteConfirmationPrimaryBtnText starts without a value.
    /// </summary>
    private void OpenAttendanceDeleteConfirmation(DtoForAttendance attendance)
    {
        AttendanceToDelete = attendance;
        ShowDeleteConfirmation = true;
        DeleteConfirmationPrimaryBtnText = "Delete";
        DisableDeleteConfirmationPrimaryBtn = false;
    }

    /// <summary>
    /// Close handler of the delete dialog. On a failed response it shows the message and returns
    /// with the dialog still open; the finally block still re-enables the button.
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
            var response = await AttendanceClient.DeleteAttendanceAsync(AttendanceToDelete!.AttendanceId).ConfigureAwait(false);
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }
            ToastService.ShowSuccess("Attendance deleted successfully");
            ShowDeleteConfirmation = false;
            // After a successful delete the rows are reloaded, so the student appears again as an
            // unsaved row.
            await RefreshAttendanceDataAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            ex.HttpRequestException(ToastService);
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
    /// Maps a status to Bootstrap badge classes. Any status other than Present or Absent gets the
    /// info style.
    /// </summary>
    private static string StatusBadgeClass(AttendanceStatusType status) => status switch
    {
        AttendanceStatusType.Present => "badge bg-primary",
        AttendanceStatusType.Absent => "badge bg-danger",
        _ => "badge bg-info"
    };

    /// <summary>
    /// Blank values and the literal "  :  :" pattern render as empty. Anything else is parsed as a
    /// time, converted from UTC through TimeZoneHelper, and shown in 12-hour form; a local 14:05:09
    /// becomes "2:05:09 PM".
    /// </summary>
    private static string FormatAttendanceTime(string? time) =>
        !string.IsNullOrWhiteSpace(time) && time != "  :  :"
            ? TimeZoneHelper.GetLocalTimeFromUtc(DateTime.Parse(time)).ToString("h:mm:ss tt")
            : "";

    /// <summary>
    /// The render tree uses fixed sequence numbers so that Blazor's diff can match frames between
    /// renders. New frames need numbers not already used in the same builder.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // While loading, only the spinner replaces the filters and data. The dialogs and the
        // activity form below are built in both branches, so an open dialog stays on screen.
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
            builder.AddAttribute(7, "class", "d-flex gap-2 flex-column flex-lg-row mt-auto");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "d-flex gap-2 flex-grow-1 flex-lg-grow-0 flex-column flex-lg-row");
            BuildActionButtons(builder);
            BuildLevelAndClassFilters(builder);
            BuildGroupAndSectionFilters(builder);
            builder.CloseElement();
            BuildDatePicker(builder);
            BuildToolbar(builder);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The device check picks the list or the grid. Only the grid captures
            // AttendanceGridView, which search and export rely on.
            if (ScomsConfig.IsMobileDevice)
                BuildAttendanceList(builder);
            else
                BuildAttendanceGrid(builder);
        }

        BuildPunchInDialog(builder);
        BuildPunchOutDialog(builder);

        if (ShowActivityForm)
        {
            // Sequence numbers 273 to 276 sit outside the ranges used by the dialog builders.
            builder.OpenComponent<StudentActivityEntryComponent>(273);
            builder.AddComponentParameter(274, "ForAttendance", true);
            builder.AddComponentParameter(275, "StudentId", StudentId);
            builder.AddComponentParameter(276, "OnClose", EventCallback.Factory.Create<bool>(this, () => ShowActivityForm = false));
            builder.CloseComponent();
        }

        BuildDeleteDialog(builder);
    }

    /// <summary>
    /// Renders one icon button per menu action for this application, menu and sub-menu.
    /// </summary>
    private void BuildActionButtons(RenderTreeBuilder builder)
    {
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "d-flex gap-1 flex-grow-1 mt-auto");
        foreach (var action in MenuService.GetActions("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId))
        {
            // The "or" pattern tests action.Key against both keys, so both export buttons are
            // hidden when ShowExportAction is false.
            if (!ShowExportAction && action.Key is "pdfAction" or "excelAction")
                continue;

            builder.OpenComponent<ScomsButton>(12);
            builder.AddComponentParameter(13, "ButtonClass", action?.ButtonClass);
            builder.AddComponentParameter(14, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddComponentParameter(15, "Title", action?.Title);
            // Clicks and the disabled state are delegated to the static ActionService helpers,
            // which receive this component together with the action's Function or Method value.
            builder.AddComponentParameter(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleActionClick(this, action?.Function)));
            builder.AddComponentParameter(17, "IsDisabled", DisableBtn(this, action?.Method));
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(19, "i");
                content.AddAttribute(20, "class", action?.Icon);
                content.CloseElement();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// The level dropdown is rendered for admins only. Its change re-runs the whole cascade through
    /// OnLevelChangedAsync.
    /// </summary>
    private void BuildLevelAndClassFilters(RenderTreeBuilder builder)
    {
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "d-flex gap-1 flex-grow-1");
        if (IsAdmin)
        {
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "d-flex gap-1 flex-grow-1 flex-lg-grow-0 align-items-end");
            builder.OpenComponent<ScomsDropdownList<short, DtoForLevels>>(26);
            builder.AddComponentParameter(27, "Label", "Level");
            builder.AddComponentParameter(28, "FloatingLabel", true);
            builder.AddComponentParameter(29, "EnableFilter", true);
            builder.AddComponentParameter(30, "GetItemValue", new Func<DtoForLevels, short>(item => item.LevelId));
            builder.AddComponentParameter(31, "GetItemText", new Func<DtoForLevels, string>(item => item.LevelName));
            builder.AddComponentParameter(32, "SelectedValue", LevelId);
            builder.AddComponentParameter(33, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnLevelChangedAsync));
            builder.AddComponentParameter(34, "Placeholder", "Level");
            builder.AddComponentParameter(35, "DataSource", (IEnumerable<DtoForLevels>)Levels);
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "class", "d-flex gap-1 flex-grow-1 flex-lg-grow-0 align-items-end");
        // The class dropdown is bound to FilteredClasses, so its choices follow the current level
        // for admins and the teaching assignments for other users.
        builder.OpenComponent<ScomsDropdownList<short, DtoForStudentClasses>>(38);
        builder.AddComponentParameter(39, "Label", "Class");
        builder.AddComponentParameter(40, "FloatingLabel", true);
        builder.AddComponentParameter(41, "EnableFilter", true);
        builder.AddComponentParameter(42, "GetItemValue", new Func<DtoForStudentClasses, short>(item => item.ClassId));
        builder.AddComponentParameter(43, "GetItemText", new Func<DtoForStudentClasses, string>(item => item.ClassName));
        builder.AddComponentParameter(44, "SelectedValue", ClassId);
        builder.AddComponentParameter(45, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnClassChangedAsync));
        builder.AddComponentParameter(46, "Placeholder", "Class");
        builder.AddComponentParameter(47, "DataSource", (IEnumerable<DtoForStudentClasses>)FilteredClasses);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildGroupAndSectionFilters(RenderTreeBuilder builder)
    {
        builder.OpenElement(49, "div");
        builder.AddAttribute(50, "class", "d-flex gap-1 align-items-end");

        builder.OpenElement(51, "div");
        builder.AddAttribute(52, "class", "flex-grow-1 flex-lg-grow-0 d-flex");
        // The group type dropdown is clearable, and its choices come from FilteredGroupTypes for
        // the current class.
        builder.OpenComponent<ScomsDropdownList<short, DtoForGroupType>>(53);
        builder.AddComponentParameter(54, "Label", "Group Type");
        builder.AddComponentParameter(55, "FloatingLabel", true);
        builder.AddComponentParameter(56, "EnableFilter", true);
        builder.AddComponentParameter(57, "Clearable", true);
        builder.AddComponentParameter(58, "GetItemValue", new Func<DtoForGroupType, short>(item => item.GroupID));
        builder.AddComponentParameter(59, "GetItemText", new Func<DtoForGroupType, string>(item => item.GroupType));
        builder.AddComponentParameter(60, "SelectedValue", GroupTypeId);
        builder.AddComponentParameter(61, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnGroupTypesChangedAsync));
        builder.AddComponentParameter(62, "Placeholder", "Group Type");
        builder.AddComponentParameter(63, "DataSource", (IEnumerable<DtoForGroupType>)FilteredGroupTypes);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(65, "div");
        builder.AddAttribute(66, "class", "flex-grow-1 flex-lg-grow-0");
        builder.OpenElement(67, "div");
        builder.AddAttribute(68, "class", "flex-grow-1 flex-lg-grow-0");
        // The All Sections checkbox is admin-only; non-admins are limited to the sections where
        // they are class teacher.
        if (IsAdmin)
        {
            builder.OpenElement(69, "div");
            builder.OpenComponent<ScomsCheckbox>(70);
            builder.AddComponentParameter(71, "Label", "All Sections");
            builder.AddComponentParameter(72, "Checked", IsAllSections);
            builder.AddComponentParameter(73, "CheckedChanged", EventCallback.Factory.Create<bool>(this, OnSectionCheckBoxChangedAsync));
            builder.CloseComponent();
            builder.CloseElement();
        }

        // While sections load, a fixed-size skeleton takes the dropdown's place.
        if (ShiftSectionSpinner)
        {
            builder.OpenComponent<ScomsSkeleton>(74);
            builder.AddComponentParameter(75, "Width", "200px");
            builder.AddComponentParameter(76, "Height", "30px");
            builder.CloseComponent();
        }
        else
        {
            // The section DTO itself is the item value, so the change callback hands
            // OnSectionChangedAsync the whole section record. Admins get no label, because the
            // checkbox above sits next to the dropdown.
            builder.OpenComponent<ScomsDropdownList<DtoForShiftSection, DtoForShiftSection>>(77);
            builder.AddComponentParameter(78, "EnableFilter", true);
            builder.AddComponentParameter(79, "ReadOnly", IsAllSections);
            builder.AddComponentParameter(80, "FloatingLabel", !IsAdmin);
            builder.AddComponentParameter(81, "Label", IsAdmin ? "" : "Section");
            builder.AddComponentParameter(82, "GetItemValue", new Func<DtoForShiftSection, DtoForShiftSection>(item => item));
            builder.AddComponentParameter(83, "GetItemText", new Func<DtoForShiftSection, string>(item => item.ShiftSection));
            builder.AddComponentParameter(84, "SelectedValue", ShiftSection);
            builder.AddComponentParameter(85, "SelectedValueChanged", EventCallback.Factory.Create<DtoForShiftSection>(this, OnSectionChangedAsync));
            builder.AddComponentParameter(86, "Placeholder", "Shift/Section");
            builder.AddComponentParameter(87, "DataSource", (IEnumerable<DtoForShiftSection>?)ShiftSections);
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildDatePicker(RenderTreeBuilder builder)
    {
        builder.OpenElement(89, "div");
        builder.AddAttribute(90, "class", "mt-auto");
        builder.OpenComponent<DatePickerComponent>(91);
        // The selected date goes through DateSelectedAsync, which rejects future dates before
        // reloading.
        builder.AddComponentParameter(92, "OnSelect", EventCallback.Factory.Create<string>(this, DateSelectedAsync));
        builder.AddComponentParameter(93, "Width", "200px");
        builder.AddComponentParameter(94, "MobileWidth", "100%");
        builder.AddComponentParameter(95, "SelectedDate", SelectedDate);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildToolbar(RenderTreeBuilder builder)
    {
        builder.OpenElement(97, "div");
        builder.AddAttribute(98, "class", "d-flex gap-1 justify-content-md-end flex-grow-1 align-items-md-end");
        if (!ScomsConfig.IsMobileDevice)
        {
            builder.OpenElement(99, "div");
            builder.AddAttribute(100, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<ScomsTextBox>(101);
            builder.AddComponentParameter(102, "Placeholder", "Search");
            // Each keystroke goes straight to the grid's Search; SearchText only holds the text
            // box value.
            builder.AddComponentParameter(103, "OnInput", EventCallback.Factory.Create<string>(this, text => AttendanceGridView.Search(text)));
            builder.AddComponentParameter(104, "value", SearchText);
            builder.AddComponentParameter(105, "valueChanged", EventCallback.Factory.Create<string>(this, value => SearchText = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(107, "div");
            builder.AddAttribute(108, "class", "mt-md-auto");
            builder.OpenComponent<ScomsButton>(109);
            builder.AddComponentParameter(110, "Title", "Choose Columns");
            builder.AddComponentParameter(111, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AttendanceGridView.ShowColumnSelector()));
            builder.AddAttribute(112, "ChildContent", (RenderFragment)(content =>
                content.AddMarkupContent(113, "<i class=\"fa fa-table-columns\"></i>")));
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            // On mobile a plain Select All checkbox replaces the grid header checkbox. It is
            // read-only while DisablePunchIn is true, that is, with no rows or with every row
            // saved.
            builder.OpenComponent<ScomsCheckbox>(114);
            builder.AddComponentParameter(115, "Label", "Select All");
            builder.AddComponentParameter(116, "Checked", IsSelectAll);
            builder.AddComponentParameter(117, "CheckedChanged", EventCallback.Factory.Create<bool>(this, OnSelectAllCheckboxChanged));
            builder.AddComponentParameter(118, "ReadOnly", DisablePunchIn());
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    private void BuildAttendanceList(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsListViewComponent<DtoForAttendance>>(119);
        builder.AddComponentParameter(120, "Width", "94%");
        builder.AddComponentParameter(121, "DataSource", Attendances);
        builder.AddComponentParameter(122, "CssClass", "mt-1");
        builder.AddComponentParameter(123, "Style", "background-color: whitesmoke");
        builder.AddAttribute(124, "Template", (RenderFragment<DtoForAttendance>)(attendance => item =>
        {
            item.OpenElement(125, "div");
            item.AddAttribute(126, "class", "d-flex align-items-center gap-1");

            item.OpenElement(127, "div");
            item.OpenComponent<ScomsCheckbox>(128);
            item.AddComponentParameter(129, "CheckedChanged", EventCallback.Factory.Create<bool>(this, isChecked => OnAttendanceCheckedChanged(attendance, isChecked)));
            item.AddComponentParameter(130, "Checked", attendance.Status == AttendanceStatusType.Present);
            // A row's checkbox locks once the row is saved, or when punch-in is disabled for the
            // whole list.
            item.AddComponentParameter(131, "ReadOnly", DisablePunchIn() || attendance.AttendanceId > 0);
            item.CloseComponent();
            item.CloseElement();

            item.OpenElement(133, "div");
            item.AddAttribute(134, "class", "flex-grow-1");
            item.OpenElement(135, "p");
            item.OpenElement(136, "span");
            item.AddAttribute(137, "class", StatusBadgeClass(attendance.Status));
            item.AddContent(138, attendance.Status);
            item.CloseElement();
            item.CloseElement();
            item.OpenElement(146, "p");
            item.AddContent(147, attendance?.FirstName);
            item.AddContent(148, " ");
            item.AddContent(149, attendance?.LastName);
            item.AddContent(150, " (Roll No: ");
            item.AddContent(151, attendance?.RollNo);
            item.AddContent(152, ")");
            item.CloseElement();
            item.CloseElement();

            item.OpenElement(154, "div");
            item.OpenComponent<ScomsButton>(155);
            item.AddComponentParameter(156, "ButtonClass", "brand-color p-0 m-0 border-0");
            // Opens the activity entry form for this row's student.
            item.AddComponentParameter(157, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenStudentActivityForm(attendance!)));
            item.AddComponentParameter(158, "Title", "Notes");
            item.AddAttribute(159, "ChildContent", (RenderFragment)(content =>
                content.AddMarkupContent(160, "<i class=\"fa fa-tasks\"></i>")));
            item.CloseComponent();
            item.CloseElement();

            item.CloseElement();
        }));
        builder.CloseComponent();
    }

    private void BuildAttendanceGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsGridView<DtoForAttendance>>(161);
        builder.AddComponentParameter(162, "DataSource", Attendances);
        builder.AddComponentParameter(163, "EnableSorting", true);
        // Each row's background comes from RowColorProvider, based on its saved status.
        builder.AddComponentParameter(165, "SetGridRowColor", new Func<DtoForAttendance, string>(RowColorProvider));
        builder.AddComponentParameter(166, "Height", "70vh");
        builder.AddAttribute(168, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<GridColumns>(169);
            grid.AddAttribute(170, "ChildContent", (RenderFragment)BuildGridColumns);
            grid.CloseComponent();
        }));
        // Captures the grid instance after render so that search, the column chooser and export
        // can reach it.
        builder.AddComponentReferenceCapture(247, reference => AttendanceGridView = (ScomsGridView<DtoForAttendance>)reference);
        builder.CloseComponent();
    }

    private void BuildGridColumns(RenderTreeBuilder columns)
    {
        columns.OpenComponent<GridColumn>(171);
        // This checkbox column is excluded from export and sorting, and its header holds the
        // Select All toggle.
        columns.AddComponentParameter(172, "Exportable", false);
        columns.AddComponentParameter(173, "Sortable", false);
        columns.AddComponentParameter(174, "Field", "StudentID");
        columns.AddAttribute(175, "HeadingTemplate", (RenderFragment)(heading =>
        {
            heading.OpenElement(176, "input");
            heading.AddAttribute(177, "type", "checkbox");
            heading.AddAttribute(178, "checked", IsSelectAll);
            heading.AddAttribute(179, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnSelectAllCheckboxChanged));
            heading.AddAttribute(180, "disabled", DisablePunchIn());
            heading.CloseElement();
            heading.AddMarkupContent(182, "<span> Select All</span>");
        }));
        columns.AddAttribute(183, "Template", (RenderFragment<object>)(context => cell =>
        {
            // Grid templates receive rows as object, so each one is cast back to DtoForAttendance.
            var attendance = (context as DtoForAttendance)!;
            cell.OpenElement(184, "div");
            cell.AddAttribute(185, "class", "d-flex gap-1");
            cell.OpenComponent<ScomsCheckbox>(186);
            cell.AddComponentParameter(187, "CheckedChanged", EventCallback.Factory.Create<bool>(this, isChecked => OnAttendanceCheckedChanged(attendance, isChecked)));
            cell.AddComponentParameter(188, "Checked", attendance.Status == AttendanceStatusType.Present);
            cell.AddComponentParameter(189, "ReadOnly", DisablePunchIn() || attendance.AttendanceId > 0);
            cell.CloseComponent();
            cell.OpenElement(190, "span");
            cell.AddAttribute(191, "class", StatusBadgeClass(attendance.Status));
            cell.AddContent(192, attendance.Status);
            cell.CloseElement();
            cell.CloseElement();
        }));
        columns.CloseComponent();

        columns.OpenComponent<GridColumn>(200);
        columns.AddComponentParameter(201, "Heading", "Student Name");
        columns.AddComponentParameter(202, "Field", "FirstName");
        columns.AddAttribute(203, "Template", (RenderFragment<object>)(context => cell =>
        {
            var attendance = context as DtoForAttendance;
            cell.AddContent(204, attendance?.FirstName + " " + attendance?.LastName);
        }));
        columns.CloseComponent();

        columns.OpenComponent<GridColumn>(206);
        columns.AddComponentParameter(207, "Heading", "Class");
        columns.AddComponentParameter(208, "Field", "ClassName");
        columns.CloseComponent();

        columns.OpenComponent<GridColumn>(210);
        columns.AddComponentParameter(211, "Heading", "Section");
        columns.AddComponentParameter(212, "Field", "SectionName");
        columns.CloseComponent();

        columns.OpenComponent<GridColumn>(214);
        columns.AddComponentParameter(215, "Heading", "Roll No");
        columns.AddComponentParameter(216, "Field", "RollNo");
        columns.CloseComponent();

        // The in and out time columns appear only when the tenant office profile's
        // ShowAttendanceTime flag is set.
        if ((bool)AuthResponse?.TenantOfficesProfile?.ShowAttendanceTime!)
        {
            columns.OpenComponent<GridColumn>(217);
            columns.AddComponentParameter(218, "Heading", "In Time");
            columns.AddComponentParameter(219, "Field", "InTime");
            columns.AddAttribute(220, "Template", (RenderFragment<object>)(context => cell =>
                cell.AddContent(221, FormatAttendanceTime((context as DtoForAttendance)!.InTime))));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(223);
            columns.AddComponentParameter(224, "Heading", "Out Time");
            columns.AddComponentParameter(225, "Field", "OutTime");
            columns.AddAttribute(226, "Template", (RenderFragment<object>)(context => cell =>
                cell.AddContent(227, FormatAttendanceTime((context as DtoForAttendance)!.OutTime))));
            columns.CloseComponent();
        }

        columns.OpenComponent<GridColumn>(228);
        columns.AddComponentParameter(229, "Heading", "Action");
        columns.AddComponentParameter(230, "Exportable", false);
        columns.AddAttribute(231, "Template", (RenderFragment<object>)(context => cell =>
        {
            var attendance = (context as DtoForAttendance)!;
            cell.OpenComponent<ScomsButton>(232);
            cell.AddComponentParameter(233, "ButtonClass", "brand-color p-0 m-0 border-0");
            cell.AddComponentParameter(234, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenStudentActivityForm(attendance)));
            cell.AddComponentParameter(235, "Title", "Notes");
            cell.AddAttribute(236, "ChildContent", (RenderFragment)(content =>
                content.AddMarkupContent(237, "<i class=\"fa fa-tasks\"></i>")));
            cell.CloseComponent();

            // The delete button is offered only when the selected date is today's Nepali date, and
            // AuthorizeView shows it only to the "Orgn Admin" role. Users who are admins only
            // through "School Admin" do not see it.
            if (NepaliDate.Parse(SelectedDate) == NepaliDate.Now)
            {
                cell.OpenComponent<AuthorizeView>(238);
                cell.AddComponentParameter(239, "Roles", "Orgn Admin");
                cell.AddAttribute(240, "ChildContent", (RenderFragment<AuthenticationState>)(auth => authorized =>
                {
                    authorized.OpenComponent<ScomsButton>(241);
                    authorized.AddComponentParameter(242, "ButtonClass", "text-danger p-0 m-0 border-0");
                    authorized.AddComponentParameter(243, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenAttendanceDeleteConfirmation(attendance)));
                    authorized.AddComponentParameter(244, "Title", "Delete");
                    authorized.AddAttribute(245, "ChildContent", (RenderFragment)(content =>
                        content.AddMarkupContent(246, "<i class=\"fa fa-trash\"></i>")));
                    authorized.CloseComponent();
                }));
                cell.CloseComponent();
            }
        }));
        columns.CloseComponent();
    }

    /// <summary>
    /// The dialog calls PunchInAsync with true on confirm and false on dismiss. Its text names the
    /// current class, looked up in the full Classes list.
    /// </summary>
    private void BuildPunchInDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsDialog>(248);
        builder.AddComponentParameter(249, "ShowDialog", ShowPunchInConfirmation);
        builder.AddComponentParameter(250, "PrimaryButtonText", PunchInConfirmationPrimaryBtnText);
        builder.AddComponentParameter(251, "SecondaryButtonText", "No");
        builder.AddComponentParameter(252, "Width", "500px");
        builder.AddComponentParameter(253, "DisablePrimaryButton", DisablePunchInConfirmationPrimaryBtn);
        builder.AddComponentParameter(254, "OnClose", EventCallback.Factory.Create<bool>(this, PunchInAsync));
        builder.AddAttribute(255, "Title", (RenderFragment)(title => title.AddContent(256, "Confirmation")));
        builder.AddAttribute(257, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(258, "p");
            content.AddContent(259, "Are you sure you want to punch in the attendance for Class ");
            content.AddContent(260, Classes.FirstOrDefault(x => x.ClassId == ClassId)?.ClassName);
            content.AddContent(261, "? Please note that once attendance is submitted, it cannot be modified.");
            content.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Punch-out dialog, wired to PunchOutAsync in the same confirm/dismiss way.
    /// </summary>
    private void BuildPunchOutDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsDialog>(263);
        builder.AddComponentParameter(264, "ShowDialog", ShowPunchOutConfirmation);
        builder.AddComponentParameter(265, "PrimaryButtonText", PunchOutConfirmationPrimaryBtnText);
        builder.AddComponentParameter(266, "SecondaryButtonText", "No");
        builder.AddComponentParameter(267, "DisablePrimaryButton", DisablePunchOutConfirmationPrimaryBtn);
        builder.AddComponentParameter(268, "OnClose", EventCallback.Factory.Create<bool>(this, PunchOutAsync));
        builder.AddAttribute(269, "Title", (RenderFragment)(title => title.AddContent(270, "Confirmation")));
        builder.AddAttribute(271, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(272, "<p>Are you sure you want to punch out the attendance?</p>")));
        builder.CloseComponent();
    }

    /// <summary>
    /// The delete dialog names the student held in AttendanceToDelete, and its close handler is
    /// DeleteAttendanceAsync.
    /// </summary>
    private void BuildDeleteDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsDialog>(277);
        builder.AddComponentParameter(278, "ShowDialog", ShowDeleteConfirmation);
        builder.AddComponentParameter(279, "Width", "500px");
        builder.AddComponentParameter(280, "OnClose", EventCallback.Factory.Create<bool>(this, DeleteAttendanceAsync));
        builder.AddComponentParameter(281, "PrimaryButtonText", DeleteConfirmationPrimaryBtnText);
        builder.AddComponentParameter(282, "DisablePrimaryButton", DisableDeleteConfirmationPrimaryBtn);
        builder.AddAttribute(283, "Title", (RenderFragment)(title => title.AddContent(284, "Confirmation")));
        builder.AddAttribute(285, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(286, "p");
            content.AddContent(287, "Are you sure you want to delete this attendance of ");
            content.OpenElement(288, "strong");
            content.AddContent(289, AttendanceToDelete!.FirstName);
            content.AddContent(290, " ");
            content.AddContent(291, AttendanceToDelete!.LastName);
            content.CloseElement();
            content.AddContent(292, " ?");
            content.CloseElement();
        }));
        builder.CloseComponent();
    }
}
