/*
 * Lists an office's daily lesson plans and lets users add, edit, delete, view, print and export
 * them, narrowed by date range, class, section, group, subject and teacher. OnInitializedAsync
 * loads stored sign-in and office data, master lists, roles and a page size in parallel. It then
 * builds DailyLessonPlanFilter and fills the grid dropdowns before the first fetch. The filter,
 * paging, sort and search handlers change that shared filter and call RefreshLessonPlansAsync. The
 * entry dialog walks five tabs, copying each rich editor's HTML into DailyLessonPlan as the user
 * leaves that tab, and submits from the last tab. Admins see every class of the office type, while
 * other users are limited to the classes, sections and subjects assigned to their staff id.
 */
using System.Net;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Blazored.LocalStorage;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Dtos.Students.Academic;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.StringHelper;
using CYRODEX.UI.Components.Components.DateRangePicker;
using CYRODEX.UI.Components.Components.Dialog;
using CYRODEX.UI.Components.Components.Spinner;
using CYRODEX.UI.Components.Dtos;
using NepDate;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Calendar;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Grid.Enum;
using Allevik.Scoms.Shared.Components.ListView;
using Allevik.Scoms.Shared.Components.RichEditor;
using Allevik.Scoms.Shared.Components.Skeleton;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.Tabs;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Documentation;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Documentation.Components.LessonPlans;

/// <summary>
/// Builds its whole UI by hand in BuildRenderTree and the Build* helpers. State lives in private
/// properties that event handlers change before they re-render through
/// InvokeAsync(StateHasChanged).
/// </summary>
public class DailyLessonPlansComponent : ComponentBase
{
    #region PARAMETERS

    /// <summary>
    /// When false, the row of submenu action buttons at the top of the card is not rendered; the
    /// date picker, filters and search box still are.
    /// </summary>
    [Parameter] public bool ShowActions { get; set; } = true;
    /// <summary>
    /// Page size handed to the mobile list view. OnLoadMoreAsync overwrites it with the size the
    /// list view asks for, so it grows as the user loads more rows.
    /// </summary>
    [Parameter] public int ListViewPageSize { get; set; } = 10;

    #endregion

    #region INJECTABLE

    /// <summary>
    /// Opens the PDF produced from the details dialog when the user presses Print.
    /// </summary>
    [Inject] public IPreviewer Previewer { get; set; }
    [Inject] public IAuthService AuthService { get; set; }
    [Inject] public AuthenticationStateProvider AuthenticationStateProvider { get; set; }
    [Inject] public IExportService ExportService { get; set; }
    [Inject] public IAssignmentClient AssignmentClient { get; set; }
    [Inject] public IEmployeeInfoClient EmployeeInfoClient { get; set; }
    /// <summary>
    /// Used only by the global search box, with a 500 ms delay, so typing triggers one fetch
    /// instead of one per keystroke.
    /// </summary>
    [Inject] public DebounceService DebounceService { get; set; }
    /// <summary>
    /// Supplies class-wise subjects for admins and for the student profile view; other users get
    /// their subjects from EmployeeInfoClient.
    /// </summary>
    [Inject] public IClassSubjectService SubjectService { get; set; }
    [Inject] public ILocalStorageService LocalStorageService { get; set; }
    [Inject] public IMasterDataService MasterDataService { get; set; }
    /// <summary>
    /// Provides the starting page size at initialization and the HTML-to-PDF conversion used by the
    /// details dialog.
    /// </summary>
    [Inject] public JsInteropService JsInteropService { get; set; }
    [Inject] public IJSRuntime JsRuntime { get; set; }
    [Inject] public ILessonPlanClient LessonPlanClient { get; set; }
    [Inject] public IToastService ToastService { get; set; }
    /// <summary>
    /// Source of the classes and sections assigned to a non-admin teacher, queried with TeacherId
    /// cast to short and ScomsConfig.UserYear.
    /// </summary>
    [Inject] public IAssignmentClient HrmAssignmentClient { get; set; }

    #endregion

    #region PROPERTIES

    /// <summary>
    /// Together with ApplicationUrl and MenuUrl, each prefixed with "/", this selects the submenu
    /// whose Actions fill the toolbar and whose OperationPermissions gate the View, Edit and Delete
    /// buttons.
    /// </summary>
    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter]
    public string ApplicationUrl { get; set; }

    [Parameter]
    public string MenuUrl { get; set; }

    /// <summary>
    /// Puts the component in its student-profile mode: no teacher filter, subjects taken class-wise
    /// from ClassId, only a subject dropdown, no edit or delete in mobile list items, and a to-date
    /// no later than seven days ahead.
    /// </summary>
    [Parameter]
    public bool ForStudentProfile { get; set; }

    /// <summary>
    /// Starting class. It is used as given only in student-profile mode; otherwise
    /// OnInitializedAsync replaces it in the filter with the first class in GridClasses.
    /// </summary>
    [Parameter]
    public int ClassId { get; set; }
    /// <summary>
    /// SectionId and GroupId reach the filter only when EnableSectionGroupsSelection is true;
    /// otherwise the filter starts with 0 for both.
    /// </summary>
    [Parameter]
    public int SectionId { get; set; }
    [Parameter]
    public int GroupId { get; set; }
    /// <summary>
    /// A negative value is replaced by ScomsConfig.UserYear at initialization. An unset parameter
    /// is 0, which is kept. The value is cast to short for the class-wise subject lookup.
    /// </summary>
    [Parameter]
    public int YearId { get; set; }
    /// <summary>
    /// A negative value is replaced by ScomsConfig.OfficeId at initialization. It feeds the filter
    /// and the class-wise subject lookup, while saving and the employee list use
    /// ScomsConfig.OfficeId directly.
    /// </summary>
    [Parameter]
    public int OfficeId { get; set; }
    /// <summary>
    /// Plan currently in the entry dialog. The Lesson tab controls and the rich editors read and
    /// write it. It is built fresh for an add and fetched by Id for an edit.
    /// </summary>
    private DtoForDailyLessonPlan DailyLessonPlan { get; set; }
    /// <summary>
    /// Current page of results. The first row's TotalCount is read as the count across all pages
    /// for the grid, the list view and the export check; an empty or null list gives 0.
    /// </summary>
    private IEnumerable<DtoForDailyLessonPlan> DailyLessonPlans { get; set; }
    private bool ShowSpinner { get; set; }
    private bool ShowEntryPanel { get; set; }

    private string EntryPanelTitle { get; set; }
    private DtoForSubMenus SubMenu { get; set; }
    private bool ShowPanelSpinner { get; set; }
    /// <summary>
    /// Shared query state. Every fetch sends this object, and the grid and filter dropdowns render
    /// from its ClassId, SectionId, GroupId, SubjectId, dates, page size and page number.
    /// </summary>
    private DailyLessonPlanFilter DailyLessonPlanFilter { get; set; }
    /// <summary>
    /// Classes, Sections and GroupTypes are master lists loaded once. Admin views and group-type
    /// lists are filtered from them locally by class instead of asking the server again.
    /// </summary>
    private List<DtoForStudentClasses> Classes { get; set; }
    private List<DtoForStudentSection> Sections { get; set; }
    private List<DtoForGroupType> GroupTypes { get; set; }
    private DtosForOrgnAuthResponse AuthResponse { get; set; }
    /// <summary>
    /// Form* lists feed the entry dialog dropdowns and Grid* lists feed the filter bar. Keeping
    /// them apart means changing the class inside the dialog leaves the grid filters untouched.
    /// </summary>
    private List<DtoForStudentClasses> FormClasses { get; set; }
    private List<DtoForStudentSection> FormSections { get; set; }
    private List<DtoForGroupType> FormGroupTypes { get; set; }
    private List<DtoForClassSubject> FormSubjects { get; set; }
    private DtoForOfficeDetail OfficeDetail { get; set; }
    private bool ShowSubjectSpinner { get; set; }
    private List<DtoForEmployeeDashboard> Employees { get; set; }
    private bool ShowExportSpinner { get; set; }
    /// <summary>
    /// On mobile an instance is created here but never rendered, so spinner and data-source reads
    /// have an object to use. On desktop it starts null and is set by the reference capture when
    /// the grid first renders. While it is null, RefreshLessonPlansAsync shows the page spinner
    /// instead.
    /// </summary>
    private ScomsGridView<DtoForDailyLessonPlan> DailyLessonPlansGridView { get; set; } = ScomsConfig.IsMobileDevice ? new ScomsGridView<DtoForDailyLessonPlan>() : null;
    private List<DtoForStudentClasses> GridClasses { get; set; }
    private List<DtoForStudentSection> GridSections { get; set; }
    private List<DtoForGroupType> GridGroupTypes { get; set; }
    private List<DtoForClassSubject> GridSubjects { get; set; }
    private List<string> UserRoles { get; set; }
    /// <summary>
    /// Remembers the last sort field and mode. It is passed back to the grid as SortField and
    /// SortingMode so the header arrows survive re-renders.
    /// </summary>
    private ScomsGridView<DtoForDailyLessonPlan>.GridSort GridSort = new();
    private bool ShowGridFilterSpinner { get; set; }
    private bool ShowFormFilterSpinner { get; set; }
    /// <summary>
    /// True when the claim roles include the description of Admin or SuperAdmin. It reads
    /// UserRoles, so it needs OnInitializedAsync to have set that list first.
    /// </summary>
    private bool IsAdmin => UserRoles.Contains(EnumHelper.GetDescription(RolesOfUser.Admin)) || UserRoles.Contains(EnumHelper.GetDescription(RolesOfUser.SuperAdmin));
    /// <summary>
    /// Staff id of the signed-in employee from stored sign-in data, or 0 when there is no employee
    /// info. Calls cast it to short.
    /// </summary>
    private int TeacherId => AuthResponse?.EmployeeInfo?.StaffId ?? 0;

    #endregion

    #region DELETE LESSON PLAN

    /// <summary>
    /// Delete dialog state: visibility, the primary button's text and enabled state, and the row
    /// chosen for deletion.
    /// </summary>
    public bool ShowDeleteConfirmation { get; set; }
    public bool DisableDeleteConfirmationPrimaryBtn { get; set; }
    public string DeleteConfirmationPrimaryBtnText { get; set; }
    /// <summary>
    /// Row picked from the grid or list. DeleteLessonPlanAsync reads its Id, and the dialog shows
    /// its subject and lesson.
    /// </summary>
    public DtoForDailyLessonPlan LessonPlanToDelete { get; set; }

    #endregion

    #region DAILY LESSON ENTRY PANEL

    /// <summary>
    /// Tab ids are their own names through nameof, so LessonTabId holds the string "LessonTabId".
    /// The switch statements in PrevTab and NextTabAsync compare against these constants.
    /// </summary>
    const string LessonTabId = nameof(LessonTabId);
    const string MaterialsTabId = nameof(MaterialsTabId);
    const string MethodologyTabId = nameof(MethodologyTabId);
    const string ObjectivesTabId = nameof(ObjectivesTabId);
    const string EvaluationTabId = nameof(EvaluationTabId);
    /// <summary>
    /// Id of the visible tab. It is reset to LessonTabId each time the entry dialog opens and is
    /// moved by the Previous and Next buttons or by the tab strip.
    /// </summary>
    string _activeTabId = LessonTabId;

    /// <summary>
    /// Editor references are captured when each tab renders. NextTabAsync and
    /// DailyLessonPlanPanelSubmitAsync read their HTML back into DailyLessonPlan.
    /// </summary>
    public ScomsRichEditor TeachingMaterialsRichEditorRef { get; set; }

    public ScomsRichEditor TeachingMethodologyEditorRef { get; set; }

    public ScomsRichEditor ObjectivesEditorRef { get; set; }

    public ScomsRichEditor EvaluationEditorRef { get; set; }

    #endregion

    #region DETAIL DIALOG

    /// <summary>
    /// Element id of the details container that JsInteropService.HtmlToPdf converts when Print is
    /// pressed.
    /// </summary>
    const string LessonPlanDetailId = nameof(LessonPlanDetailId);

    public bool ShowDetailsDialog { get; set; }
    public DtoForDailyLessonPlan LessonPlanDetails { get; set; }

    #endregion

    #region TABS

    /// <summary>
    /// Previous and Next button state plus the per-tab disabled flags. Tabs unlock one by one as
    /// NextTabAsync moves forward.
    /// </summary>
    private bool PrevButtonDisabled { get; set; }
    private bool NextButtonDisabled { get; set; }
    private string NextButtonText { get; set; }
    private bool DisableLessonTab { get; set; }
    private bool DisableMaterialsTab { get; set; }
    private bool DisableMethodologyTab { get; set; }
    private bool DisableObjectivesTab { get; set; }
    private bool DisableEvaluationTab { get; set; }

    #endregion

    /// <summary>
    /// Public but not a parameter, so it keeps its default of false unless set in code. It gates
    /// every section and group-type dropdown, grid column and required-field check.
    /// </summary>
    public bool EnableSectionGroupsSelection { get; set; }

    #region INITIALIZATION

    /// <summary>
    /// Loads everything the first render needs, builds the filter, picks the first class, section,
    /// group and subject available to the user, and then fetches the first page.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Keeps the full-page spinner up until the finally block, so the render does not touch
            // filter values that do not exist yet.
            ShowSpinner = true;
            SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
            // Only a negative value is replaced. An unset parameter stays 0 and is sent as is.
            if (YearId < 0)
            {
                YearId = ScomsConfig.UserYear;
            }
            if (OfficeId < 0)
            {
                OfficeId = ScomsConfig.OfficeId;
            }

            if (ScomsConfig.IsMobileDevice)
            {
                // Drops the pdfBtn and excelBtn actions on mobile. Exports read rows and columns
                // from the grid, which is rendered only on desktop.
                SubMenu.Actions = [.. SubMenu.Actions.Where(x => x.Key != "pdfBtn" && x.Key != "excelBtn")];
            }

            // The two local storage reads are wrapped in Task.Run so they start alongside the
            // service calls below. Their keys are "orgnInfo" and "officeDetails".
            var authResponseTask = Task.Run(async () => await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false));
            var officeDetailTask = Task.Run(async () => await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false));
            var classesTask = MasterDataService.GetClassesAsync();
            var sectionsTask = MasterDataService.GetSectionsAsync();
            var groupTypesTask = MasterDataService.GetGroupTypesAsync();
            var userRolesTask = AuthService.GetRolesFromClaimAsync(AuthenticationStateProvider);
            var pageSizeTask = JsInteropService.GetDynamicPageSize();

            // Waits for all seven lookups together. If any of them fails, WhenAll throws, the
            // matching catch shows a toast, and the filter is never built.
            await Task.WhenAll([authResponseTask, officeDetailTask, classesTask, sectionsTask, groupTypesTask, userRolesTask, pageSizeTask]).ConfigureAwait(false);

            AuthResponse = authResponseTask.Result;
            OfficeDetail = officeDetailTask.Result;
            UserRoles = userRolesTask.Result;
            Classes = classesTask.Result;
            Sections = sectionsTask.Result;
            GroupTypes = groupTypesTask.Result;

            // Admins and the student profile get TeacherId 0, so plans by all teachers are
            // returned; other users see only their own. Both dates start at today in the Nepali
            // calendar, so the first view is one day.
            DailyLessonPlanFilter = new()
            {
                OfficeId = OfficeId,
                TeacherId = ForStudentProfile || IsAdmin ? 0 : TeacherId,
                PageSize = pageSizeTask.Result,
                FromDate = NepaliDate.Now.ToString(),
                ToDate = NepaliDate.Now.ToString(),
                ClassId = ClassId,
                SectionId = EnableSectionGroupsSelection ? SectionId : 0,
                GroupId = EnableSectionGroupsSelection ? GroupId : 0
            };

            if (!ForStudentProfile)
            {
                // Admins get every master class whose TypeId matches the office type; teachers get
                // only the classes assigned to them for the user year.
                GridClasses = IsAdmin ? Classes.Where(x => x.TypeId == (int)OfficeDetail.TypeId).ToList() : await HrmAssignmentClient.GetTeacherAssignedClassAsync((short)TeacherId, ScomsConfig.UserYear).ConfigureAwait(false);
                // The first class in the list becomes the filter's class and replaces the ClassId
                // parameter. For example, a teacher assigned classes 5 and 7 starts on class 5; an
                // empty list gives 0.
                DailyLessonPlanFilter.ClassId = GridClasses?.FirstOrDefault()?.ClassId ?? 0;
                if (EnableSectionGroupsSelection)
                {
                    // Sections come from the master list for admins and from the teacher's
                    // assignment for others. The first one is selected, or 0 when the list is
                    // empty.
                    GridSections = IsAdmin ? Sections.Where(x => x.ClassID == DailyLessonPlanFilter.ClassId).ToList() : await HrmAssignmentClient.GetTeacherAssignedSectionAsync((short)TeacherId, ScomsConfig.UserYear, (short)DailyLessonPlanFilter.ClassId).ConfigureAwait(false);
                    DailyLessonPlanFilter.SectionId = GridSections?.FirstOrDefault()?.SectionID ?? 0;

                    // Group types are filtered locally from the master list for both admins and
                    // teachers.
                    GridGroupTypes = GroupTypes.Where(x => x.ClassID == DailyLessonPlanFilter.ClassId).ToList();
                    DailyLessonPlanFilter.GroupId = GridGroupTypes?.FirstOrDefault()?.GroupID ?? 0;
                }
                // Subjects depend on the chosen class, so this runs after the class is picked.
                GridSubjects = await LoadSubjectsAsync(DailyLessonPlanFilter.ClassId).ConfigureAwait(false);
            }
            else
            {
                // The student profile keeps the ClassId parameter as the class and loads that
                // class's subjects.
                GridSubjects = await LoadSubjectsAsync(ClassId).ConfigureAwait(false);
            }
            // The first subject is preselected, so the first fetch shows one subject's plans; 0 is
            // sent when no subject is found.
            DailyLessonPlanFilter.SubjectId = GridSubjects?.FirstOrDefault()?.SubjectId ?? 0;
            await RefreshLessonPlansAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            // Extension method that turns the HTTP failure into a toast message.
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
    /// Fetches the page described by DailyLessonPlanFilter and replaces DailyLessonPlans with it.
    /// On failure a toast is shown and the previous list stays. A render runs in both cases.
    /// </summary>
    private async Task RefreshLessonPlansAsync()
    {
        try
        {
            // Before the grid exists, the page-level spinner is used; afterwards only the grid's
            // own spinner shows, so the filter bar stays visible.
            if (DailyLessonPlansGridView == null)
            {
                ShowSpinner = true;
            }
            else
            {
                DailyLessonPlansGridView.ShowSpinner = true;
            }

            DailyLessonPlans = await LessonPlanClient.GetDailyLessonPlansAsync(DailyLessonPlanFilter).ConfigureAwait(false);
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
            if (DailyLessonPlansGridView == null)
            {
                ShowSpinner = false;
            }
            else
            {
                DailyLessonPlansGridView.ShowSpinner = false;
            }

            // Code after ConfigureAwait(false) is not tied to the renderer's context, so the
            // re-render goes through InvokeAsync.
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }

    #endregion

    #region LESSON PLAN ENTRY PANEL

    /// <summary>
    /// Passes a new plan with Id 0, which sends OpenLessonPlanEntryPanelAsync down its add path.
    /// </summary>
    private async Task AddBtnClickedAsync()
    {
        await OpenLessonPlanEntryPanelAsync(new()).ConfigureAwait(false);
    }

    /// <summary>
    /// Opens the entry dialog for a new plan (Id 0) or an existing one. It resets the tab wizard,
    /// loads the dialog's class and employee lists and, for an edit, the stored plan, then loads
    /// sections, group types and subjects for the plan's class.
    /// </summary>
    private async Task OpenLessonPlanEntryPanelAsync(DtoForDailyLessonPlan dailyLessonPlan)
    {
        try
        {
            ShowEntryPanel = true;
            ShowPanelSpinner = true;

            // Each opening restarts on the Lesson tab with the later tabs locked and Previous
            // disabled.
            _activeTabId = LessonTabId;
            DisableLessonTab = false;
            DisableMaterialsTab = true;
            DisableMethodologyTab = true;
            DisableObjectivesTab = true;
            DisableEvaluationTab = true;
            PrevButtonDisabled = true;
            NextButtonText = "Next";

            // A positive Id means the dialog edits an existing plan; 0 means it adds one.
            EntryPanelTitle = dailyLessonPlan.Id > 0 ? "Edit Daily Lesson Plan" : "Add Daily Lesson Plan";

            // Holds only the requests actually started, so each WhenAll waits for just those.
            var tasks = new List<Task>();
            Task<List<DtoForStudentClasses>> formClassTask = null;
            Task<List<DtoForEmployeeDashboard>> employeeTask = null;
            Task<DtoForDailyLessonPlan> dailyLessonPlanTask = null;

            if (IsAdmin)
            {
                // Admins need no request here; their classes come from the master list filtered by
                // the office type.
                FormClasses = [.. Classes.Where(x => x.TypeId == (int)OfficeDetail.TypeId)];
            }
            else
            {
                formClassTask = HrmAssignmentClient.GetTeacherAssignedClassAsync((short)TeacherId, ScomsConfig.UserYear);
                tasks.Add(formClassTask);
            }

            if (IsAdmin)
            {
                // The employee list behind the Teacher dropdown is fetched only for admins, who
                // are also the only users shown that dropdown. It uses ScomsConfig.OfficeId and
                // continuing staff only.
                employeeTask = EmployeeInfoClient.EmployeeInfoesAsync(ScomsConfig.OfficeId, (short)JobStatus.Continue);
                tasks.Add(employeeTask);
            }

            if (dailyLessonPlan.Id > 0)
            {
                // An edit fetches the stored plan by Id instead of reusing the grid row, so every
                // rich-text field is loaded.
                dailyLessonPlanTask = LessonPlanClient.GetDailyLessonPlanAsync(dailyLessonPlan.Id);
                tasks.Add(dailyLessonPlanTask);
            }
            else
            {
                // A new plan takes the grid's current class, section, group and subject. For
                // example, a filter on class 5, subject 12 opens the form with those already
                // chosen, today's date, and the current user as teacher and author.
                DailyLessonPlan = new()
                {
                    TeacherId = TeacherId,
                    OfficeId = ScomsConfig.OfficeId,
                    CreatedBy = TeacherId,
                    LastUpdatedBy = TeacherId,
                    ClassId = DailyLessonPlanFilter.ClassId,
                    SectionId = DailyLessonPlanFilter.SectionId,
                    GroupId = DailyLessonPlanFilter.GroupId,
                    SubjectId = DailyLessonPlanFilter.SubjectId,
                    Date = NepaliDate.Now.ToString()
                };
            }

            await Task.WhenAll(tasks).ConfigureAwait(false);

            if (formClassTask != null)
            {
                FormClasses = formClassTask.Result;
            }

            if (dailyLessonPlanTask != null)
            {
                DailyLessonPlan = dailyLessonPlanTask.Result;
            }

            if (employeeTask != null)
            {
                Employees = employeeTask.Result;
            }

            // Section, group and subject lists depend on a class, so they load only when the plan
            // has one.
            if (DailyLessonPlan.ClassId > 0)
            {
                // The task list is reused for the second batch of requests.
                tasks.Clear();
                Task<List<DtoForStudentSection>> sectionTask = null;
                if (EnableSectionGroupsSelection)
                {
                    if (IsAdmin)
                    {
                        FormSections = [.. Sections.Where(x => x.ClassID == DailyLessonPlan.ClassId)];
                    }
                    else
                    {
                        sectionTask = HrmAssignmentClient.GetTeacherAssignedSectionAsync((short)TeacherId, ScomsConfig.UserYear, (short)DailyLessonPlan.ClassId);
                        tasks.Add(sectionTask);
                    }

                    FormGroupTypes = [.. GroupTypes.Where(x => x.ClassID == DailyLessonPlan.ClassId)];
                }

                // Subjects load in parallel with the teacher's sections.
                var subjectTask = LoadSubjectsAsync(DailyLessonPlan.ClassId);
                tasks.Add(subjectTask);

                await Task.WhenAll(tasks).ConfigureAwait(false);

                if (sectionTask != null)
                {
                    FormSections = sectionTask.Result;
                }
                FormSubjects = subjectTask.Result;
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
            // The spinner is cleared even after an error, so the dialog shows its tabs with
            // whatever loaded.
            ShowPanelSpinner = false;
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Admins and the student profile get the class's subject list for YearId and OfficeId.
    /// Teachers get every subject assigned to them for ScomsConfig.OfficeId and UserYear, mapped to
    /// DtoForClassSubject and kept only for the given class. For example, assignments in classes 5
    /// and 7 with classId 5 return only the class 5 rows.
    /// </summary>
    private async Task<List<DtoForClassSubject>> LoadSubjectsAsync(int classId)
    {
        if (IsAdmin || ForStudentProfile)
        {
            return await SubjectService.ClassWiseSubjectAsync((short)classId, (short)YearId, (short)OfficeId).ConfigureAwait(false);
        }
        else
        {
            var teacherSubjects = await EmployeeInfoClient.GetTeacherSubjectsAsync((short)TeacherId, ScomsConfig.OfficeId, ScomsConfig.UserYear).ConfigureAwait(false);
            return teacherSubjects.Select(x => new DtoForClassSubject
            {
                SubjectId = x.SubjectId,
                SubjectName = x.SubjectName,
                ClassId = x.ClassId,
            }).Where(x => x.ClassId == classId).ToList();
        }
    }

    /// <summary>
    /// Handles a class change inside the entry dialog. It reloads the dialog's section, group-type
    /// and subject lists for the new class and preselects the first section and group.
    /// </summary>
    private async Task OnClassChangedAsync(int classId)
    {
        try
        {
            ShowSubjectSpinner = true;
            ShowFormFilterSpinner = true;
            // The new class is stored before the lookups start, because they read
            // DailyLessonPlan.ClassId.
            DailyLessonPlan.ClassId = classId;

            var tasks = new List<Task>();
            Task<List<DtoForStudentSection>> sectionsTask = null;
            if (EnableSectionGroupsSelection)
            {
                if (IsAdmin)
                {
                    FormSections = [.. Sections.Where(x => x.ClassID == DailyLessonPlan.ClassId)];
                }
                else
                {
                    sectionsTask = HrmAssignmentClient.GetTeacherAssignedSectionAsync((short)TeacherId, ScomsConfig.UserYear, (short)DailyLessonPlan.ClassId);
                    tasks.Add(sectionsTask);
                }

                FormGroupTypes = [.. GroupTypes.Where(x => x.ClassID == DailyLessonPlan.ClassId)];
            }

            var subjectsTask = LoadSubjectsAsync(DailyLessonPlan.ClassId);
            tasks.Add(subjectsTask);

            await Task.WhenAll(tasks).ConfigureAwait(false);

            if (sectionsTask != null)
            {
                FormSections = sectionsTask.Result;
            }
            FormSubjects = subjectsTask.Result;

            // With section and group selection on, the first available section and group are
            // picked, or 0 when a list is empty.
            if (EnableSectionGroupsSelection)
            {
                DailyLessonPlan.SectionId = FormSections.FirstOrDefault()?.SectionID ?? 0;
                DailyLessonPlan.GroupId = FormGroupTypes.FirstOrDefault()?.GroupID ?? 0;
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
            ShowSubjectSpinner = false;
            ShowFormFilterSpinner = false;
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Keeps Next or Save disabled until the plan has a lesson text, a date, a class, a subject
    /// and, when enabled, a section and group, and while saving or loading. For example, lesson
    /// "Fractions" with ClassId 5 but SubjectId 0 stays disabled. A null plan disables too, because
    /// IsNullOrWhiteSpace(null) is true.
    /// </summary>
    private bool DisablePrimaryBtn() =>
        string.IsNullOrWhiteSpace(DailyLessonPlan?.Lesson) ||
        string.IsNullOrWhiteSpace(DailyLessonPlan?.Date) ||
        DailyLessonPlan?.ClassId <= 0 ||
        (EnableSectionGroupsSelection && (DailyLessonPlan?.SectionId <= 0 || DailyLessonPlan?.GroupId <= 0)) ||
        DailyLessonPlan?.SubjectId <= 0 ||
        NextButtonDisabled || ShowPanelSpinner;

    /// <summary>
    /// Saves the dialog's plan. On success it closes the dialog, shows a toast and refreshes the
    /// grid; on failure the dialog stays open with its data.
    /// </summary>
    private async Task DailyLessonPlanPanelSubmitAsync()
    {
        try
        {
            NextButtonDisabled = true;
            NextButtonText = "Saving...";
            // Office and author ids are stamped from the current session just before sending, for
            // both adds and edits.
            DailyLessonPlan.OfficeId = ScomsConfig.OfficeId;
            DailyLessonPlan.CreatedBy = TeacherId;
            DailyLessonPlan.LastUpdatedBy = TeacherId;

            // Evaluation is read here because Save is pressed while the Evaluation tab is active;
            // NextTabAsync reads the other editors as the user leaves their tabs.
            DailyLessonPlan.Evaluation = await EvaluationEditorRef.GetHTML().ConfigureAwait(false);

            var response = await LessonPlanClient.SubmitDailyLessonPlanAsync(DailyLessonPlan).ConfigureAwait(false);

            // A response that arrives but is not successful shows the server's message and leaves
            // the dialog open.
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
            }
            else
            {
                ShowEntryPanel = false;
                ToastService.ShowSuccess("Yearly lesson plan saved successfully.");
                // Reloads the grid with the same filter so the saved plan appears if it matches.
                await RefreshLessonPlansAsync().ConfigureAwait(false);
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
            // The button returns to "Save", so after a failure the user can press it again.
            NextButtonText = "Save";
            NextButtonDisabled = false;
        }
    }

    #endregion

    #region LESSON PLANS GRID

    /// <summary>
    /// Stores the search text and returns to page 1 at once, but only the debounced call fetches,
    /// 500 ms after the user stops typing.
    /// </summary>
    private async Task LessonPlanGlobalSearchAsync(string searchValue)
    {
        DailyLessonPlanFilter.GlobalSearch = searchValue;
        DailyLessonPlanFilter.PageNumber = 1;
        await DebounceService.DebounceAsync(async () =>
        {
            await RefreshLessonPlansAsync().ConfigureAwait(false);
        }, 500);
    }

    /// <summary>
    /// Only the page number changes; the other filter values are kept.
    /// </summary>
    private async Task OnLessonPlanPageChangedAsync(int pageNumber)
    {
        DailyLessonPlanFilter.PageNumber = pageNumber;
        await RefreshLessonPlansAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Maps the grid's column field names to the server's sort enum and the grid's sorting mode to
    /// the sort type, then fetches again. For example, "Lesson" descending becomes Lesson with
    /// Descending. A field that is not listed keeps the previous SortBy.
    /// </summary>
    private async Task OnLessonPlanSortAsync(ScomsGridView<DtoForDailyLessonPlan>.GridSort gridSort)
    {
        GridSort.SortingMode = gridSort.SortingMode;
        GridSort.Field = gridSort.Field;

        DailyLessonPlanFilter.SortBy = gridSort.Field switch
        {
            "ClassName" => DailyLessonPlanSortBy.Class,
            "SectionName" => DailyLessonPlanSortBy.Section,
            "GroupName" => DailyLessonPlanSortBy.Group,
            "SubjectName" => DailyLessonPlanSortBy.Subject,
            "TeacherName" => DailyLessonPlanSortBy.Teacher,
            "Lesson" => DailyLessonPlanSortBy.Lesson,
            "TeachingMaterials" => DailyLessonPlanSortBy.TeachingMaterials,
            "TeachingMethodology" => DailyLessonPlanSortBy.TeachingMethodology,
            "Objectives" => DailyLessonPlanSortBy.Objectives,
            "Evaluation" => DailyLessonPlanSortBy.Evaluation,
            _ => DailyLessonPlanFilter.SortBy,
        };

        // Any mode other than Ascending or Descending sends SortType.None.
        DailyLessonPlanFilter.SortType = GridSort.SortingMode switch
        {
            SortingMode.Ascending => SortType.Ascending,
            SortingMode.Descending => SortType.Descending,
            _ => SortType.None
        };

        await RefreshLessonPlansAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Builds the export payload from the grid's rows and exportable columns, fetching every row
    /// first when the grid holds only one page. For example, with 10 rows shown and TotalCount 37,
    /// the copy of the filter asks for page 1 with PageSize 37.
    /// </summary>
    private async Task<ExportDto<DtoForDailyLessonPlan>> PrepareExportDataAsync()
    {
        ShowExportSpinner = true;
        var exportData = new ExportDto<DtoForDailyLessonPlan>();
        try
        {
            // Keeps the page the grid was showing so it can be put back once the full set has been
            // read.
            var pageRows = DailyLessonPlans;
            // Load all lesson plan on a copy of the filter, so the grid keeps its page size and page
            if ((DailyLessonPlans?.FirstOrDefault()?.TotalCount ?? 0) > (DailyLessonPlans?.Count() ?? 0))
            {
                var exportFilter = new DailyLessonPlanFilter
                {
                    ClassId = DailyLessonPlanFilter.ClassId,
                    SectionId = DailyLessonPlanFilter.SectionId,
                    GroupId = DailyLessonPlanFilter.GroupId,
                    SubjectId = DailyLessonPlanFilter.SubjectId,
                    GlobalSearch = DailyLessonPlanFilter.GlobalSearch,
                    SortBy = DailyLessonPlanFilter.SortBy,
                    SortType = DailyLessonPlanFilter.SortType,
                    FromDate = DailyLessonPlanFilter.FromDate,
                    ToDate = DailyLessonPlanFilter.ToDate,
                    OfficeId = DailyLessonPlanFilter.OfficeId,
                    TeacherId = DailyLessonPlanFilter.TeacherId,
                    PageSize = DailyLessonPlans?.FirstOrDefault()?.TotalCount ?? 0,
                    PageNumber = 1
                };
                DailyLessonPlans = await LessonPlanClient.GetDailyLessonPlansAsync(exportFilter).ConfigureAwait(false);
                // The grid takes the whole list only when it renders, so it renders before its rows are read below
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }

            // Reads rows in the grid's current sort order. A null grid or data source leaves Data
            // null.
            exportData.Data = DailyLessonPlansGridView?.SortedDataSource?.ToList();
            // The grid gets back the page it showed; the render in finally draws it again
            DailyLessonPlans = pageRows;
            // Columns come from the grid; the Action column is declared with Exportable false.
            exportData.Columns = DailyLessonPlansGridView?.GetExportColumns();
            exportData.FileName = "Daily_Lesson_Plans";
            // The note uses the date range of the grid's filter, not the export copy, though both
            // hold the same dates.
            exportData.Note = $"Daily Lesson Plans Report for {DailyLessonPlanFilter?.FromDate} to {DailyLessonPlanFilter?.ToDate}";
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowExportSpinner = false;
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }

        // After an error the payload may be only partly filled; it is still returned to the export
        // call.
        return exportData;
    }

    /// <summary>
    /// Both export methods share the same preparation and differ only in the ExportService call.
    /// </summary>
    public async Task ExportToPdfAsync()
    {
        var exportData = await PrepareExportDataAsync().ConfigureAwait(false);
        await ExportService.ExportToPdfAsync(exportData).ConfigureAwait(false);
    }

    public async Task ExportToExcelAsync()
    {
        var exportData = await PrepareExportDataAsync().ConfigureAwait(false);

        await ExportService.ExportToExcelAsync(exportData).ConfigureAwait(false);
    }

    /// <summary>
    /// Export is disabled when the grid is null, has no sorted data source, or has no rows in it.
    /// </summary>
    private bool DisableExportBtn() => !(DailyLessonPlansGridView?.SortedDataSource?.Any() == true);

    /// <summary>
    /// Handles a class change in the grid filter bar. A class above 0 reloads the grid's section,
    /// group-type and subject lists and picks the first of each; 0 clears them and their filter
    /// values. Either way, the lesson plans are fetched again from page 1.
    /// </summary>
    private async Task OnGridClassChangedAsync(int classId)
    {
        ShowGridFilterSpinner = true;
        DailyLessonPlanFilter.ClassId = classId;
        DailyLessonPlanFilter.PageNumber = 1;
        // Sets the grid's spinner directly, so the grid instance must already exist; it is created
        // up front on mobile and captured on render on desktop.
        DailyLessonPlansGridView.ShowSpinner = true;
        try
        {
            // Zero is the no-class case, for example after the class dropdown is cleared.
            if (classId > 0)
            {
                var tasks = new List<Task>();
                Task<List<DtoForStudentSection>> sectionsTask = null;
                if (EnableSectionGroupsSelection)
                {
                    if (IsAdmin)
                    {
                        GridSections = [.. Sections.Where(x => x.ClassID == classId)];
                    }
                    else
                    {
                        // The filter's ClassId was set to classId above, so this asks for the
                        // sections of the newly chosen class.
                        sectionsTask = HrmAssignmentClient.GetTeacherAssignedSectionAsync((short)TeacherId, ScomsConfig.UserYear, (short)DailyLessonPlanFilter.ClassId);
                        tasks.Add(sectionsTask);
                    }

                    GridGroupTypes = [.. GroupTypes.Where(x => x.ClassID == classId)];
                }

                var subjectsTask = LoadSubjectsAsync(classId);
                tasks.Add(subjectsTask);

                await Task.WhenAll(tasks).ConfigureAwait(false);

                if (sectionsTask != null)
                {
                    GridSections = sectionsTask.Result;
                }
                GridSubjects = subjectsTask.Result;

                if (EnableSectionGroupsSelection)
                {
                    DailyLessonPlanFilter.SectionId = GridSections?.FirstOrDefault()?.SectionID ?? 0;
                    DailyLessonPlanFilter.GroupId = GridGroupTypes?.FirstOrDefault()?.GroupID ?? 0;
                }
                DailyLessonPlanFilter.SubjectId = GridSubjects?.FirstOrDefault()?.SubjectId ?? 0;
            }
            else
            {
                // The lists are cleared in place; a list that was never loaded is skipped by the
                // null-conditional call.
                GridSections?.Clear();
                GridGroupTypes?.Clear();
                GridSubjects?.Clear();

                DailyLessonPlanFilter.SectionId = 0;
                DailyLessonPlanFilter.GroupId = 0;
                DailyLessonPlanFilter.SubjectId = 0;
            }

            // Runs for both branches, so clearing the class also refetches with no class, section,
            // group or subject.
            await RefreshLessonPlansAsync().ConfigureAwait(false);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            ShowGridFilterSpinner = false;
            DailyLessonPlansGridView.ShowSpinner = false;
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Section and group changes only update the filter and refetch from page 1; no dependent list
    /// is reloaded.
    /// </summary>
    private async Task OnGridSectionChangedAsync(int sectionId)
    {
        DailyLessonPlanFilter.SectionId = sectionId;
        DailyLessonPlanFilter.PageNumber = 1;
        await RefreshLessonPlansAsync().ConfigureAwait(false);
    }

    private async Task OnGridGroupChangedAsync(int groupId)
    {
        DailyLessonPlanFilter.GroupId = groupId;
        DailyLessonPlanFilter.PageNumber = 1;
        await RefreshLessonPlansAsync().ConfigureAwait(false);
    }

    #endregion

    #region DELETE LESSON PLAN

    /// <summary>
    /// Opens the confirmation dialog with a fresh enabled "Delete" button and remembers which plan
    /// to remove.
    /// </summary>
    private void OpenDeleteConfirmation(DtoForDailyLessonPlan lessonPlan)
    {
        ShowDeleteConfirmation = true;
        DeleteConfirmationPrimaryBtnText = "Delete";
        DisableDeleteConfirmationPrimaryBtn = false;
        LessonPlanToDelete = lessonPlan;
    }

    /// <summary>
    /// Receives the dialog's close result. False means the user backed out, so the dialog just
    /// closes. True sends the delete; on success the dialog closes and the grid reloads, otherwise
    /// the dialog stays open with an error toast.
    /// </summary>
    private async Task DeleteLessonPlanAsync(bool status)
    {
        if (!status)
        {
            ShowDeleteConfirmation = false;
        }
        else
        {
            try
            {
                DeleteConfirmationPrimaryBtnText = "Deleting...";
                DisableDeleteConfirmationPrimaryBtn = true;

                // With no plan chosen, reading .Value on the null Id throws
                // InvalidOperationException, which the general catch shows as a toast.
                Response response = await LessonPlanClient.DeleteDailyLessonPlanAsync((LessonPlanToDelete?.Id).Value).ConfigureAwait(false);

                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                }
                else
                {
                    ShowDeleteConfirmation = false;
                    ToastService.ShowSuccess("Yearly lesson plan deleted successfully.");
                    await RefreshLessonPlansAsync().ConfigureAwait(false);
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
                // The button text and enabled state are restored whether the delete succeeded or
                // failed.
                DeleteConfirmationPrimaryBtnText = "Delete";
                DisableDeleteConfirmationPrimaryBtn = false;
            }
        }
    }

    #endregion

    /// <summary>
    /// Updates the subject filter and refetches from page 1.
    /// </summary>
    private async Task OnGridSubjectChangedAsync(int subjectId)
    {
        DailyLessonPlanFilter.SubjectId = subjectId;
        DailyLessonPlanFilter.PageNumber = 1;
        await RefreshLessonPlansAsync();
    }

    /// <summary>
    /// Applies a new date range and refetches from page 1. In student-profile mode a to-date more
    /// than seven days after today is rejected with a toast and the filter is left unchanged. For
    /// example, today plus 7 days is accepted and today plus 8 is not, since the check uses &gt;.
    /// </summary>
    private async Task OnDateRangeChangedAsync(NepaliDateRange dateRange)
    {
        if (ForStudentProfile)
        {
            var toDate = NepaliDate.Parse(dateRange.ToDate);
            var nepaliNow = NepaliDate.Now;
            if (toDate > nepaliNow.AddDays(7))
            {
                ToastService.ShowError("You cannot select a date after 7 days from today.");
                return;
            }
        }

        DailyLessonPlanFilter.FromDate = dateRange.FromDate;
        DailyLessonPlanFilter.ToDate = dateRange.ToDate;
        DailyLessonPlanFilter.PageNumber = 1;
        await RefreshLessonPlansAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// The date picker's value is stored on the plan as a string, the same format the new plan gets
    /// from NepaliDate.Now.
    /// </summary>
    private void OnDateSelect(string date)
    {
        DailyLessonPlan.Date = date;
    }

    /// <summary>
    /// Opens the details dialog for the clicked row as it came from the grid, without a new fetch.
    /// </summary>
    private void OpenLessonPlanDetails(DtoForDailyLessonPlan lessonPlan)
    {
        ShowDetailsDialog = true;
        LessonPlanDetails = lessonPlan;
    }

    #region TABS

    /// <summary>
    /// Steps the wizard back one tab and resets the button to "Next". Tabs unlocked earlier stay
    /// enabled.
    /// </summary>
    private void PrevTab()
    {
        NextButtonText = "Next";
        switch (_activeTabId)
        {
            case EvaluationTabId:
                _activeTabId = ObjectivesTabId;
                break;
            case ObjectivesTabId:
                _activeTabId = MethodologyTabId;
                break;
            case MethodologyTabId:
                _activeTabId = MaterialsTabId;
                break;
            // The Materials tab has no case of its own, so it lands here, going back to Lesson and
            // disabling Previous.
            default:
                _activeTabId = LessonTabId;
                PrevButtonDisabled = true;
                NextButtonDisabled = false;
                break;
        }
    }

    /// <summary>
    /// Advances the wizard. Leaving Materials, Methodology or Objectives copies that editor's HTML
    /// into DailyLessonPlan first. When the button reads "Save", the plan is submitted before the
    /// switch, which has no case for the Evaluation tab.
    /// </summary>
    private async Task NextTabAsync()
    {
        if (NextButtonText.Equals("Save"))
        {
            await DailyLessonPlanPanelSubmitAsync().ConfigureAwait(false);
        }

        switch (_activeTabId)
        {
            case LessonTabId:
                DisableMaterialsTab = false;
                // A short pause separates unlocking the next tab from making it active.
                await Task.Delay(10).ConfigureAwait(false);
                _activeTabId = MaterialsTabId;

                break;
            case MaterialsTabId:
                DisableMethodologyTab = false;
                await Task.Delay(10).ConfigureAwait(false);
                // The Materials editor is read as the user leaves it, so its HTML is already on
                // the plan when Save is pressed.
                DailyLessonPlan.TeachingMaterials = await TeachingMaterialsRichEditorRef.GetHTML().ConfigureAwait(false);
                _activeTabId = MethodologyTabId;
                break;
            case MethodologyTabId:
                DisableObjectivesTab = false;
                await Task.Delay(10).ConfigureAwait(false);
                DailyLessonPlan.TeachingMethodology = await TeachingMethodologyEditorRef.GetHTML().ConfigureAwait(false);
                _activeTabId = ObjectivesTabId;
                break;
            case ObjectivesTabId:
                DisableEvaluationTab = false;
                await Task.Delay(10).ConfigureAwait(false);
                DailyLessonPlan.Objectives = await ObjectivesEditorRef.GetHTML().ConfigureAwait(false);
                _activeTabId = EvaluationTabId;
                // Reaching Evaluation turns the button into "Save", so the next press submits.
                NextButtonText = "Save";
                break;
        }

        // Any move forward leaves a tab to go back to, so Previous is enabled.
        PrevButtonDisabled = false;
    }

    /// <summary>
    /// Keeps the button text in step when the user clicks a tab header directly: "Save" on
    /// Evaluation, "Next" elsewhere.
    /// </summary>
    private void OnTabSelectionChanged(string activeTabId)
    {
        if (!activeTabId.Equals(EvaluationTabId))
        {
            NextButtonText = "Next";
        }
        else
        {
            NextButtonText = "Save";
        }
    }

    #endregion

    /// <summary>
    /// The list view asks for a larger page instead of a new page number, so the filter's page size
    /// grows and page 1 is refetched with more rows.
    /// </summary>
    private async Task OnLoadMoreAsync(int pageSize)
    {
        ListViewPageSize = pageSize;
        DailyLessonPlanFilter.PageSize = pageSize;
        await RefreshLessonPlansAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// False closes the details dialog. True, the Print button, converts the element with
    /// LessonPlanDetailId to a PDF and opens it in the previewer, leaving the dialog open.
    /// </summary>
    private async Task OnDetailsSubmitAsync(bool status)
    {
        if (!status)
        {
            ShowDetailsDialog = false;
            return;
        }

        var pdfUrl = await JsInteropService.HtmlToPdf(LessonPlanDetailId).ConfigureAwait(false);
        Previewer.OpenPreviewer(pdfUrl, "Terminal Lesson Plan");
    }

    #region RENDERING

    /// <summary>
    /// True only when the submenu's permission list contains the permission; a null submenu or list
    /// gives false.
    /// </summary>
    private bool HasPermission(PermissionType permission) =>
        SubMenu?.OperationPermissions?.Contains(permission) == true;

    /// <summary>
    /// Admins without section and group selection have four fields in a row (Date, Class, Subject,
    /// Teacher), so each takes col-md-3; otherwise col-md-4. col-6 puts two fields per row on small
    /// screens.
    /// </summary>
    private string FormColumnClass => (!EnableSectionGroupsSelection && IsAdmin ? "col-md-3" : "col-md-4") + " col-6";

    /// <summary>
    /// Sequence numbers are fixed literals, so the renderer can match frames between renders. Each
    /// branch uses its own range so that no number repeats within one fragment.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The export spinner is drawn in addition to the page content, not instead of it.
        if (ShowExportSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.AddComponentParameter(1, "Label", "Exporting...");
            builder.AddComponentParameter(2, "Centered", true);
            builder.CloseComponent();
        }

        // While the page spinner shows, the card, filters and grid are skipped, but the three
        // dialogs below still render.
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(3);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card");
            builder.AddAttribute(6, "style", "border-top: 3px solid #002a5c");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "card-header py-1 px-2");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "d-flex gap-1 align-items-md-end flex-column flex-md-row");

            if (ShowActions)
            {
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "d-flex gap-1");
                // One button per submenu action. Its click hands this component and the action's
                // Function to ActionService, and its disabled state comes from the action's
                // Method.
                foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
                {
                    builder.OpenComponent<ScomsButton>(13);
                    builder.AddComponentParameter(14, "Title", action?.Title);
                    builder.AddComponentParameter(15, "TooltipPosition", TooltipPosition.Bottom);
                    builder.AddComponentParameter(16, "ButtonClass", action?.ButtonClass);
                    builder.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                    builder.AddComponentParameter(18, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                    builder.AddAttribute(19, "ChildContent", (RenderFragment)(builder2 =>
                    {
                        builder2.OpenElement(20, "i");
                        builder2.AddAttribute(21, "class", action?.Icon);
                        builder2.CloseElement();
                    }));
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<CYRODEXNepaliDateRangePicker>(24);
            builder.AddComponentParameter(25, "OnDateRangeChanged", EventCallback.Factory.Create<NepaliDateRange>(this, OnDateRangeChangedAsync));
            builder.AddComponentParameter(26, "Width", "300px");
            builder.AddComponentParameter(27, "MobileWidth", "100%");
            // The picker starts from the filter's dates, so it shows the range that was last
            // fetched.
            builder.AddComponentParameter(28, "FromDate", DailyLessonPlanFilter.FromDate);
            builder.AddComponentParameter(29, "ToDate", DailyLessonPlanFilter.ToDate);
            builder.CloseComponent();
            builder.CloseElement();

            // Three filter layouts: the student profile gets only a subject dropdown, the default
            // gets class and subject, and section and group selection adds section and group-type
            // dropdowns.
            if (ForStudentProfile)
            {
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "flex-grow-1 flex-md-grow-0");
                if (ShowGridFilterSpinner)
                {
                    builder.OpenComponent<ScomsSkeleton>(32);
                    builder.AddComponentParameter(33, "Width", "300px");
                    builder.AddComponentParameter(34, "Height", "40px");
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<ScomsDropdownList<int, DtoForClassSubject>>(35);
                    builder.AddComponentParameter(36, "EnableFilter", true);
                    builder.AddComponentParameter(37, "Clearable", true);
                    builder.AddComponentParameter(38, "GetItemValue", new Func<DtoForClassSubject, int>(item => item.SubjectId));
                    builder.AddComponentParameter(39, "GetItemText", new Func<DtoForClassSubject, string>(item => item.SubjectName));
                    builder.AddComponentParameter(40, "SelectedValue", DailyLessonPlanFilter.SubjectId);
                    builder.AddComponentParameter(41, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnGridSubjectChangedAsync));
                    builder.AddComponentParameter(42, "Placeholder", "Subject");
                    // One entry per SubjectId, so a subject listed more than once appears once.
                    builder.AddComponentParameter(43, "DataSource", GridSubjects?.DistinctBy(x => x.SubjectId));
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }
            else if (!EnableSectionGroupsSelection)
            {
                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "d-flex gap-1 align-items-end");

                builder.OpenElement(46, "div");
                builder.AddAttribute(47, "class", "flex-grow-1 flex-md-grow-0");
                builder.OpenComponent<ScomsDropdownList<int, DtoForStudentClasses>>(48);
                builder.AddComponentParameter(49, "Label", "Class");
                builder.AddComponentParameter(50, "EnableFilter", true);
                builder.AddComponentParameter(51, "Clearable", true);
                builder.AddComponentParameter(52, "GetItemValue", new Func<DtoForStudentClasses, int>(item => item.ClassId));
                builder.AddComponentParameter(53, "GetItemText", new Func<DtoForStudentClasses, string>(item => item.ClassName));
                builder.AddComponentParameter(54, "SelectedValue", DailyLessonPlanFilter.ClassId);
                builder.AddComponentParameter(55, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnGridClassChangedAsync));
                builder.AddComponentParameter(56, "Placeholder", "Class");
                builder.AddComponentParameter(57, "DataSource", GridClasses.DistinctBy(x => x.ClassId));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(59, "div");
                builder.AddAttribute(60, "class", "flex-grow-1 flex-md-grow-0");
                if (ShowGridFilterSpinner)
                {
                    builder.OpenComponent<ScomsSkeleton>(61);
                    builder.AddComponentParameter(62, "Width", "300px");
                    builder.AddComponentParameter(63, "Height", "40px");
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<ScomsDropdownList<int, DtoForClassSubject>>(64);
                    builder.AddComponentParameter(65, "Label", "Subject");
                    builder.AddComponentParameter(66, "EnableFilter", true);
                    builder.AddComponentParameter(67, "Clearable", true);
                    builder.AddComponentParameter(68, "GetItemValue", new Func<DtoForClassSubject, int>(item => item.SubjectId));
                    builder.AddComponentParameter(69, "GetItemText", new Func<DtoForClassSubject, string>(item => item.SubjectName));
                    builder.AddComponentParameter(70, "SelectedValue", DailyLessonPlanFilter.SubjectId);
                    builder.AddComponentParameter(71, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnGridSubjectChangedAsync));
                    builder.AddComponentParameter(72, "Placeholder", "Subject");
                    builder.AddComponentParameter(73, "DataSource", GridSubjects?.DistinctBy(x => x.SubjectId));
                    builder.CloseComponent();
                }
                builder.CloseElement();

                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(74, "div");
                builder.AddAttribute(75, "class", "d-flex gap-1 align-items-end");

                builder.OpenElement(76, "div");
                builder.AddAttribute(77, "class", "flex-grow-1 flex-md-grow-0");
                builder.OpenComponent<ScomsDropdownList<int, DtoForStudentClasses>>(78);
                builder.AddComponentParameter(79, "Label", "Class");
                builder.AddComponentParameter(80, "EnableFilter", true);
                builder.AddComponentParameter(81, "Clearable", true);
                builder.AddComponentParameter(82, "GetItemValue", new Func<DtoForStudentClasses, int>(item => item.ClassId));
                builder.AddComponentParameter(83, "GetItemText", new Func<DtoForStudentClasses, string>(item => item.ClassName));
                builder.AddComponentParameter(84, "SelectedValue", DailyLessonPlanFilter.ClassId);
                builder.AddComponentParameter(85, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnGridClassChangedAsync));
                builder.AddComponentParameter(86, "Placeholder", "Class");
                builder.AddComponentParameter(87, "DataSource", GridClasses.DistinctBy(x => x.ClassId));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(89, "div");
                builder.AddAttribute(90, "class", "flex-grow-1 flex-md-grow-0");
                if (ShowGridFilterSpinner)
                {
                    builder.OpenComponent<ScomsSkeleton>(91);
                    builder.AddComponentParameter(92, "Width", "300px");
                    builder.AddComponentParameter(93, "Height", "40px");
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<ScomsDropdownList<int, DtoForStudentSection>>(94);
                    builder.AddComponentParameter(95, "Label", "Section");
                    builder.AddComponentParameter(96, "EnableFilter", true);
                    builder.AddComponentParameter(97, "Clearable", true);
                    builder.AddComponentParameter(98, "GetItemValue", new Func<DtoForStudentSection, int>(item => item.SectionID));
                    builder.AddComponentParameter(99, "GetItemText", new Func<DtoForStudentSection, string>(item => item.SectionName));
                    builder.AddComponentParameter(100, "SelectedValue", DailyLessonPlanFilter.SectionId);
                    builder.AddComponentParameter(101, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnGridSectionChangedAsync));
                    builder.AddComponentParameter(102, "Placeholder", "Section");
                    builder.AddComponentParameter(103, "DataSource", GridSections);
                    builder.CloseComponent();
                }
                builder.CloseElement();

                builder.CloseElement();

                builder.OpenElement(105, "div");
                builder.AddAttribute(106, "class", "d-flex align-items-end gap-1 flex-grow-1");

                builder.OpenElement(107, "div");
                builder.AddAttribute(108, "class", "flex-grow-1 flex-md-grow-0");
                if (ShowGridFilterSpinner)
                {
                    builder.OpenComponent<ScomsSkeleton>(109);
                    builder.AddComponentParameter(110, "Width", "300px");
                    builder.AddComponentParameter(111, "Height", "40px");
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<ScomsDropdownList<int, DtoForGroupType>>(112);
                    builder.AddComponentParameter(113, "Label", "Group Type");
                    builder.AddComponentParameter(114, "EnableFilter", true);
                    builder.AddComponentParameter(115, "Clearable", true);
                    builder.AddComponentParameter(116, "GetItemValue", new Func<DtoForGroupType, int>(item => item.GroupID));
                    builder.AddComponentParameter(117, "GetItemText", new Func<DtoForGroupType, string>(item => item.GroupType));
                    builder.AddComponentParameter(118, "SelectedValue", DailyLessonPlanFilter.GroupId);
                    builder.AddComponentParameter(119, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnGridGroupChangedAsync));
                    builder.AddComponentParameter(120, "Placeholder", "Group Type");
                    builder.AddComponentParameter(121, "DataSource", GridGroupTypes);
                    builder.CloseComponent();
                }
                builder.CloseElement();

                builder.OpenElement(123, "div");
                builder.AddAttribute(124, "class", "flex-grow-1 flex-md-grow-0");
                if (ShowGridFilterSpinner)
                {
                    builder.OpenComponent<ScomsSkeleton>(125);
                    builder.AddComponentParameter(126, "Width", "300px");
                    builder.AddComponentParameter(127, "Height", "40px");
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<ScomsDropdownList<int, DtoForClassSubject>>(128);
                    builder.AddComponentParameter(129, "Label", "Subject");
                    builder.AddComponentParameter(130, "EnableFilter", true);
                    builder.AddComponentParameter(131, "Clearable", true);
                    builder.AddComponentParameter(132, "GetItemValue", new Func<DtoForClassSubject, int>(item => item.SubjectId));
                    builder.AddComponentParameter(133, "GetItemText", new Func<DtoForClassSubject, string>(item => item.SubjectName));
                    builder.AddComponentParameter(134, "SelectedValue", DailyLessonPlanFilter.SubjectId);
                    builder.AddComponentParameter(135, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnGridSubjectChangedAsync));
                    builder.AddComponentParameter(136, "Placeholder", "Subject");
                    builder.AddComponentParameter(137, "DataSource", GridSubjects?.DistinctBy(x => x.SubjectId));
                    builder.CloseComponent();
                }
                builder.CloseElement();

                builder.CloseElement();
            }

            // An empty auto-margin div pushes the search box to the right end of the bar.
            builder.AddMarkupContent(138, "<div class=\"mx-auto\"></div>");
            builder.OpenElement(139, "div");
            builder.AddAttribute(140, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<ScomsTextBox>(141);
            builder.AddComponentParameter(142, "Placeholder", "Search");
            builder.AddComponentParameter(143, "OnInput", EventCallback.Factory.Create<string>(this, LessonPlanGlobalSearchAsync));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Mobile shows a card list with load-more paging; other devices show the sortable,
            // paged grid whose instance is captured below.
            if (ScomsConfig.IsMobileDevice)
            {
                builder.OpenComponent<ScomsListViewComponent<DtoForDailyLessonPlan>>(144);
                builder.AddComponentParameter(145, "OnListItemClick", EventCallback.Factory.Create<DtoForDailyLessonPlan>(this, OpenLessonPlanDetails));
                builder.AddComponentParameter(146, "DividerWidth", "94%");
                builder.AddComponentParameter(147, "DataSource", DailyLessonPlans);
                // The list view takes a nullable int total, taken from the first row's TotalCount
                // or 0.
                builder.AddComponentParameter(148, "TotalCount", (int?)(DailyLessonPlans?.FirstOrDefault()?.TotalCount ?? 0));
                builder.AddComponentParameter(149, "PageSize", ListViewPageSize);
                builder.AddComponentParameter(150, "OnLoadMore", EventCallback.Factory.Create<int>(this, OnLoadMoreAsync));
                builder.AddComponentParameter(151, "CssClass", "mt-1");
                builder.AddComponentParameter(152, "Style", "background-color: whitesmoke");
                // Each list item is drawn by BuildLessonPlanListItem with the row as context.
                builder.AddAttribute(153, "Template", (RenderFragment<DtoForDailyLessonPlan>)(context => builder2 => BuildLessonPlanListItem(builder2, context)));
                builder.CloseComponent();
            }
            else
            {
                // Numbering jumps to 236 because the list-item helper uses 154 to 235.
                builder.OpenComponent<ScomsGridView<DtoForDailyLessonPlan>>(236);
                builder.AddComponentParameter(237, "DataSource", DailyLessonPlans);
                builder.AddComponentParameter(238, "EnableSorting", true);
                builder.AddComponentParameter(239, "EnableDynamicPagination", true);
                // Page size and page number come from the filter, so the grid shows the page the
                // server returned.
                builder.AddComponentParameter(240, "PageSize", DailyLessonPlanFilter.PageSize);
                builder.AddComponentParameter(241, "CurrentPage", DailyLessonPlanFilter.PageNumber);
                builder.AddComponentParameter(242, "TotalRows", DailyLessonPlans?.FirstOrDefault()?.TotalCount ?? 0);
                builder.AddComponentParameter(243, "OnSort", EventCallback.Factory.Create<ScomsGridView<DtoForDailyLessonPlan>.GridSort>(this, OnLessonPlanSortAsync));
                builder.AddComponentParameter(244, "OnPageChanged", EventCallback.Factory.Create<int>(this, OnLessonPlanPageChangedAsync));
                builder.AddComponentParameter(245, "SortField", GridSort.Field);
                builder.AddComponentParameter(246, "SortingMode", GridSort.SortingMode);
                builder.AddComponentParameter(247, "EnablePagination", true);
                builder.AddAttribute(248, "ChildContent", (RenderFragment)(builder2 =>
                {
                    builder2.OpenComponent<GridColumns>(249);
                    builder2.AddAttribute(250, "ChildContent", (RenderFragment)(builder3 =>
                    {
                        builder3.OpenComponent<GridColumn>(251);
                        builder3.AddComponentParameter(252, "Heading", "Class");
                        builder3.AddComponentParameter(253, "Field", "ClassName");
                        builder3.CloseComponent();

                        if (EnableSectionGroupsSelection)
                        {
                            builder3.OpenComponent<GridColumn>(254);
                            builder3.AddComponentParameter(255, "Heading", "Section");
                            builder3.AddComponentParameter(256, "Field", "SectionName");
                            builder3.CloseComponent();

                            builder3.OpenComponent<GridColumn>(258);
                            builder3.AddComponentParameter(259, "Heading", "Group Type");
                            builder3.AddComponentParameter(260, "Field", "GroupName");
                            builder3.CloseComponent();
                        }

                        builder3.OpenComponent<GridColumn>(261);
                        builder3.AddComponentParameter(262, "Heading", "Teacher");
                        builder3.AddComponentParameter(263, "Field", "TeacherName");
                        builder3.CloseComponent();

                        builder3.OpenComponent<GridColumn>(265);
                        builder3.AddComponentParameter(266, "Heading", "Subject");
                        builder3.AddComponentParameter(267, "Field", "SubjectName");
                        builder3.CloseComponent();

                        builder3.OpenComponent<GridColumn>(269);
                        builder3.AddComponentParameter(270, "Heading", "Lesson/Unit");
                        builder3.AddComponentParameter(271, "Field", "Lesson");
                        builder3.CloseComponent();

                        builder3.OpenComponent<GridColumn>(273);
                        // The action buttons are left out of PDF and Excel exports.
                        builder3.AddComponentParameter(274, "Exportable", false);
                        builder3.AddComponentParameter(275, "Heading", "Action");
                        builder3.AddAttribute(276, "Template", (RenderFragment<object>)(context => builder4 => BuildLessonPlanGridActions(builder4, context as DtoForDailyLessonPlan)));
                        builder3.CloseComponent();
                    }));
                    builder2.CloseComponent();
                }));
                // Captures the rendered grid so spinners, sorted rows and export columns can be
                // read from it.
                builder.AddComponentReferenceCapture(295, value => DailyLessonPlansGridView = (ScomsGridView<DtoForDailyLessonPlan>)value);
                builder.CloseComponent();
            }
        }

        // The dialogs are always in the tree; their ShowDialog parameters decide whether they are
        // visible.
        BuildEntryDialog(builder);
        BuildDeleteDialog(builder);
        BuildDetailsDialog(builder);
    }

    /// <summary>
    /// Draws one mobile list item: labeled fields, edit and delete buttons unless in
    /// student-profile mode, and a shortened lesson line on mobile.
    /// </summary>
    private void BuildLessonPlanListItem(RenderTreeBuilder builder, DtoForDailyLessonPlan context)
    {
        builder.OpenElement(154, "div");
        builder.AddAttribute(155, "class", "d-flex gap-2 align-items-center pt-2");

        if (EnableSectionGroupsSelection)
        {
            builder.OpenElement(156, "div");
            builder.AddAttribute(157, "class", "d-flex flex-grow-1 gap-1");

            builder.OpenElement(158, "div");
            builder.AddAttribute(159, "class", "flex-grow-1");
            // BuildLabeledValue uses four sequence numbers from its start, so the starts are
            // spaced five apart to stay unique.
            BuildLabeledValue(builder, 160, "Class: ", context?.ClassName);
            BuildLabeledValue(builder, 165, "Section: ", context?.SectionName);
            BuildLabeledValue(builder, 170, "Group: ", context?.GroupName);
            builder.CloseElement();

            builder.OpenElement(175, "div");
            builder.AddAttribute(176, "class", "flex-grow-1");
            BuildLabeledValue(builder, 177, "Teacher: ", context?.TeacherName);
            BuildLabeledValue(builder, 182, "Subject: ", context?.SubjectName);
            BuildLabeledValue(builder, 187, "Lesson/Unit: ", context?.Lesson);
            builder.CloseElement();

            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(191, "div");
            builder.AddAttribute(192, "class", "d-flex flex-grow-1 gap-1");

            builder.OpenElement(193, "div");
            builder.AddAttribute(194, "class", "flex-grow-1");
            BuildLabeledValue(builder, 195, "Date: ", context?.Date);
            BuildLabeledValue(builder, 200, "Class: ", context?.ClassName);
            builder.CloseElement();

            builder.OpenElement(205, "div");
            builder.AddAttribute(206, "class", "flex-grow-1");
            BuildLabeledValue(builder, 207, "Teacher: ", context?.TeacherName);
            BuildLabeledValue(builder, 212, "Subject: ", context?.SubjectName);
            builder.CloseElement();

            builder.CloseElement();
        }

        // The student profile is read-only here, so edit and delete buttons are not drawn.
        if (!ForStudentProfile)
        {
            builder.OpenElement(216, "div");
            builder.AddAttribute(217, "class", "d-flex align-items-end flex-column gap-1");

            if (HasPermission(PermissionType.Edit))
            {
                builder.OpenComponent<ScomsButton>(218);
                builder.AddComponentParameter(219, "Title", "Edit Daily Lesson Plan");
                builder.AddComponentParameter(220, "ButtonClass", "m-0 p-0 brand-color border-0");
                builder.AddComponentParameter(221, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenLessonPlanEntryPanelAsync(context)));
                builder.AddAttribute(222, "ChildContent", (RenderFragment)(builder2 => builder2.AddMarkupContent(223, "<i class=\"fa fa-edit\"></i>")));
                builder.CloseComponent();
            }

            if (HasPermission(PermissionType.Delete))
            {
                builder.OpenComponent<ScomsButton>(224);
                builder.AddComponentParameter(225, "Title", "Edit Daily Lesson Plan");
                builder.AddComponentParameter(226, "ButtonClass", "m-0 p-0 text-danger border-0");
                builder.AddComponentParameter(227, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDeleteConfirmation(context)));
                builder.AddAttribute(228, "ChildContent", (RenderFragment)(builder2 => builder2.AddMarkupContent(229, "<i class=\"fa fa-trash\"></i>")));
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        builder.CloseElement();

        if (ScomsConfig.IsMobileDevice)
        {
            builder.OpenElement(230, "div");
            builder.OpenElement(231, "p");
            builder.AddContent(232, "Lesson/Unit: ");
            builder.OpenElement(233, "strong");
            // Lessons of up to 60 characters are shown whole; longer ones go through the string
            // helper with a limit of 60. A null lesson makes the comparison false and also goes to
            // the helper.
            if (context?.Lesson?.Length <= 60)
            {
                builder.AddContent(234, context?.Lesson);
            }
            else
            {
                builder.AddContent(235, CYRODEX.Shared.StringHelper.StringHelper.CustomTextLingth(context?.Lesson, 60));
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Renders "label" followed by a bold value inside a paragraph, using sequence through sequence
    /// + 3.
    /// </summary>
    private static void BuildLabeledValue(RenderTreeBuilder builder, int sequence, string label, string value)
    {
        builder.OpenElement(sequence, "p");
        builder.AddContent(sequence + 1, label);
        builder.OpenElement(sequence + 2, "strong");
        builder.AddContent(sequence + 3, value);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Draws the grid's action cell. Each button appears only when the submenu grants View, Edit or
    /// Delete.
    /// </summary>
    private void BuildLessonPlanGridActions(RenderTreeBuilder builder, DtoForDailyLessonPlan lessonPlan)
    {
        if (HasPermission(PermissionType.View))
        {
            builder.OpenComponent<ScomsButton>(277);
            builder.AddComponentParameter(278, "Title", "Details");
            builder.AddComponentParameter(279, "ButtonClass", "m-0 p-0 brand-color border-0");
            builder.AddComponentParameter(280, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenLessonPlanDetails(lessonPlan)));
            builder.AddAttribute(281, "ChildContent", (RenderFragment)(builder2 => builder2.AddMarkupContent(282, "<i class=\"fa fa-eye\"></i>")));
            builder.CloseComponent();
        }

        if (HasPermission(PermissionType.Edit))
        {
            builder.OpenComponent<ScomsButton>(283);
            builder.AddComponentParameter(284, "Title", "Edit Yearly Lesson Plan");
            builder.AddComponentParameter(285, "ButtonClass", "m-0 p-0 brand-color border-0");
            builder.AddComponentParameter(286, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenLessonPlanEntryPanelAsync(lessonPlan)));
            builder.AddAttribute(287, "ChildContent", (RenderFragment)(builder2 => builder2.AddMarkupContent(288, "<i class=\"fa fa-edit\"></i>")));
            builder.CloseComponent();
        }

        if (HasPermission(PermissionType.Delete))
        {
            builder.OpenComponent<ScomsButton>(289);
            builder.AddComponentParameter(290, "Title", "Edit Yearly Lesson Plan");
            builder.AddComponentParameter(291, "ButtonClass", "m-0 p-0 text-danger border-0");
            builder.AddComponentParameter(292, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDeleteConfirmation(lessonPlan)));
            builder.AddAttribute(293, "ChildContent", (RenderFragment)(builder2 => builder2.AddMarkupContent(294, "<i class=\"fa fa-trash\"></i>")));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Renders the entry dialog: a spinner while loading, otherwise the five-tab wizard, plus a
    /// footer with Previous and Next/Save.
    /// </summary>
    private void BuildEntryDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsDialog>(296);
        builder.AddComponentParameter(297, "Width", "1000px");
        // Closing only hides the dialog; DailyLessonPlan keeps its values until the next opening
        // replaces them.
        builder.AddComponentParameter(298, "OnClose", EventCallback.Factory.Create<bool>(this, () => ShowEntryPanel = false));
        builder.AddComponentParameter(299, "ShowDialog", ShowEntryPanel);
        builder.AddAttribute(300, "Title", (RenderFragment)(builder2 => builder2.AddContent(301, EntryPanelTitle)));
        builder.AddAttribute(302, "ChildContent", (RenderFragment)(builder2 =>
        {
            // While loading, the spinner replaces the tabs, and the early return ends this
            // fragment.
            if (ShowPanelSpinner)
            {
                builder2.OpenComponent<ScomsSpinner>(303);
                builder2.CloseComponent();
                return;
            }

            builder2.OpenComponent<ScomsTabs>(304);
            builder2.AddComponentParameter(305, "OnSelectionChange", EventCallback.Factory.Create<string>(this, OnTabSelectionChanged));
            builder2.AddComponentParameter(306, "BackgroundColor", ScomsConfig.ColorPalette?.Secondary);
            builder2.AddComponentParameter(307, "ActiveTabId", _activeTabId);
            // Two-way binding, so a tab clicked in the strip updates _activeTabId, which PrevTab
            // and NextTabAsync switch on.
            builder2.AddComponentParameter(308, "ActiveTabIdChanged", EventCallback.Factory.Create<string>(this, (string value) => _activeTabId = value));
            builder2.AddAttribute(309, "ChildContent", (RenderFragment)(builder3 =>
            {
                builder3.OpenComponent<ScomsTab>(310);
                builder3.AddComponentParameter(311, "Text", "Lesson");
                builder3.AddComponentParameter(312, "Id", LessonTabId);
                builder3.AddComponentParameter(313, "IsDisabled", DisableLessonTab);
                builder3.AddAttribute(314, "ChildContent", (RenderFragment)BuildLessonTab);
                builder3.CloseComponent();

                builder3.OpenComponent<ScomsTab>(413);
                builder3.AddComponentParameter(414, "Text", "Teaching Materials");
                builder3.AddComponentParameter(415, "Id", MaterialsTabId);
                builder3.AddComponentParameter(416, "IsDisabled", DisableMaterialsTab);
                // The content getter reads DailyLessonPlan when the tab renders, so an edited plan
                // opens with its saved HTML.
                builder3.AddAttribute(417, "ChildContent", (RenderFragment)(builder4 =>
                    BuildRichEditor(builder4, "Write Teaching Materials...", () => DailyLessonPlan?.TeachingMaterials, editor => TeachingMaterialsRichEditorRef = editor)));
                builder3.CloseComponent();

                builder3.OpenComponent<ScomsTab>(452);
                builder3.AddComponentParameter(453, "Text", "Teaching Methodology");
                builder3.AddComponentParameter(454, "Id", MethodologyTabId);
                builder3.AddComponentParameter(455, "IsDisabled", DisableMethodologyTab);
                builder3.AddAttribute(456, "ChildContent", (RenderFragment)(builder4 =>
                    BuildRichEditor(builder4, "Write Teaching Methodology...", () => DailyLessonPlan?.TeachingMethodology, editor => TeachingMethodologyEditorRef = editor)));
                builder3.CloseComponent();

                builder3.OpenComponent<ScomsTab>(491);
                builder3.AddComponentParameter(492, "Text", "Objectives");
                builder3.AddComponentParameter(493, "Id", ObjectivesTabId);
                builder3.AddComponentParameter(494, "IsDisabled", DisableObjectivesTab);
                builder3.AddAttribute(495, "ChildContent", (RenderFragment)(builder4 =>
                    BuildRichEditor(builder4, "Write Objectives...", () => DailyLessonPlan?.Objectives, editor => ObjectivesEditorRef = editor)));
                builder3.CloseComponent();

                builder3.OpenComponent<ScomsTab>(530);
                builder3.AddComponentParameter(531, "Text", "Evaluation");
                builder3.AddComponentParameter(532, "Id", EvaluationTabId);
                builder3.AddComponentParameter(533, "IsDisabled", DisableEvaluationTab);
                builder3.AddAttribute(534, "ChildContent", (RenderFragment)(builder4 =>
                    BuildRichEditor(builder4, "Write Evaluation...", () => DailyLessonPlan?.Evaluation, editor => EvaluationEditorRef = editor)));
                builder3.CloseComponent();
            }));
            builder2.CloseComponent();
        }));
        builder.AddAttribute(568, "FooterTemplate", (RenderFragment)(builder2 =>
        {
            builder2.OpenElement(569, "div");
            builder2.AddAttribute(570, "class", "d-flex flex-grow-1 gap-1");
            builder2.AddMarkupContent(571, "<div class=\"mx-auto\"></div>");

            builder2.OpenComponent<ScomsButton>(572);
            builder2.AddComponentParameter(573, "ButtonClass", "btn-secondary");
            builder2.AddComponentParameter(574, "IsDisabled", PrevButtonDisabled);
            builder2.AddComponentParameter(575, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, PrevTab));
            builder2.AddAttribute(576, "ChildContent", (RenderFragment)(builder3 => builder3.AddMarkupContent(577, "<i class=\"fa fa-arrow-left\"></i> Previous")));
            builder2.CloseComponent();

            builder2.OpenComponent<ScomsButton>(579);
            // Disabled while saving and until DisablePrimaryBtn finds the required Lesson-tab
            // fields filled.
            builder2.AddComponentParameter(580, "IsDisabled", NextButtonDisabled || DisablePrimaryBtn());
            builder2.AddComponentParameter(581, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NextTabAsync));
            builder2.AddAttribute(582, "ChildContent", (RenderFragment)(builder3 =>
            {
                builder3.OpenElement(583, "span");
                builder3.AddAttribute(584, "class", "me-1");
                builder3.AddContent(585, NextButtonText);
                builder3.CloseElement();
                // "Next" gets an arrow icon; any other text, such as "Save" or "Saving...", gets a
                // floppy-disk icon.
                if (NextButtonText.Equals("Next"))
                {
                    builder3.AddMarkupContent(586, "<i class=\"fa fa-arrow-right\"></i>");
                }
                else
                {
                    builder3.AddMarkupContent(587, "<i class=\"fa fa-floppy-disk\"></i>");
                }
            }));
            builder2.CloseComponent();

            builder2.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders the Lesson tab: date, class, optional section and group, subject, an admin-only
    /// teacher picker and the lesson text, all bound to DailyLessonPlan.
    /// </summary>
    private void BuildLessonTab(RenderTreeBuilder builder)
    {
        builder.OpenElement(315, "div");
        builder.AddAttribute(316, "class", "row g-2 ");

        builder.OpenElement(317, "div");
        builder.AddAttribute(318, "class", FormColumnClass);
        // The asterisk marks the date as required, which DisablePrimaryBtn enforces.
        builder.AddMarkupContent(319, "<label class=\"scoms-label\">Date<span class=\"text-danger\">*</span></label>");
        builder.OpenComponent<DatePickerComponent>(320);
        builder.AddComponentParameter(321, "SelectedDate", DailyLessonPlan.Date);
        builder.AddComponentParameter(322, "OnSelect", EventCallback.Factory.Create<string>(this, OnDateSelect));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(324, "div");
        builder.AddAttribute(325, "class", FormColumnClass);
        builder.OpenComponent<ScomsDropdownList<int, DtoForStudentClasses>>(326);
        builder.AddComponentParameter(327, "Label", "Class");
        builder.AddComponentParameter(328, "EnableFilter", true);
        builder.AddComponentParameter(329, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(330, "GetItemValue", new Func<DtoForStudentClasses, int>(item => item.ClassId));
        builder.AddComponentParameter(331, "GetItemText", new Func<DtoForStudentClasses, string>(item => item.ClassName));
        builder.AddComponentParameter(332, "SelectedValue", DailyLessonPlan.ClassId);
        builder.AddComponentParameter(333, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnClassChangedAsync));
        builder.AddComponentParameter(334, "Placeholder", "Class");
        builder.AddComponentParameter(335, "DataSource", FormClasses.DistinctBy(x => x.ClassId));
        builder.CloseComponent();
        builder.CloseElement();

        if (EnableSectionGroupsSelection)
        {
            builder.OpenElement(336, "div");
            // Section and group use a fixed col-md-4, since FormColumnClass only changes when
            // section and group selection is off.
            builder.AddAttribute(337, "class", "col-md-4 col-6");
            if (ShowFormFilterSpinner)
            {
                builder.OpenComponent<ScomsSkeleton>(338);
                builder.AddComponentParameter(339, "Width", "100%");
                builder.AddComponentParameter(340, "Height", "50px");
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<ScomsDropdownList<int, DtoForStudentSection>>(341);
                builder.AddComponentParameter(342, "Label", "Section");
                builder.AddComponentParameter(343, "EnableFilter", true);
                builder.AddComponentParameter(344, "EnableRequiredSymbol", true);
                builder.AddComponentParameter(345, "GetItemValue", new Func<DtoForStudentSection, int>(item => item.SectionID));
                builder.AddComponentParameter(346, "GetItemText", new Func<DtoForStudentSection, string>(item => item.SectionName));
                builder.AddComponentParameter(347, "Placeholder", "Section");
                builder.AddComponentParameter(348, "DataSource", FormSections);
                builder.AddComponentParameter(349, "SelectedValue", DailyLessonPlan.SectionId);
                builder.AddComponentParameter(350, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, (int value) => DailyLessonPlan.SectionId = value));
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.OpenElement(352, "div");
            builder.AddAttribute(353, "class", "col-md-4 col-6");
            if (ShowFormFilterSpinner)
            {
                builder.OpenComponent<ScomsSkeleton>(354);
                builder.AddComponentParameter(355, "Width", "100%");
                builder.AddComponentParameter(356, "Height", "50px");
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<ScomsDropdownList<int, DtoForGroupType>>(357);
                builder.AddComponentParameter(358, "Label", "Group Type");
                builder.AddComponentParameter(359, "EnableFilter", true);
                builder.AddComponentParameter(360, "EnableRequiredSymbol", true);
                builder.AddComponentParameter(361, "GetItemValue", new Func<DtoForGroupType, int>(item => item.GroupID));
                builder.AddComponentParameter(362, "GetItemText", new Func<DtoForGroupType, string>(item => item.GroupType));
                builder.AddComponentParameter(363, "Placeholder", "Group Type");
                builder.AddComponentParameter(364, "DataSource", FormGroupTypes);
                builder.AddComponentParameter(365, "SelectedValue", DailyLessonPlan.GroupId);
                builder.AddComponentParameter(366, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, (int value) => DailyLessonPlan.GroupId = value));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        builder.OpenElement(367, "div");
        builder.AddAttribute(368, "class", FormColumnClass);
        if (ShowSubjectSpinner)
        {
            builder.OpenComponent<ScomsSkeleton>(369);
            builder.AddComponentParameter(370, "Width", "100%");
            builder.AddComponentParameter(371, "Height", "50px");
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<ScomsDropdownList<int, DtoForClassSubject>>(372);
            builder.AddComponentParameter(373, "Label", "Subject");
            builder.AddComponentParameter(374, "EnableFilter", true);
            builder.AddComponentParameter(375, "EnableRequiredSymbol", true);
            builder.AddComponentParameter(376, "GetItemValue", new Func<DtoForClassSubject, int>(item => item.SubjectId));
            builder.AddComponentParameter(377, "GetItemText", new Func<DtoForClassSubject, string>(item => item.SubjectName));
            builder.AddComponentParameter(378, "Placeholder", "Subject");
            builder.AddComponentParameter(379, "DataSource", FormSubjects?.DistinctBy(x => x.SubjectId));
            builder.AddComponentParameter(380, "SelectedValue", DailyLessonPlan.SubjectId);
            builder.AddComponentParameter(381, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, (int value) => DailyLessonPlan.SubjectId = value));
            builder.CloseComponent();
        }
        builder.CloseElement();

        // Shows the Teacher picker only to users whose authentication state has the Admin or
        // SuperAdmin role, given as a comma-separated list.
        builder.OpenComponent<AuthorizeView>(383);
        builder.AddComponentParameter(384, "Roles", EnumHelper.GetDescription(RolesOfUser.Admin) + "," + EnumHelper.GetDescription(RolesOfUser.SuperAdmin));
        builder.AddAttribute(385, "Authorized", (RenderFragment<AuthenticationState>)(context => builder2 =>
        {
            builder2.OpenElement(386, "div");
            builder2.AddAttribute(387, "class", FormColumnClass);
            if (ShowFormFilterSpinner)
            {
                builder2.OpenComponent<ScomsSkeleton>(388);
                builder2.AddComponentParameter(389, "Width", "100%");
                builder2.AddComponentParameter(390, "Height", "50px");
                builder2.CloseComponent();
            }
            else
            {
                builder2.OpenComponent<ScomsDropdownList<int, DtoForEmployeeDashboard>>(391);
                builder2.AddComponentParameter(392, "Label", "Teacher");
                builder2.AddComponentParameter(393, "EnableFilter", true);
                builder2.AddComponentParameter(394, "EnableRequiredSymbol", true);
                builder2.AddComponentParameter(395, "GetItemValue", new Func<DtoForEmployeeDashboard, int>(item => item.StaffId));
                builder2.AddComponentParameter(396, "GetItemText", new Func<DtoForEmployeeDashboard, string>(item => item.FirstName + " " + item.LastName));
                builder2.AddComponentParameter(397, "Placeholder", "Teacher");
                // Employees is loaded only for admins, matching the roles this view allows.
                builder2.AddComponentParameter(398, "DataSource", Employees);
                builder2.AddComponentParameter(399, "SelectedValue", DailyLessonPlan.TeacherId);
                builder2.AddComponentParameter(400, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, (int value) => DailyLessonPlan.TeacherId = value));
                builder2.CloseComponent();
            }
            builder2.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenElement(402, "div");
        builder.AddAttribute(403, "class", "col-md-12");
        builder.OpenComponent<ScomsTextBox>(404);
        builder.AddComponentParameter(405, "Label", "Lesson/Unit");
        builder.AddComponentParameter(406, "Placeholder", "Lesson/Unit");
        builder.AddComponentParameter(407, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(408, "Multiline", true);
        builder.AddComponentParameter(409, "MultilineRow", "3");
        builder.AddComponentParameter(410, "Value", DailyLessonPlan.Lesson);
        builder.AddComponentParameter(411, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => DailyLessonPlan.Lesson = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Draws one rich editor with a fixed 300px height, the shared toolbar, starting content from
    /// the getter, and a callback that stores the editor reference. Each call sits inside its own
    /// tab fragment, so the same sequence numbers in every call do not clash.
    /// </summary>
    private static void BuildRichEditor(RenderTreeBuilder builder, string placeholder, Func<string> content, Action<ScomsRichEditor> captureReference)
    {
        builder.OpenComponent<ScomsRichEditor>(0);
        builder.AddComponentParameter(1, "Placeholder", placeholder);
        builder.AddComponentParameter(2, "MinHeight", "300px");
        builder.AddComponentParameter(3, "MaxHeight", "300px");
        builder.AddAttribute(4, "ToolbarContent", (RenderFragment)BuildEditorToolbar);
        // The starting content is inserted as markup, not as encoded text, so stored HTML shows
        // formatted.
        builder.AddAttribute(5, "EditorContent", (RenderFragment)(editorBuilder => editorBuilder.AddContent(0, (MarkupString)content())));
        builder.AddComponentReferenceCapture(6, value => captureReference((ScomsRichEditor)value));
        builder.CloseComponent();
    }

    /// <summary>
    /// Emits the editor toolbar: a header select with a default option plus levels 1 to 5, then
    /// button groups for text styles, colors, lists, links and code blocks, identified by their ql-
    /// class names.
    /// </summary>
    private static void BuildEditorToolbar(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "select");
        builder.AddAttribute(1, "class", "ql-header");
        builder.OpenElement(2, "option");
        builder.AddAttribute(3, "selected");
        builder.CloseElement();
        for (var level = 1; level <= 5; level++)
        {
            builder.OpenElement(4, "option");
            builder.AddAttribute(5, "value", level.ToString());
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(6, "<span class=\"ql-formats\"><button class=\"ql-bold\"></button>\n<button class=\"ql-italic\"></button>\n<button class=\"ql-underline\"></button>\n<button class=\"ql-strike\"></button></span>\n");
        builder.AddMarkupContent(7, "<span class=\"ql-formats\"><select class=\"ql-color\"></select>\n<select class=\"ql-background\"></select></span>\n");
        builder.AddMarkupContent(8, "<span class=\"ql-formats\"><button class=\"ql-list\" value=\"ordered\"></button>\n<button class=\"ql-list\" value=\"bullet\"></button></span>\n");
        builder.AddMarkupContent(9, "<span class=\"ql-formats\"><button class=\"ql-link\"></button></span>\n");
        builder.AddMarkupContent(10, "<span class=\"ql-formats\"><button class=\"ql-code-block\"></button></span>");
    }

    /// <summary>
    /// Confirmation dialog. Its close result, confirm or cancel, goes to DeleteLessonPlanAsync.
    /// </summary>
    private void BuildDeleteDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsDialog>(589);
        builder.AddComponentParameter(590, "ShowDialog", ShowDeleteConfirmation);
        builder.AddComponentParameter(591, "PrimaryButtonText", DeleteConfirmationPrimaryBtnText);
        builder.AddComponentParameter(592, "DisablePrimaryButton", DisableDeleteConfirmationPrimaryBtn);
        builder.AddComponentParameter(593, "OnClose", EventCallback.Factory.Create<bool>(this, DeleteLessonPlanAsync));
        builder.AddAttribute(594, "Title", (RenderFragment)(builder2 => builder2.AddContent(595, "Confirmation")));
        builder.AddAttribute(596, "ChildContent", (RenderFragment)(builder2 =>
        {
            builder2.OpenElement(597, "p");
            builder2.AddMarkupContent(598, "Are you sure you want to delete\n            ");
            builder2.OpenElement(599, "strong");
            builder2.AddContent(600, LessonPlanToDelete?.SubjectName);
            builder2.AddContent(601, " - ");
            builder2.AddContent(602, LessonPlanToDelete?.Lesson);
            builder2.CloseElement();
            builder2.AddMarkupContent(603, "\n            lesson plan?");
            builder2.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Details dialog listing the plan's five parts. The Print footer is hidden on mobile. The
    /// inner div with LessonPlanDetailId is what the PDF is made from.
    /// </summary>
    private void BuildDetailsDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsDialog>(605);
        builder.AddComponentParameter(606, "ShowDialog", ShowDetailsDialog);
        builder.AddComponentParameter(607, "Width", "1000px");
        builder.AddComponentParameter(608, "PrimaryButtonText", "Print");
        // With the footer hidden on mobile, Print is only offered on other devices.
        builder.AddComponentParameter(609, "ShowFooter", !ScomsConfig.IsMobileDevice);
        builder.AddComponentParameter(610, "OnClose", EventCallback.Factory.Create<bool>(this, OnDetailsSubmitAsync));
        builder.AddAttribute(611, "Title", (RenderFragment)(builder2 =>
        {
            builder2.AddContent(612, LessonPlanDetails?.ClassName);
            builder2.AddContent(613, " (");
            builder2.AddContent(614, LessonPlanDetails?.SubjectName);
            builder2.AddContent(615, ")");
        }));
        builder.AddAttribute(616, "ChildContent", (RenderFragment)(builder2 =>
        {
            builder2.OpenElement(617, "div");
            builder2.AddAttribute(618, "style", "height: 500px; max-height: 500px; overflow-y: auto");
            builder2.OpenElement(619, "div");
            builder2.AddAttribute(620, "id", LessonPlanDetailId);

            if (!ScomsConfig.IsMobileDevice)
            {
                builder2.OpenElement(621, "div");
                builder2.AddAttribute(622, "class", "d-flex align-items-center justify-content-between mb-2");
                BuildLabeledValue(builder2, 623, "Class: ", LessonPlanDetails?.ClassName);
                BuildLabeledValue(builder2, 628, "Subject: ", LessonPlanDetails?.SubjectName);
                builder2.CloseElement();
            }

            // Lesson is plain text, so it is HTML-encoded before the card sanitizes it; the other
            // four fields are editor HTML and are only sanitized.
            BuildDetailCard(builder2, 632, "fa fa-book-open", "Lesson", WebUtility.HtmlEncode(LessonPlanDetails?.Lesson));
            BuildDetailCard(builder2, 639, "fa fa-chalkboard", "Teaching Materials", LessonPlanDetails?.TeachingMaterials);
            BuildDetailCard(builder2, 646, "fa fa-person-chalkboard", "Teaching Methodology", LessonPlanDetails?.TeachingMethodology);
            BuildDetailCard(builder2, 653, "fa fa-map-pin", "Objectives", LessonPlanDetails?.Objectives);
            BuildDetailCard(builder2, 660, "fa fa-file-pen", "Evaluation", LessonPlanDetails?.Evaluation);

            builder2.CloseElement();
            builder2.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders a card with an icon heading and a body, using sequence through sequence + 5, so
    /// callers space their starts seven apart.
    /// </summary>
    private static void BuildDetailCard(RenderTreeBuilder builder, int sequence, string icon, string heading, string content)
    {
        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence + 1, "class", "card mb-2");
        builder.AddMarkupContent(sequence + 2, $"<div class=\"card-header p-1\"><h6><i class=\"{icon}\"></i> {heading}</h6></div>");
        builder.OpenElement(sequence + 3, "div");
        builder.AddAttribute(sequence + 4, "class", "card-body p-1");
        // A null value becomes an empty string. The sanitized result is then inserted as markup.
        builder.AddContent(sequence + 5, (MarkupString)new Ganss.Xss.HtmlSanitizer().Sanitize(content ?? string.Empty));
        builder.CloseElement();
        builder.CloseElement();
    }

    #endregion
}
