/*
 * Lists, filters, adds and edits terminal lesson plans, and exports the listed plans. The grid's
 * filter object drives every reload through RefreshLessonPlansAsync, and search, paging and a
 * successful save all return to it. The entry panel opens through OpenTerminalPlanEntryPanelAsync.
 * It loads the plan and its class list first, and only then the sections, groups, subjects and
 * exam types that depend on the chosen class. Admins pick from cached lists filtered locally,
 * while other users get assignment data fetched for their own staff id, so IsAdmin splits almost
 * every loading step.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;

using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.RichEditor;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Documentation;
using Allevik.Scoms.Shared.Services;

using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Dtos.Students.Academic;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.Scoms;

using Blazored.LocalStorage;

namespace Allevik.Scoms.Documentation.Components.LessonPlans;

public partial class TerminalLessonPlansComponent : ComponentBase
{
    [Inject] public IPreviewer Previewer { get; set; } = default!;
    [Inject] public IAuthService AuthService { get; set; } = default!;
    [Inject] public AuthenticationStateProvider AuthenticationStateProvider { get; set; } = default!;
    [Inject] public IExportService ExportService { get; set; } = default!;
    [Inject] public IAssignmentClient AssignmentClient { get; set; } = default!;
    [Inject] public IExamTypeService ExamTypeService { get; set; } = default!;
    [Inject] public IEmployeeInfoClient EmployeeInfoClient { get; set; } = default!;
    [Inject] public DebounceService DebounceService { get; set; } = default!;
    [Inject] public IClassSubjectService SubjectService { get; set; } = default!;
    [Inject] public ILocalStorageService LocalStorageService { get; set; } = default!;
    [Inject] public IMasterDataService MasterDataService { get; set; } = default!;
    [Inject] public JsInteropService JsInteropService { get; set; } = default!;
    [Inject] public IJSRuntime JsRuntime { get; set; } = default!;
    [Inject] public ILessonPlanClient LessonPlanClient { get; set; } = default!;
    [Inject] public IToastService ToastService { get; set; } = default!;
    [Inject] public IAssignmentClient HrmAssignmentClient { get; set; } = default!;

    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; } = string.Empty;
    [Parameter] public string MenuUrl { get; set; } = string.Empty;

    // States
    private DtoForTerminalLessonPlan TerminalLessonPlan { get; set; } = default!;
    /// <summary>
    /// Holds the current page of plans returned for TerminalLessonPlanFilter, and is replaced as a
    /// whole on each refresh.
    /// </summary>
    private IEnumerable<DtoForTerminalLessonPlan> TerminalLessonPlans { get; set; } = [];
    private bool ShowSpinner { get; set; } = true;
    private bool ShowEntryPanel { get; set; }
    private string EntryPanelTitle { get; set; } = string.Empty;
    private DtoForSubMenus SubMenu { get; set; } = default!;
    private bool ShowPanelSpinner { get; set; }
    private TerminalLessonPlanFilter TerminalLessonPlanFilter { get; set; } = default!;
    private List<DtoForStudentClasses> Classes { get; set; } = default!;
    private List<DtoForStudentSection> Sections { get; set; } = default!;
    private List<DtoForGroupType> GroupTypes { get; set; } = default!;
    private DtosForOrgnAuthResponse AuthResponse { get; set; } = default!;

    /// <summary>
    /// Form* lists feed the entry panel's dropdowns, Grid* lists feed the grid filter, and Classes,
    /// Sections and GroupTypes are the full cached lists that admin paths filter in memory.
    /// </summary>
    private List<DtoForStudentClasses> FormClasses { get; set; } = default!;
    private List<DtoForStudentSection> FormSections { get; set; } = default!;
    private List<DtoForGroupType> FormGroupTypes { get; set; } = default!;
    private List<DtoForClassSubject> FormSubjects { get; set; } = default!;
    private List<DtoForExamType> FormExamTypes { get; set; } = default!;
    private DtoForOfficeDetail OfficeDetail { get; set; } = default!;
    private bool ShowSubjectSpinner { get; set; }
    private List<DtoForEmployeeDashboard> Employees { get; set; } = default!;
    private bool ShowExportSpinner { get; set; }
    /// <summary>
    /// Tab ids for the entry panel's wizard; the panel always reopens on LessonTabId.
    /// </summary>
    const string LessonTabId = "LessonTabId";
    const string ProjectWorkTabId = "ProjectWorkTabId";
    const string ExperimentTabId = "ExperimentTabId";
    const string LessonPlanDetailId = "LessonPlanDetailId";

    private List<DtoForStudentClasses> GridClasses { get; set; } = default!;
    private List<DtoForStudentSection> GridSections { get; set; } = default!;
    private List<DtoForGroupType> GridGroupTypes { get; set; } = default!;
    private List<DtoForClassSubject> GridSubjects { get; set; } = default!;
    private List<DtoForExamType> GridExamTypes { get; set; } = default!;

    private List<string> UserRoles { get; set; } = default!;
    private bool ShowGridFilterSpinner { get; set; }
    private bool ShowFormFilterSpinner { get; set; }

    /// <summary>
    /// True when the user holds either the IQAC/QA in-charge role or the exam controller role,
    /// compared by their enum descriptions; it switches between locally filtered lists and
    /// teacher-assignment calls.
    /// </summary>
    private bool IsAdmin => UserRoles.Contains(RolesOfUser.IQACQAincharge.GetDescription()) || UserRoles.Contains(RolesOfUser.ExamController.GetDescription());
    /// <summary>
    /// Falls back to 0 when there is no auth response or employee info, so new plans and audit
    /// fields then carry staff id 0.
    /// </summary>
    private int TeacherId => AuthResponse?.EmployeeInfo?.StaffId ?? 0;
    private bool ShowDeleteConfirmation { get; set; }
    private bool DisableDeleteConfirmationPrimaryBtn { get; set; }
    private string DeleteConfirmationPrimaryBtnText { get; set; } = "Delete";
    private DtoForTerminalLessonPlan LessonPlanToDelete { get; set; } = default!;
    private ScomsRichEditor ProjectWorkRichEditorRef { get; set; } = default!;
    private ScomsRichEditor ExperimentRichEditorRef { get; set; } = default!;
    private bool ShowDetailsDialog { get; set; }
    private DtoForTerminalLessonPlan LessonPlanDetails { get; set; } = default!;
    private bool PrevButtonDisabled { get; set; }
    private bool NextButtonDisabled { get; set; }
    private string NextButtonText { get; set; } = string.Empty;

    private bool DisableLessonTab { get; set; }
    private bool DisableProjectWorkTab { get; set; }
    private bool DisableExperimentTab { get; set; }

    /// <summary>
    /// When true, a plan also needs a section and a group, both to load the panel's lists and to
    /// enable saving.
    /// </summary>
    public bool EnableSectionGroupsSelection { get; set; }

    /// <summary>
    /// Reloads the grid for the current filter, showing the component-level spinner before the grid
    /// view exists and the grid's own spinner after that.
    /// </summary>
    private async Task RefreshLessonPlansAsync()
    {
        try
        {
            if (TerminalLessonPlansGridView is null)
                ShowSpinner = true;
            else
                TerminalLessonPlansGridView.ShowSpinner = true;

            // The filter carries the page number, search text and dropdown choices, so every
            // caller changes the filter first and then calls this.
            TerminalLessonPlans = await LessonPlanClient.GetTerminalLessonPlansAsync(TerminalLessonPlanFilter).ConfigureAwait(false);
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
            if (TerminalLessonPlansGridView is null)
                ShowSpinner = false;
            else
                TerminalLessonPlansGridView.ShowSpinner = false;

            // InvokeAsync is needed because ConfigureAwait(false) may resume off the renderer's
            // context, and StateHasChanged must run on it.
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }


    // Add/Edit Panel
    private async Task AddBtnClickedAsync()
    {
        await OpenTerminalPlanEntryPanelAsync(new DtoForTerminalLessonPlan()).ConfigureAwait(false);
    }

    /// <summary>
    /// Resets the wizard, then loads the plan and its lists in two concurrent rounds, since
    /// sections, subjects and exam types can only be chosen once the plan's class is known. Any
    /// failure shows a toast and still clears the panel spinner.
    /// </summary>
    private async Task OpenTerminalPlanEntryPanelAsync(DtoForTerminalLessonPlan terminalLessonPlan)
    {
        try
        {
            ShowEntryPanel = true;
            ShowPanelSpinner = true;

            // Each open starts on the lesson tab with the later tabs locked and Prev disabled,
            // whatever state the last session left.
            _activeTabId = LessonTabId;
            DisableLessonTab = false;
            DisableProjectWorkTab = true;
            DisableExperimentTab = true;

            PrevButtonDisabled = true;
            NextButtonText = "Next";

            // An Id above zero marks a saved plan, which is fetched again from the server instead
            // of edited from the grid row.
            EntryPanelTitle = terminalLessonPlan.Id > 0 ? "Edit Terminal Lesson Plan" : "Add Terminal Lesson Plan";
            List<Task> tasks = [];
            Task<List<DtoForStudentClasses>>? formClassTask = null;
            Task<List<DtoForEmployeeDashboard>>? employeeTask = null;
            Task<DtoForTerminalLessonPlan>? terminalLessonPlanTask = null;

            // Admins take classes from the cached list matching the office's type and need the
            // employee list as well; teachers only see classes assigned to them for the user year.
            if (IsAdmin)
                FormClasses = Classes.Where(x => x.TypeId == (int)OfficeDetail.TypeId).ToList();
            else
            {
                formClassTask = HrmAssignmentClient.GetTeacherAssignedClassAsync((short)TeacherId, ScomsConfig.UserYear);
                tasks.Add(formClassTask);
            }

            if (IsAdmin)
            {
                employeeTask = EmployeeInfoClient.EmployeeInfoesAsync(ScomsConfig.OfficeId, (short)JobStatus.Continue);
                tasks.Add(employeeTask);
            }

            if (terminalLessonPlan.Id > 0)
            {
                terminalLessonPlanTask = LessonPlanClient.GetTerminalLessonPlanAsync(terminalLessonPlan.Id);
                tasks.Add(terminalLessonPlanTask);
            }
            else
            {
                // A new plan is seeded from the grid filter, so a user who filtered to class 5 and
                // one subject opens the panel with those already chosen.
                TerminalLessonPlan = new DtoForTerminalLessonPlan()
                {
                    TeacherId = TeacherId,
                    OfficeId = ScomsConfig.OfficeId,
                    CreatedBy = TeacherId,
                    LastUpdatedBy = TeacherId,
                    ClassId = TerminalLessonPlanFilter.ClassId,
                    SectionId = TerminalLessonPlanFilter.SectionId,
                    GroupId = TerminalLessonPlanFilter.GroupId,
                    ExamTypeId = TerminalLessonPlanFilter.ExamTypeId,
                    SubjectId = TerminalLessonPlanFilter.SubjectId
                };
            }

            // Each queued call runs at once; after WhenAll completes, reading Result does not
            // block.
            await Task.WhenAll(tasks).ConfigureAwait(false);
            if (formClassTask is not null) FormClasses = formClassTask.Result;
            if (terminalLessonPlanTask is not null) TerminalLessonPlan = terminalLessonPlanTask.Result;
            if (employeeTask is not null) Employees = employeeTask.Result;

            // With no class yet (ClassId 0, as in a fresh plan with an unfiltered grid), the
            // dependent lists are left as they were.
            if (TerminalLessonPlan.ClassId > 0)
            {
                tasks.Clear();
                Task<List<DtoForStudentSection>>? formSectionsTask = null;

                // Section and group lists load only when section/group selection is on. Group
                // types always come from the cached list, and sections come from cache for admins
                // or from the teacher's assignments.
                if (EnableSectionGroupsSelection)
                {
                    if (IsAdmin)
                        FormSections = Sections.Where(x => x.ClassID == TerminalLessonPlan.ClassId).ToList();
                    else
                    {
                        formSectionsTask = HrmAssignmentClient.GetTeacherAssignedSectionAsync((short)TeacherId, ScomsConfig.UserYear, (short)TerminalLessonPlan.ClassId);
                        tasks.Add(formSectionsTask);
                    }

                    FormGroupTypes = GroupTypes.Where(x => x.ClassID == TerminalLessonPlan.ClassId).ToList();
                }

                Task<List<DtoForClassSubject>>? formSubjectsTask = LoadSubjectsAsync(TerminalLessonPlan!.ClassId);
                tasks.Add(formSubjectsTask);

                // The selected class's LevelId in FormClasses decides which exam types are
                // offered; a class not in FormClasses gets none.
                var levelId = FormClasses?.FirstOrDefault(x => x.ClassId == TerminalLessonPlan!.ClassId)?.LevelId;
                Task<List<DtoForExamType>>? formExamTypesTask = levelId is null ? null : ExamTypeService.GetAllExamTypesAsync((short)levelId);
                if (formExamTypesTask is not null)
                    tasks.Add(formExamTypesTask);

                // This second round waits for sections, subjects and exam types together, so the
                // awaits below only unwrap finished tasks.
                await Task.WhenAll(tasks);

                if (formSectionsTask is not null)
                    FormSections = await formSectionsTask;

                FormSubjects = await formSubjectsTask;
                // With no matching level, the exam type list is set empty instead of keeping the
                // previous class's types.
                FormExamTypes = formExamTypesTask is not null ? await formExamTypesTask : [];
            }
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
            ShowPanelSpinner = false;
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Admins get every subject of the class for the year and office. Teachers get all their own
    /// subjects across classes, cut down to this class. For example, a teacher with subjects in
    /// classes 5 and 6 asked for class 5 gets only the class 5 entries.
    /// </summary>
    private async Task<List<DtoForClassSubject>> LoadSubjectsAsync(int classId)
    {
        if (IsAdmin)
        {
            return await SubjectService.ClassWiseSubjectAsync((short)classId, ScomsConfig.UserYear, ScomsConfig.OfficeId).ConfigureAwait(false);
        }
        var teacherSubjects = await EmployeeInfoClient.GetTeacherSubjectsAsync((short)TeacherId, ScomsConfig.OfficeId, ScomsConfig.UserYear).ConfigureAwait(false);
        return teacherSubjects.Select(x => new DtoForClassSubject() { SubjectId = x.SubjectId, SubjectName = x.SubjectName, ClassId = x.ClassId }).Where(x => x.ClassId == classId).ToList();
    }


    private bool DisablePrimaryBtn()
    {
        // Saving stays disabled until a lesson text, class, subject, estimated period and exam
        // type are all set (section and group too when enabled), and while a save or panel load is
        // running. A lifted comparison on a null plan yields false, so a null plan is caught only
        // by the lesson check. For example, lesson "Algebra" with class 3 and subject 0 stays
        // disabled.
        return string.IsNullOrWhiteSpace(TerminalLessonPlan?.Lesson) ||
            (TerminalLessonPlan?.ClassId <= 0) ||
            (EnableSectionGroupsSelection && (TerminalLessonPlan?.SectionId <= 0 || TerminalLessonPlan?.GroupId <= 0)) ||
            (TerminalLessonPlan?.SubjectId <= 0) ||
            (TerminalLessonPlan?.EstimatedPeriod <= 0) ||
            (TerminalLessonPlan?.ExamTypeId <= 0) ||
            NextButtonDisabled ||
            ShowPanelSpinner;
    }

    private async Task TerminalLessonPlanPanelSubmitAsync()
    {
        try
        {
            // Disabling Next also disables the primary button through DisablePrimaryBtn, which
            // blocks a second submit while this one runs.
            NextButtonDisabled = true;
            NextButtonText = "Saving...";
            TerminalLessonPlan.OfficeId = ScomsConfig.OfficeId;
            TerminalLessonPlan.CreatedBy = TeacherId;
            TerminalLessonPlan.LastUpdatedBy = TeacherId;
            // The experiment text is read from the rich editor at submit time as HTML, so the
            // editor reference must be rendered by then.
            TerminalLessonPlan.Experiment = await ExperimentRichEditorRef.GetHTML().ConfigureAwait(false);
            Response response = await LessonPlanClient.SubmitTerminalLessonPlanAsync(TerminalLessonPlan).ConfigureAwait(false);
            // On a failed response the panel stays open with the user's input, and only the error
            // message is shown.
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message, true);
                return;
            }
            ShowEntryPanel = false;
            ToastService.ShowSuccess("Yearly lesson plan saved successfully.");
            // A successful save closes the panel and reloads the grid, so the saved plan appears
            // under the current filter.
            await RefreshLessonPlansAsync().ConfigureAwait(false);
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
            // The button text becomes "Save" after every attempt, whether it succeeded, failed or
            // threw.
            NextButtonText = "Save";
            NextButtonDisabled = false;
        }
    }

    private async Task LessonPlanGlobalSearchAsync(string searchValue)
    {
        // Resetting to page 1 keeps a narrower search from asking for a page beyond its results.
        TerminalLessonPlanFilter.GlobalSearch = searchValue;
        TerminalLessonPlanFilter.PageNumber = 1;
        // The reload goes through DebounceService with a 500 ms delay instead of running on each
        // keystroke.
        await DebounceService.DebounceAsync(async () =>
        {
            await RefreshLessonPlansAsync().ConfigureAwait(false);
        }, 500);
    }

    private async Task OnLessonPlanPageChangedAsync(int pageNumber)
    {
        // Only the page number changes, so search text and filter choices carry over to the new
        // page.
        TerminalLessonPlanFilter.PageNumber = pageNumber;
        await RefreshLessonPlansAsync().ConfigureAwait(false);
    }

    public async Task ExportToPdfAsync()
    {
        // The PDF and Excel exports build their data through the same PrepareExportDataAsync step
        // and differ only in the ExportService call.
        var exportData = await PrepareExportDataAsync().ConfigureAwait(false);
        await ExportService.ExportToPdfAsync(exportData).ConfigureAwait(false);
    }

    public async Task ExportToExcelAsync()
    {
        var exportData = await PrepareExportDataAsync().ConfigureAwait(false);
        await ExportService.ExportToExcelAsync(exportData).ConfigureAwait(false);
    }

    private bool DisableExportBtn()
    {
        // Comparing with true treats a missing grid or a missing data source like an empty one, so
        // exporting stays disabled until the grid holds at least one row.
        return TerminalLessonPlansGridView?.SortedDataSource?.Any() != true;
    }
}
