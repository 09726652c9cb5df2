/*
 * Shows a school's yearly lesson plans in a filterable, sortable, paged grid on desktop or a
 * load-more list on mobile, and lets users add, edit, delete, print and export them.
 * OnInitializedAsync loads roles, office data and master lists, picks a first class, section,
 * group and subject as the default filter, then runs RefreshYearlyPlansAsync. Every filter,
 * search, sort and page handler also ends with that refresh. YearlyLessonPlanFilter drives the
 * list query, and YearlyLessonPlan is the record edited in the entry dialog. Admins see every
 * class of the office type and can pick a teacher; other users get only their assigned classes,
 * sections and subjects.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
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
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Grid.Enum;
using Allevik.Scoms.Shared.Components.ListView;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.RichEditor;
using Allevik.Scoms.Shared.Components.Skeleton;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Documentation;
using Allevik.Scoms.Shared.Services;
using System.Net.Http.Json;
using HandleException = Allevik.Scoms.Shared.Helper.HandleException;

namespace Allevik.Scoms.Documentation.Components.LessonPlans
{
    /// <summary>
    /// The markup is built by hand in BuildRenderTree and its helpers rather than from a Razor
    /// template, so every control and its event callback is wired in the C# below.
    /// </summary>
    public class YearlyLessonPlansComponent : ComponentBase
    {
        /// <summary>
        /// Element id shared by RenderDetailsContent, which puts it on the printable block, and
        /// OnDetailsSubmitAsync, which passes it to HtmlToPdf; both must keep the same value.
        /// </summary>
        private const string LessonPlanDetailId = "LessonPlanDetailId";
        /// <summary>
        /// On mobile this starts as an unrendered instance, so the null checks in
        /// RefreshYearlyPlansAsync see it and set its spinner flag instead of ShowSpinner. On
        /// desktop it stays null until the reference capture in RenderGridView assigns the rendered
        /// grid.
        /// </summary>
        private ScomsGridView<DtoForYearlyLessonPlan> YearlyLessonPlansGridView { get; set; } = ScomsConfig.IsMobileDevice ? new() : null;
        /// <summary>
        /// Holds the last sort field and mode so each render passes them back to the grid as
        /// SortField and SortingMode.
        /// </summary>
        private ScomsGridView<DtoForYearlyLessonPlan>.GridSort GridSort = new();
        [Inject] public IPreviewer Previewer { get; set; }
        [Inject] public IAuthService AuthService { get; set; }
        [Inject] public AuthenticationStateProvider AuthenticationStateProvider { get; set; }
        [Inject] public IExportService ExportService { get; set; }
        [Inject] public IAssignmentClient AssignmentClient { get; set; }
        [Inject] public IEmployeeInfoClient EmployeeInfoClient { get; set; }
        [Inject] public DebounceService DebounceService { get; set; }
        [Inject] public IClassSubjectService SubjectService { get; set; }
        [Inject] public Blazored.LocalStorage.ILocalStorageService LocalStorageService { get; set; }
        [Inject] public IMasterDataService MasterDataService { get; set; }
        [Inject] public JsInteropService JsInteropService { get; set; }
        [Inject] public IJSRuntime JsRuntime { get; set; }
        [Inject] public ILessonPlanClient LessonPlanClient { get; set; }
        [Inject] public IToastService ToastService { get; set; }
        [Inject] public IAssignmentClient HrmAssignmentClient { get; set; }
        /// <summary>
        /// SubMenuId, ApplicationUrl and MenuUrl are only used in OnInitializedAsync to look up
        /// SubMenu, which supplies header actions and row permissions.
        /// </summary>
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string ApplicationUrl { get; set; }
        [Parameter] public string MenuUrl { get; set; }
        private DtoForYearlyLessonPlan YearlyLessonPlan { get; set; }
        private IEnumerable<DtoForYearlyLessonPlan> YearlyLessonPlans { get; set; }
        private bool ShowSpinner { get; set; }
        private bool ShowEntryPanel { get; set; }
        private string EntryPanelTitle { get; set; }
        private string EntryPanelPrimaryBtnText { get; set; }
        private bool DisableEntryPanelPrimaryBtn { get; set; }
        private DtoForSubMenus SubMenu { get; set; }
        private bool ShowPanelSpinner { get; set; }
        private YearlyLessonPlanFilter YearlyLessonPlanFilter { get; set; }
        private List<DtoForStudentClasses> Classes { get; set; }
        private List<DtoForStudentSection> Sections { get; set; }
        private List<DtoForGroupType> GroupTypes { get; set; }
        private DtosForOrgnAuthResponse AuthResponse { get; set; }
        /// <summary>
        /// Used as the first page size on mobile and raised by OnLoadMoreAsync each time the list
        /// asks for more rows.
        /// </summary>
        [Parameter] public int ListViewPageSize { get; set; } = 10;
        private List<DtoForStudentClasses> FormClasses { get; set; }
        private List<DtoForStudentSection> FormSections { get; set; }
        private List<DtoForGroupType> FormGroupTypes { get; set; }
        private List<DtoForClassSubject> FormSubjects { get; set; }
        private DtoForOfficeDetail OfficeDetail { get; set; }
        private bool ShowSubjectSpinner { get; set; }
        private List<DtoForEmployeeDashboard> Employees { get; set; }
        private bool ShowExportSpinner { get; set; }
        private List<DtoForStudentClasses> GridClasses { get; set; }
        private List<DtoForStudentSection> GridSections { get; set; }
        private List<DtoForGroupType> GridGroupTypes { get; set; }
        private List<DtoForClassSubject> GridSubjects { get; set; }
        private List<string> UserRoles { get; set; }
        private bool ShowGridFilterSpinner { get; set; }
        /// <summary>
        /// Reads UserRoles on every call, so it must not be used before OnInitializedAsync has
        /// assigned that list. True for either of the two admin role descriptions.
        /// </summary>
        private bool IsAdmin => UserRoles.Contains(RolesOfUser.SchoolAdmin.GetDescription()) ||
                                                   UserRoles.Contains(RolesOfUser.SuperAdmin.GetDescription());
        /// <summary>
        /// Falls back to 0 when the stored auth response or its employee info is missing.
        /// </summary>
        private int TeacherId => AuthResponse?.EmployeeInfo?.StaffId ?? 0;
        private bool ShowFormFilterSpinner { get; set; }
        public bool ShowDeleteConfirmation { get; set; }
        public bool DisableDeleteConfirmationPrimaryBtn { get; set; }
        public string DeleteConfirmationPrimaryBtnText { get; set; }
        public DtoForYearlyLessonPlan LessonPlanToDelete { get; set; }
        public ScomsRichEditor LessonEditorRef { get; set; }
        public bool ShowDetailsDialog { get; set; }
        public DtoForYearlyLessonPlan LessonPlanDetails { get; set; }
        /// <summary>
        /// Switches section and group filters, form fields, list item layout and grid columns on or
        /// off together; when false, SectionId and GroupId are left at their defaults.
        /// </summary>
        public bool EnableSectionGroupsSelection { get; set; }

        /// <summary>
        /// Sets up the page in a fixed order: load shared data, build the filter, pick default grid
        /// filters, then query the plans.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Keeps the page spinner up so BuildRenderTree skips the header and grid until the
                // data below is ready; finally clears it.
                ShowSpinner = true;
                // The route parameters get a leading slash before the lookup.
                SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
                // The two local storage reads, the master lists, the roles and the JS page size
                // are all started before any is awaited, so they run together; WhenAll then waits
                // for all seven.
                var authResponseTask = Task.Run(async () => await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false));
                var officeDetailTask = Task.Run(async () => await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false));
                var classesTask = MasterDataService.GetClassesAsync();
                var sectionsTask = MasterDataService.GetSectionsAsync();
                var groupTypesTask = MasterDataService.GetGroupTypesAsync();
                var userRolesTask = AuthService.GetRolesFromClaimAsync(AuthenticationStateProvider);
                var pageSizeTask = JsInteropService.GetDynamicPageSize();

                // If any task faults, WhenAll throws and the catch blocks below show the error.
                // The .Result reads that follow never block, because every task has finished by
                // then.
                await Task.WhenAll(authResponseTask, officeDetailTask, classesTask, sectionsTask, groupTypesTask, userRolesTask, pageSizeTask).ConfigureAwait(false);

                AuthResponse = authResponseTask.Result;
                OfficeDetail = officeDetailTask.Result;
                UserRoles = userRolesTask.Result;
                Classes = classesTask.Result;
                Sections = sectionsTask.Result;
                GroupTypes = groupTypesTask.Result;

                // The filter must exist before IsAdmin-dependent defaults are set. Admins send
                // TeacherId 0 rather than their own StaffId. Mobile uses ListViewPageSize; desktop
                // uses the size reported by JsInteropService.
                YearlyLessonPlanFilter = new()
                {
                    OfficeId = (int)ScomsConfig.OfficeId,
                    TeacherId = IsAdmin ? 0 : TeacherId,
                    PageSize = ScomsConfig.IsMobileDevice ? ListViewPageSize : pageSizeTask.Result
                };

                // Filter only is used for grid filter.
                GridClasses = IsAdmin ? Classes.Where(x => x.TypeId == (int)OfficeDetail.TypeId).ToList()
                    : await HrmAssignmentClient.GetTeacherAssignedClassAsync((short)TeacherId, ScomsConfig.UserYear).ConfigureAwait(false);

                // The first class in the list becomes the default filter, or 0 when there are
                // none. Sections, groups and subjects below are all chosen for this class, so it
                // has to be set first.
                YearlyLessonPlanFilter.ClassId = (int)(GridClasses?.FirstOrDefault()?.ClassId ?? 0);

                // Filter is used only if EnableSectionGroupsSelection is enabled.
                if (EnableSectionGroupsSelection)
                {
                    // Admins filter the cached section list by class; teachers get their assigned
                    // sections for the year and class from the HRM client.
                    GridSections = IsAdmin ? Sections.Where(x => x.ClassID == YearlyLessonPlanFilter.ClassId).ToList()
                    : await HrmAssignmentClient.GetTeacherAssignedSectionAsync((short)TeacherId, ScomsConfig.UserYear, (short)YearlyLessonPlanFilter.ClassId).ConfigureAwait(false);
                    // Example: if the first section has SectionID 3, the filter starts with
                    // SectionId 3; an empty or null list gives 0.
                    YearlyLessonPlanFilter.SectionId = (int)(GridSections?.FirstOrDefault()?.SectionID ?? 0);

                    // Group types always come from the cached master list, whatever the role.
                    GridGroupTypes = GroupTypes.Where(x => x.ClassID == YearlyLessonPlanFilter.ClassId).ToList();
                    YearlyLessonPlanFilter.GroupId = (int)(GridGroupTypes?.FirstOrDefault()?.GroupID ?? 0);
                }

                // Subjects are loaded for the chosen class, and the first one becomes the default.
                // So the first query already filters by class and subject.
                GridSubjects = await LoadSubjectsAsync(YearlyLessonPlanFilter.ClassId).ConfigureAwait(false);
                YearlyLessonPlanFilter.SubjectId = GridSubjects?.FirstOrDefault()?.SubjectId ?? 0;

                // Runs only after every default filter value is set, so the first request uses
                // them.
                await RefreshYearlyPlansAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                HandleException.HttpRequestException(e, ToastService, null);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message, true);
            }
            finally
            {
                ShowSpinner = false;
            }
        }

        /// <summary>
        /// Reruns the list query with the current filter and replaces YearlyLessonPlans. Every
        /// handler that changes the filter ends here.
        /// </summary>
        private async Task RefreshYearlyPlansAsync()
        {
            
            try
            {
                // Before the desktop grid has rendered there is no grid reference, so the
                // page-level spinner is used. Once the reference exists, or on mobile with its
                // placeholder instance, the grid's own spinner flag is set.
                if (YearlyLessonPlansGridView == null)
                {
                    ShowSpinner = true;
                }
                else
                {
                    YearlyLessonPlansGridView.ShowSpinner = true;
                }

                // On failure YearlyLessonPlans keeps its previous rows and only a toast is shown.
                YearlyLessonPlans = await LessonPlanClient.GetYearlyLessonPlansAsync(YearlyLessonPlanFilter).ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                HandleException.HttpRequestException(e, ToastService, null);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message, true);
            }
            finally
            {
                if (YearlyLessonPlansGridView == null)
                {
                    ShowSpinner = false;
                }
                else
                {
                    YearlyLessonPlansGridView.ShowSpinner = false;
                }
                
                // Rendering goes through InvokeAsync because ConfigureAwait(false) above may leave
                // this code off the renderer's context.
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// An empty plan has Id 0, which OpenYearlyPlanEntryPanelAsync treats as add mode.
        /// </summary>
        private async Task AddBtnClickedAsync() => await OpenYearlyPlanEntryPanelAsync(new()).ConfigureAwait(false);

        /// <summary>
        /// Opens the entry dialog and fills its lists. An Id above 0 means edit: the plan is
        /// fetched again by Id and only that Id is used from the passed row. Id 0 means add: a new
        /// plan is seeded from the current grid filter.
        /// </summary>
        private async Task OpenYearlyPlanEntryPanelAsync(DtoForYearlyLessonPlan yearlyLessonPlan)
        {
            try
            {
                ShowEntryPanel = true;
                ShowPanelSpinner = true;
                // Example: Id 12 gives "Update" and "Edit Yearly Lesson Plan"; Id 0 gives "Add"
                // and "Add Yearly Lesson Plan".
                EntryPanelPrimaryBtnText = yearlyLessonPlan.Id > 0 ? "Update" : "Add";
                EntryPanelTitle = yearlyLessonPlan.Id > 0 ? "Edit Yearly Lesson Plan" : "Add Yearly Lesson Plan";
                DisableEntryPanelPrimaryBtn = false;
                // Collects only the requests this case needs, so one WhenAll waits for whichever
                // of class, employee and plan loads were started.
                var tasks = new List<Task>();

                Task<List<DtoForStudentClasses>> formClassTask = null;
                Task<List<DtoForEmployeeDashboard>> employeeTask = null;
                Task<DtoForYearlyLessonPlan?> yearlyLessonPlanTask = null;

                // Admins get every class of the office type from the cached list; other users get
                // their assigned classes from the HRM client.
                if (IsAdmin)
                {
                    FormClasses = Classes.Where(x => x.TypeId == (int)OfficeDetail.TypeId).ToList();
                }
                else
                {
                    formClassTask = HrmAssignmentClient.GetTeacherAssignedClassAsync((short)TeacherId, ScomsConfig.UserYear);
                    tasks.Add(formClassTask);
                }

                // The employee list is loaded only for admins, matching the teacher dropdown that
                // RenderEntryForm shows only to the two admin roles.
                if (IsAdmin)
                {
                    employeeTask = EmployeeInfoClient.EmployeeInfoesAsync(ScomsConfig.OfficeId, (short)JobStatus.Continue);
                    tasks.Add(employeeTask);
                }

                if (yearlyLessonPlan.Id > 0)
                {
                    yearlyLessonPlanTask = LessonPlanClient.GetYearlyLessonPlanAsync(yearlyLessonPlan.Id);
                    tasks.Add(yearlyLessonPlanTask);
                }
                else 
                {
                    // A new plan takes the current user as teacher, creator and updater, and
                    // copies class, section, group and subject from the grid filter. This lets the
                    // form open on the same selection as the grid.
                    YearlyLessonPlan = new()
                    {
                        TeacherId = TeacherId,
                        OfficeId = ScomsConfig.OfficeId,
                        CreatedBy = TeacherId,
                        LastUpdatedBy = TeacherId,
                        ClassId = YearlyLessonPlanFilter.ClassId,
                        SectionId = YearlyLessonPlanFilter.SectionId,
                        GroupId = YearlyLessonPlanFilter.GroupId,
                        SubjectId = YearlyLessonPlanFilter.SubjectId
                    };
                }           

                await Task.WhenAll(tasks).ConfigureAwait(false);

                // Each task variable is non-null only if its request was started, so these checks
                // pick up exactly the results that were fetched.
                if (formClassTask != null)
                {
                    FormClasses = formClassTask.Result;
                }

                if (yearlyLessonPlanTask != null)
                {
                    YearlyLessonPlan = yearlyLessonPlanTask.Result;
                }

                if (employeeTask != null)
                {
                    Employees = employeeTask.Result;
                }

                // Section and subject lists depend on the class, so they are loaded only when the
                // plan already has one. A null plan from the edit fetch makes this read throw, and
                // the general catch reports it.
                if (YearlyLessonPlan.ClassId > 0)
                {
                    // The list is cleared so the second WhenAll waits only for the class-dependent
                    // requests started below.
                    tasks.Clear();

                    Task<List<DtoForStudentSection>> sectionTask = null;
                    if (EnableSectionGroupsSelection)
                    {
                        if (IsAdmin)
                        {
                            FormSections = Sections.Where(x => x.ClassID == YearlyLessonPlan.ClassId).ToList();
                        }
                        else
                        {
                            sectionTask = HrmAssignmentClient.GetTeacherAssignedSectionAsync((short)TeacherId, ScomsConfig.UserYear, (short)YearlyLessonPlan.ClassId);
                            tasks.Add(sectionTask);
                        }                       

                        FormGroupTypes = GroupTypes.Where(x => x.ClassID == YearlyLessonPlan.ClassId).ToList();
                    }

                    var subjectTask = LoadSubjectsAsync(YearlyLessonPlan.ClassId);
                    tasks.Add(subjectTask);
                    
                    await Task.WhenAll(tasks).ConfigureAwait(false);

                    if (sectionTask != null)
                    {
                        FormSections = sectionTask.Result;
                    }
                    FormSubjects = subjectTask.Result;
                }              
            }
            catch (HttpRequestException e)
            {
                HandleException.HttpRequestException(e, ToastService, null);
            }
            catch (Exception e)
            {                
                ToastService.ShowError(e.Message, true);
            }
            finally
            {
                // The spinner is cleared even on failure, so the dialog leaves its loading state
                // whatever happens.
                ShowPanelSpinner = false;
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Returns the subjects of one class for the current role. Admins get the class-wise list
        /// for the year and office. Teachers get all their own subjects, which are then narrowed to
        /// this class.
        /// </summary>
        private async Task<List<DtoForClassSubject>> LoadSubjectsAsync(int classId) 
        {
            if (IsAdmin)
            {
                return await SubjectService.ClassWiseSubjectAsync((short)classId, ScomsConfig.UserYear, ScomsConfig.OfficeId).ConfigureAwait(false);
            }
           
            // Example: a teacher with subjects in classes 3 and 5 asking for class 5 keeps only
            // the class-5 entries.
            var teacherSubjects = await EmployeeInfoClient.GetTeacherSubjectsAsync((short)TeacherId, ScomsConfig.OfficeId, ScomsConfig.UserYear).ConfigureAwait(false);
            
            // Teacher subjects are mapped into the class-subject shape so both branches return the
            // same type to the dropdowns.
            return teacherSubjects.Select(x => new DtoForClassSubject() 
            { 
                SubjectId = x.SubjectId,
                SubjectName = x.SubjectName,
                ClassId = x.ClassId
            }).Where(x => x.ClassId == classId).ToList();

        }

        /// <summary>
        /// Handles a class change in the entry form by storing the class, reloading class-dependent
        /// lists, and moving section and group to the first entries of the new lists.
        /// </summary>
        private async Task OnClassChangedAsync(int classId) 
        {
            try
            {
                // Both flags make RenderField show skeletons in place of the dependent dropdowns
                // until the lists are reloaded.
                ShowSubjectSpinner = true;
                ShowFormFilterSpinner = true;
                YearlyLessonPlan.ClassId = classId;

                var tasks = new List<Task>();
                Task<List<DtoForStudentSection>> sectionTask = null;
                if (EnableSectionGroupsSelection)
                {
                    if (IsAdmin)
                    {
                        FormSections = Sections.Where(x => x.ClassID == YearlyLessonPlan.ClassId).ToList();
                    }
                    else 
                    {
                        sectionTask = HrmAssignmentClient.GetTeacherAssignedSectionAsync((short)TeacherId, ScomsConfig.UserYear, (short)YearlyLessonPlan.ClassId);
                        tasks.Add(sectionTask);
                    }
                    
                    FormGroupTypes = GroupTypes.Where(x => x.ClassID == YearlyLessonPlan.ClassId).ToList();
                }
                var subjectTask = LoadSubjectsAsync(YearlyLessonPlan.ClassId);
                tasks.Add(subjectTask);

                await Task.WhenAll(tasks).ConfigureAwait(false);
                if (sectionTask != null)
                {
                    FormSections = sectionTask.Result;
                }              
                FormSubjects = subjectTask.Result;

                // Runs after the new lists are in place, so the first entries belong to the new
                // class. Example: first section id 7 and first group id 2 give SectionId 7 and
                // GroupId 2; an empty list gives 0.
                if(EnableSectionGroupsSelection)
                {
                    YearlyLessonPlan.SectionId = (int)(FormSections.FirstOrDefault()?.SectionID ?? 0);
                    YearlyLessonPlan.GroupId = (int)(FormGroupTypes.FirstOrDefault()?.GroupID ?? 0);
                }
            }
            catch (HttpRequestException e)
            {
                HandleException.HttpRequestException(e, ToastService, null);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message, true);
            }
            finally
            {
                ShowSubjectSpinner = false;
                ShowFormFilterSpinner = false;
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }          
        }

        /// <summary>
        /// Called on every render of the entry dialog. With a null plan each null-conditional
        /// comparison is false, so only the last two flags decide. Example: ClassId 4, SubjectId 9
        /// and EstimatedPeriod 0 disables the button.
        /// </summary>
        private bool DisablePrimaryBtn()
        {
            return YearlyLessonPlan?.ClassId <= 0 ||
                (EnableSectionGroupsSelection && (YearlyLessonPlan?.SectionId <= 0 || YearlyLessonPlan?.GroupId <= 0)) ||
                YearlyLessonPlan?.SubjectId <= 0 ||
                YearlyLessonPlan?.EstimatedPeriod <= 0 ||
                DisableEntryPanelPrimaryBtn ||
                ShowPanelSpinner;
        }

        /// <summary>
        /// A false status closes the dialog without saving. True stamps the office and the current
        /// user onto the plan, reads the lesson HTML from the editor, and submits it.
        /// </summary>
        private async Task YearlyLessonPlanPanelSubmitAsync(bool status)
        {
            if (!status)
            {
                ShowEntryPanel = false;
                return;
            }

            try
            {
                // The button is disabled while the request runs, so a second click cannot submit
                // again.
                DisableEntryPanelPrimaryBtn = true;
                EntryPanelPrimaryBtnText = YearlyLessonPlan.Id > 0 ? "Updating..." : "Adding...";
                // TeacherId is not overwritten here, so a teacher picked by an admin in the form
                // is kept.
                YearlyLessonPlan.OfficeId = ScomsConfig.OfficeId;
                YearlyLessonPlan.CreatedBy = TeacherId;
                YearlyLessonPlan.LastUpdatedBy = TeacherId;
                // The lesson is not bound through a value callback; it is read from the editor
                // reference captured in RenderEntryForm, so the editor must have rendered.
                YearlyLessonPlan.Lesson = await LessonEditorRef.GetHTML().ConfigureAwait(false);
                var response = await LessonPlanClient.SubmitYearlyLessonPlanAsync(YearlyLessonPlan).ConfigureAwait(false);

                // On a failed response the dialog stays open with its data, so the user can retry.
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message, true);
                    return;
                }

                ShowEntryPanel = false;
                ToastService.ShowSuccess("Yearly lesson plan saved successfully.");
                await RefreshYearlyPlansAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                HandleException.HttpRequestException(e, ToastService, null);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message, true);
            }
            finally
            {
                // Restores the normal button text and state after success, failure or exception.
                EntryPanelPrimaryBtnText = YearlyLessonPlan?.Id > 0 ? "Update" : "Add";
                DisableEntryPanelPrimaryBtn = false;
            }
        }

        /// <summary>
        /// Stores the search text and returns to page 1, because the old page may not exist in the
        /// new result.
        /// </summary>
        private async Task LessonPlanGlobalSearchAsync(string searchValue)
        {
            YearlyLessonPlanFilter.GlobalSearch = searchValue;
            YearlyLessonPlanFilter.PageNumber = 1;
            // The refresh goes through DebounceService with an argument of 500, rather than
            // running on each keystroke directly.
            await DebounceService.DebounceAsync(async () => await RefreshYearlyPlansAsync().ConfigureAwait(false), 500);
        }

        /// <summary>
        /// Only the page number changes; filters and sort stay as they are.
        /// </summary>
        private async Task OnLessonPlanPageChangedAsync(int pageNumber)
        {
            YearlyLessonPlanFilter.PageNumber = pageNumber;
            await RefreshYearlyPlansAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Keeps the grid's sort state and turns the grid field name into the server sort enum
        /// before requerying.
        /// </summary>
        private async Task OnLessonPlanSortAsync(ScomsGridView<DtoForYearlyLessonPlan>.GridSort gridSort)
        {
            GridSort.SortingMode = gridSort.SortingMode;
            GridSort.Field = gridSort.Field;

            // Example: a sort on SubjectName sends YearlyLessonPlanSortBy.Subject. A field not
            // listed keeps the previous SortBy.
            YearlyLessonPlanFilter.SortBy = gridSort.Field switch
            {
                nameof(DtoForYearlyLessonPlan.ClassName) => YearlyLessonPlanSortBy.Class,
                nameof(DtoForYearlyLessonPlan.SectionName) => YearlyLessonPlanSortBy.Section,
                nameof(DtoForYearlyLessonPlan.GroupName) => YearlyLessonPlanSortBy.Group,
                nameof(DtoForYearlyLessonPlan.SubjectName) => YearlyLessonPlanSortBy.Subject,
                nameof(DtoForYearlyLessonPlan.TeacherName) => YearlyLessonPlanSortBy.Teacher,
                nameof(DtoForYearlyLessonPlan.Lesson) => YearlyLessonPlanSortBy.Lesson,
                nameof(DtoForYearlyLessonPlan.EstimatedPeriod) => YearlyLessonPlanSortBy.Period,
                _ => YearlyLessonPlanFilter.SortBy
            };

            // Any mode other than ascending or descending becomes SortType.None.
            YearlyLessonPlanFilter.SortType = gridSort.SortingMode switch
            {
                SortingMode.Ascending => SortType.Ascending,
                SortingMode.Descending => SortType.Descending,
                _ => SortType.None
            };

            await RefreshYearlyPlansAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the export payload from the grid's sorted rows. When only one page is loaded, it
        /// briefly loads every matching plan so the export holds all of them.
        /// </summary>
        private async Task<ExportDto<DtoForYearlyLessonPlan>> PrepareExportDataAsync()
        {
            var export = new ExportDto<DtoForYearlyLessonPlan>();

            try
            {
                ShowExportSpinner = true;
                // Every row carries the same TotalCount, so the first row gives the total. Null
                // rows make both counts null, the comparison below false, and no extra fetch
                // happens.
                var totalCount = YearlyLessonPlans?.FirstOrDefault()?.TotalCount;
                var loadedCount = YearlyLessonPlans?.Count();
                // The page that is shown now is kept here so it can be put back after the export.
                var pageRows = YearlyLessonPlans;

                // Example: 45 matching plans with 10 shown gives 45 > 10, so a copy of the filter
                // asks for page 1 with page size 45.
                if (totalCount > loadedCount)
                {
                    // All plans are asked for on a copy of the filter, so the grid keeps its page size and page.
                    var exportFilter = new YearlyLessonPlanFilter
                    {
                        ClassId = YearlyLessonPlanFilter.ClassId,
                        SectionId = YearlyLessonPlanFilter.SectionId,
                        GroupId = YearlyLessonPlanFilter.GroupId,
                        SubjectId = YearlyLessonPlanFilter.SubjectId,
                        GlobalSearch = YearlyLessonPlanFilter.GlobalSearch,
                        SortBy = YearlyLessonPlanFilter.SortBy,
                        SortType = YearlyLessonPlanFilter.SortType,
                        OfficeId = YearlyLessonPlanFilter.OfficeId,
                        TeacherId = YearlyLessonPlanFilter.TeacherId,
                        PageSize = YearlyLessonPlans?.FirstOrDefault()?.TotalCount ?? 0,
                        PageNumber = 1
                    };
                    YearlyLessonPlans = await LessonPlanClient.GetYearlyLessonPlansAsync(exportFilter).ConfigureAwait(false);
                    // The grid takes the whole list only when it renders, so it renders before its rows are read below.
                    await InvokeAsync(StateHasChanged).ConfigureAwait(false);
                }

               
                // The rows come from the grid's sorted data source, so the export follows the
                // grid's sort and not just the raw query order.
                export.Data = YearlyLessonPlansGridView?.SortedDataSource?.ToList();
                // The grid gets back the page it showed; the render in finally draws it again.
                YearlyLessonPlans = pageRows;
                export.Columns = YearlyLessonPlansGridView?.GetExportColumns();
                export.FileName = "Yearly_Lesson_Plans";
                export.Note = "Yearly Lesson Plans Report";
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                ShowExportSpinner = false;
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }

            return export;
        }
        /// <summary>
        /// Builds the payload first and then hands it to ExportService. The same preparation is
        /// used for PDF and Excel.
        /// </summary>
        public async Task ExportToPdfAsync()
        {
            // Prepare export data
            var export = await PrepareExportDataAsync().ConfigureAwait(false);

            // Export to PDF
            await ExportService.ExportToPdfAsync(export).ConfigureAwait(false);
        }

        /// <summary>
        /// Same preparation as ExportToPdfAsync, sent to the Excel export instead.
        /// </summary>
        public async Task ExportToExcelAsync()
        {
            // Prepare export data
            var export = await PrepareExportDataAsync().ConfigureAwait(false);
            // Export to Excel
            await ExportService.ExportToExcelAsync(export).ConfigureAwait(false);
        }

        /// <summary>
        /// The export button stays disabled until the grid has at least one sorted row; a missing
        /// grid or data source also counts as none.
        /// </summary>
        private bool DisableExportBtn() => YearlyLessonPlansGridView?.SortedDataSource?.Any() != true;

        /// <summary>
        /// Handles the grid class filter. A class above 0 reloads its sections, groups and subjects
        /// and selects the first of each. A value of 0 or less, as from the clearable dropdown,
        /// empties those lists and zeroes their ids. Either way the page is reset to 1 and the
        /// query rerun.
        /// </summary>
        private async Task OnGridClassChangedAsync(int classId)
        {
            // Both spinners are set before the try, so the finally always clears them, even if
            // loading fails.
            ShowGridFilterSpinner = true;
            YearlyLessonPlanFilter.ClassId = classId;
            YearlyLessonPlanFilter.PageNumber = 1;
            YearlyLessonPlansGridView.ShowSpinner = true;
            try
            {
                if (classId > 0)
                {
                    var tasks = new List<Task>();
                    Task<List<DtoForStudentSection>> sectionsTask = null;

                    if (EnableSectionGroupsSelection)
                    {                     
                        if (IsAdmin)
                        {
                            GridSections = Sections.Where(x => x.ClassID == classId).ToList();
                        }
                        else 
                        {
                            // The filter already holds classId at this point, so this request uses
                            // the same class as the admin branch.
                            sectionsTask = HrmAssignmentClient.GetTeacherAssignedSectionAsync((short)TeacherId, ScomsConfig.UserYear, (short)YearlyLessonPlanFilter.ClassId);
                            tasks.Add(sectionsTask);
                        }   
                        
                        GridGroupTypes = GroupTypes.Where(x => x.ClassID == classId).ToList();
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
                        YearlyLessonPlanFilter.SectionId = (int)(GridSections?.FirstOrDefault()?.SectionID ?? 0);
                        YearlyLessonPlanFilter.GroupId = (int)(GridGroupTypes?.FirstOrDefault()?.GroupID ?? 0);
                    }

                    YearlyLessonPlanFilter.SubjectId = GridSubjects?.FirstOrDefault()?.SubjectId ?? 0;
                }
                else
                {
                    // The lists are cleared in place and the ids zeroed, so the query no longer
                    // filters by a section, group or subject of the old class.
                    GridSections?.Clear();
                    GridGroupTypes?.Clear();
                    GridSubjects?.Clear();
                    YearlyLessonPlanFilter.SectionId = 0;
                    YearlyLessonPlanFilter.GroupId = 0;
                    YearlyLessonPlanFilter.SubjectId = 0;
                }

                await RefreshYearlyPlansAsync().ConfigureAwait(false);

            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message, true);
            }
            finally
            {
                ShowGridFilterSpinner = false;
                YearlyLessonPlansGridView.ShowSpinner = false;
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Section, group and subject changes only store the new id and go back to page 1 before
        /// requerying; they do not reload other lists.
        /// </summary>
        private async Task OnGridSectionChangedAsync(int sectionId)
        {
            YearlyLessonPlanFilter.SectionId = sectionId;
            YearlyLessonPlanFilter.PageNumber = 1;
            await RefreshYearlyPlansAsync().ConfigureAwait(false);
        }

        private async Task OnGridGroupChangedAsync(int groupId)
        {
            YearlyLessonPlanFilter.GroupId = groupId;
            YearlyLessonPlanFilter.PageNumber = 1;
            await RefreshYearlyPlansAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Remembers which row to delete and resets the dialog button, because a previous delete
        /// may have left it disabled or with progress text.
        /// </summary>
        private void OpenDeleteConfirmation(DtoForYearlyLessonPlan lessonPlan) 
        {
            ShowDeleteConfirmation = true;
            DeleteConfirmationPrimaryBtnText = "Delete";
            DisableDeleteConfirmationPrimaryBtn = false;
            LessonPlanToDelete = lessonPlan;
        }

        /// <summary>
        /// A false status closes the confirmation. True deletes LessonPlanToDelete by Id and
        /// reloads the list on success. On a failed response the dialog stays open.
        /// </summary>
        private async Task DeleteLessonPlanAsync(bool status)
        {
            if (!status) 
            {                
                ShowDeleteConfirmation = false;
                return;
            }

            try
            {
                DeleteConfirmationPrimaryBtnText = "Deleting...";
                DisableDeleteConfirmationPrimaryBtn = true;

                var response = await LessonPlanClient.DeleteYearlyLessonPlanAsync(LessonPlanToDelete.Id).ConfigureAwait(false);

                if (!response.IsSuccess) 
                {
                    ToastService.ShowError(response.Message, true);
                    return;
                }

                ShowDeleteConfirmation = false;
                ToastService.ShowSuccess("Yearly lesson plan deleted successfully.");
                await RefreshYearlyPlansAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                HandleException.HttpRequestException(e, ToastService, null);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message, true);
            }
            finally
            {
                // The finally resets the button text and state whatever the outcome, so the dialog
                // can be used again.
                DeleteConfirmationPrimaryBtnText = "Delete";
                DisableDeleteConfirmationPrimaryBtn = false;
            }
        }

        /// <summary>
        /// Same pattern as the section and group handlers: store the id, return to page 1, requery.
        /// </summary>
        private async Task OnGridSubjectChangedAsync(int subjectId) 
        {
            YearlyLessonPlanFilter.SubjectId = subjectId;
            YearlyLessonPlanFilter.PageNumber = 1;
            await RefreshYearlyPlansAsync();
        }

        /// <summary>
        /// Used both by a tap on a mobile list item and by the Details button in the grid; the
        /// dialog shows this row as it is, with no extra fetch.
        /// </summary>
        private void OpenLessonPlanDetails(DtoForYearlyLessonPlan lessonPlan) 
        {
            ShowDetailsDialog = true;
            LessonPlanDetails = lessonPlan;
        }

        /// <summary>
        /// The list view reports a larger page size rather than a new page. Example: with 10 shown,
        /// a load-more reporting 20 requeries with PageSize 20, so the list is fetched again at the
        /// larger size.
        /// </summary>
        private async Task OnLoadMoreAsync(int pageSize) 
        {
            ListViewPageSize = pageSize;
            YearlyLessonPlanFilter.PageSize = pageSize;
            await RefreshYearlyPlansAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// A false status closes the dialog. True turns the element with LessonPlanDetailId into a
        /// PDF through JS and opens it in the previewer, leaving the dialog open.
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

        /// <summary>
        /// Each top-level helper gets its own sequence number and opens a region, so the numbers
        /// inside each helper start at 0 without clashing with its siblings.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The export spinner is drawn on top of the page content rather than replacing it.
            if (ShowExportSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.AddComponentParameter(1, "Label", "Exporting...");
                builder.AddComponentParameter(2, "Centered", true);
                builder.CloseComponent();
            }

            // While the page spinner is on, the header and the grid or list are not rendered at
            // all, so their filters and grid reference do not exist yet.
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(3);
                builder.CloseComponent();
            }
            else
            {
                RenderHeader(builder, 4);

                if (ScomsConfig.IsMobileDevice)
                {
                    RenderListView(builder, 5);
                }
                else
                {
                    RenderGridView(builder, 6);
                }
            }

            // The three dialogs are always in the tree; their ShowDialog parameters decide whether
            // they are visible.
            RenderEntryDialog(builder, 7);
            RenderDeleteDialog(builder, 8);
            RenderDetailsDialog(builder, 9);
        }

        /// <summary>
        /// False when the submenu or its permission list is missing, so no row buttons show until
        /// those are loaded.
        /// </summary>
        private bool HasPermission(PermissionType permission) => SubMenu?.OperationPermissions?.Contains(permission) == true;

        /// <summary>
        /// Draws the card header: one button per submenu action, then the grid filters, a spacer,
        /// and the search box.
        /// </summary>
        private void RenderHeader(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card");
            builder.AddAttribute(2, "style", "border-top: 3px solid #002a5c");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card-header py-1 px-2");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-flex gap-1 align-items-md-end flex-column flex-md-row");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "d-flex gap-1");
            // A missing submenu or action list gives an empty loop and no buttons.
            foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
            {
                builder.OpenComponent<ScomsButton>(9);
                builder.AddComponentParameter(10, "Title", action?.Title);
                builder.AddComponentParameter(11, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddComponentParameter(12, "ButtonClass", action?.ButtonClass);
                // Click handling and the disabled state of each button are both handed to
                // ActionService together with this component, using the action's Function and
                // Method values.
                builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                builder.AddComponentParameter(14, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddAttribute(15, "ChildContent", (RenderFragment)(b =>
                {
                    b.OpenElement(0, "i");
                    b.AddAttribute(1, "class", action?.Icon);
                    b.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();

            // RenderGridFilters closes the element it opens itself, so the header's open and close
            // counts stay balanced.
            RenderGridFilters(builder, 16);

            builder.AddMarkupContent(17, "<div class=\"mx-auto\"></div>");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<ScomsTextBox>(20);
            builder.AddComponentParameter(21, "Placeholder", "Search");
            builder.AddComponentParameter(22, "OnInput", EventCallback.Factory.Create<string>(this, LessonPlanGlobalSearchAsync));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds the grid filter dropdowns. The class and subject fragments are declared first
        /// because the subject fragment is used in both branches below.
        /// </summary>
        private void RenderGridFilters(RenderTreeBuilder builder, int sequence)
        {
            // Classes are de-duplicated by ClassId before display. GridClasses itself must not be
            // null here, because it has no null-conditional.
            RenderFragment classFilter = b => RenderDropdown<DtoForStudentClasses>(b, 0, "Class", false,
                x => x.ClassId, x => x.ClassName, GridClasses.DistinctBy(x => x.ClassId),
                YearlyLessonPlanFilter.ClassId, EventCallback.Factory.Create<int>(this, OnGridClassChangedAsync));
            RenderFragment subjectFilter = b => RenderDropdown<DtoForClassSubject>(b, 0, "Subject", false,
                x => x.SubjectId, x => x.SubjectName, GridSubjects?.DistinctBy(x => x.SubjectId),
                YearlyLessonPlanFilter.SubjectId, EventCallback.Factory.Create<int>(this, OnGridSubjectChangedAsync));

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex gap-1 align-items-end");
            // The class filter never shows a skeleton, because changing it is what triggers the
            // loading of the other lists.
            RenderField(builder, 2, "flex-grow-1 flex-md-grow-0", false, "200px", classFilter);

            if (EnableSectionGroupsSelection)
            {
                RenderField(builder, 3, "flex-grow-1 flex-md-grow-0", ShowGridFilterSpinner, "200px",
                    b => RenderDropdown<DtoForStudentSection>(b, 0, "Section", false,
                        x => x.SectionID, x => x.SectionName, GridSections,
                        YearlyLessonPlanFilter.SectionId, EventCallback.Factory.Create<int>(this, OnGridSectionChangedAsync)));
                // This closes the row opened above. With section and group selection on, group and
                // subject then sit in a second row of their own.
                builder.CloseElement();

                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "d-flex align-items-end gap-1 flex-grow-1");
                RenderField(builder, 6, "flex-grow-1 flex-md-grow-0", ShowGridFilterSpinner, "200px",
                    b => RenderDropdown<DtoForGroupType>(b, 0, "Group Type", false,
                        x => x.GroupID, x => x.GroupType, GridGroupTypes,
                        YearlyLessonPlanFilter.GroupId, EventCallback.Factory.Create<int>(this, OnGridGroupChangedAsync)));
                RenderField(builder, 7, "flex-grow-1 flex-md-grow-0", ShowGridFilterSpinner, "200px", subjectFilter);
                builder.CloseElement();
            }
            else
            {
                // Without section and group selection, the subject filter shares the first row
                // with the class filter, and that row closes here.
                RenderField(builder, 8, "flex-grow-1 flex-md-grow-0", ShowGridFilterSpinner, "200px", subjectFilter);
                builder.CloseElement();
            }
            builder.CloseRegion();
        }

        /// <summary>
        /// Wraps content in a div with the given CSS class. While showSkeleton is true, a skeleton
        /// of the given width and a fixed 50px height is drawn in place of the content.
        /// </summary>
        private static void RenderField(RenderTreeBuilder builder, int sequence, string cssClass, bool showSkeleton, string skeletonWidth, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", cssClass);
            if (showSkeleton)
            {
                builder.OpenComponent<ScomsSkeleton>(2);
                builder.AddComponentParameter(3, "Width", skeletonWidth);
                builder.AddComponentParameter(4, "Height", "50px");
                builder.CloseComponent();
            }
            else
            {
                builder.AddContent(5, content);
            }
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders one dropdown with int values. Form fields get the required marker, filters get a
        /// clear option. The two branches use different sequence numbers because each parameter
        /// position needs its own fixed number.
        /// </summary>
        private static void RenderDropdown<TItem>(RenderTreeBuilder builder, int sequence, string label, bool isFormField,
            Func<TItem, int> getItemValue, Func<TItem, string> getItemText, IEnumerable<TItem> dataSource,
            int selectedValue, EventCallback<int> selectedValueChanged)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<ScomsDropdownList<int, TItem>>(0);
            builder.AddComponentParameter(1, "Label", label);
            builder.AddComponentParameter(2, "EnableFilter", true);
            if (isFormField)
            {
                builder.AddComponentParameter(3, "EnableRequiredSymbol", true);
            }
            else
            {
                builder.AddComponentParameter(4, "Clearable", true);
            }
            builder.AddComponentParameter(5, "GetItemValue", getItemValue);
            builder.AddComponentParameter(6, "GetItemText", getItemText);
            builder.AddComponentParameter(7, "SelectedValue", selectedValue);
            builder.AddComponentParameter(8, "SelectedValueChanged", selectedValueChanged);
            builder.AddComponentParameter(9, "Placeholder", label);
            builder.AddComponentParameter(10, "DataSource", dataSource);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// On mobile the list pages by growing its page size through OnLoadMore, rather than by
        /// page number.
        /// </summary>
        private void RenderListView(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<ScomsListViewComponent<DtoForYearlyLessonPlan>>(0);
            builder.AddComponentParameter(1, "OnListItemClick", EventCallback.Factory.Create<DtoForYearlyLessonPlan>(this, OpenLessonPlanDetails));
            builder.AddComponentParameter(2, "DividerWidth", "94%");
            builder.AddComponentParameter(3, "DataSource", YearlyLessonPlans);
            builder.AddComponentParameter(4, "EnablePagination", true);
            // The total comes from the first row's TotalCount, or 0 when there are no rows.
            builder.AddComponentParameter(5, "TotalCount", (int?)(YearlyLessonPlans?.FirstOrDefault()?.TotalCount ?? 0));
            builder.AddComponentParameter(6, "PageSize", ListViewPageSize);
            builder.AddComponentParameter(7, "OnLoadMore", EventCallback.Factory.Create<int>(this, OnLoadMoreAsync));
            builder.AddComponentParameter(8, "CssClass", "mt-1");
            builder.AddComponentParameter(9, "Style", "background-color: whitesmoke");
            builder.AddAttribute(10, "Template", (RenderFragment<DtoForYearlyLessonPlan>)(context => b => RenderListItem(b, context)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Lays out one list item. With section and group selection on, the first column shows
        /// class, section and group; without it, it shows class and teacher, and the second column
        /// shows the rest.
        /// </summary>
        private void RenderListItem(RenderTreeBuilder builder, DtoForYearlyLessonPlan context)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex gap-2 align-items-center py-2");

            if (EnableSectionGroupsSelection)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "flex-grow-1");
                RenderLabeledValue(builder, 4, "Class: ", context?.ClassName);
                RenderLabeledValue(builder, 5, "Section: ", context?.SectionName);
                RenderLabeledValue(builder, 6, "Group: ", context?.GroupName);
                builder.CloseElement();

                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "flex-grow-1");
                RenderLabeledValue(builder, 9, "Teacher: ", context?.TeacherName);
                RenderLabeledValue(builder, 10, "Subject: ", context?.SubjectName);
                RenderLabeledValue(builder, 11, "Estimated Period: ", context?.EstimatedPeriod);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "flex-grow-1");
                RenderLabeledValue(builder, 14, "Class: ", context?.ClassName);
                RenderLabeledValue(builder, 15, "Teacher: ", context?.TeacherName);
                builder.CloseElement();

                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "flex-grow-1");
                RenderLabeledValue(builder, 18, "Subject: ", context?.SubjectName);
                RenderLabeledValue(builder, 19, "Estimated Period: ", context?.EstimatedPeriod);
                builder.CloseElement();
            }

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "d-flex align-items-end flex-column gap-1");
            RenderEditDeleteButtons(builder, 22, context);
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Draws a label followed by the value in bold as text; each call is its own region so
        /// callers can number them freely.
        /// </summary>
        private static void RenderLabeledValue(RenderTreeBuilder builder, int sequence, string label, object value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "p");
            builder.AddContent(1, label);
            builder.OpenElement(2, "strong");
            builder.AddContent(3, value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Edit and Delete buttons appear only when the submenu grants the matching permission;
        /// each click callback captures its own row.
        /// </summary>
        private void RenderEditDeleteButtons(RenderTreeBuilder builder, int sequence, DtoForYearlyLessonPlan lessonPlan)
        {
            builder.OpenRegion(sequence);
            if (HasPermission(PermissionType.Edit))
            {
                RenderActionButton(builder, 0, "Edit Yearly Lesson Plan", "m-0 p-0 brand-color border-0",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenYearlyPlanEntryPanelAsync(lessonPlan)), "fa-edit");
            }

            if (HasPermission(PermissionType.Delete))
            {
                RenderActionButton(builder, 1, "Delete Yearly Lesson Plan", "m-0 p-0 text-danger border-0",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDeleteConfirmation(lessonPlan)), "fa-trash");
            }
            builder.CloseRegion();
        }

        /// <summary>
        /// The icon name is placed into raw markup inside the button; callers here pass fixed icon
        /// names.
        /// </summary>
        private static void RenderActionButton(RenderTreeBuilder builder, int sequence, string title, string buttonClass, EventCallback<MouseEventArgs> onClick, string icon)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<ScomsButton>(0);
            builder.AddComponentParameter(1, "Title", title);
            builder.AddComponentParameter(2, "ButtonClass", buttonClass);
            builder.AddComponentParameter(3, "OnClick", onClick);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(0, $"<i class=\"fa {icon}\"></i>")));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Binds the grid to the current page of rows and the filter's page size and page number,
        /// and sends sort and page events back to this component.
        /// </summary>
        private void RenderGridView(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<ScomsGridView<DtoForYearlyLessonPlan>>(0);
            builder.AddComponentParameter(1, "DataSource", YearlyLessonPlans);
            builder.AddComponentParameter(2, "EnableSorting", true);
            builder.AddComponentParameter(3, "EnableDynamicPagination", true);
            builder.AddComponentParameter(4, "PageSize", YearlyLessonPlanFilter.PageSize);
            builder.AddComponentParameter(5, "CurrentPage", YearlyLessonPlanFilter.PageNumber);
            builder.AddComponentParameter(6, "TotalRows", YearlyLessonPlans?.FirstOrDefault()?.TotalCount ?? 0);
            builder.AddComponentParameter(7, "OnSort", EventCallback.Factory.Create<ScomsGridView<DtoForYearlyLessonPlan>.GridSort>(this, OnLessonPlanSortAsync));
            builder.AddComponentParameter(8, "OnPageChanged", EventCallback.Factory.Create<int>(this, OnLessonPlanPageChangedAsync));
            builder.AddComponentParameter(9, "SortField", GridSort.Field);
            builder.AddComponentParameter(10, "SortingMode", GridSort.SortingMode);
            builder.AddComponentParameter(11, "EnablePagination", true);
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(b =>
            {
                b.OpenComponent<GridColumns>(0);
                b.AddAttribute(1, "ChildContent", (RenderFragment)RenderGridColumns);
                b.CloseComponent();
            }));
            // The captured reference is what RefreshYearlyPlansAsync, the grid filter handler and
            // the export code use. It is assigned only once the grid has rendered.
            builder.AddComponentReferenceCapture(13, value => YearlyLessonPlansGridView = (ScomsGridView<DtoForYearlyLessonPlan>)value);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Section and Group Type columns exist only when section and group selection is on. The
        /// Action column is marked not exportable.
        /// </summary>
        private void RenderGridColumns(RenderTreeBuilder builder)
        {
            RenderGridColumn(builder, 0, "Class", nameof(DtoForYearlyLessonPlan.ClassName));
            if (EnableSectionGroupsSelection)
            {
                RenderGridColumn(builder, 1, "Section", nameof(DtoForYearlyLessonPlan.SectionName));
                RenderGridColumn(builder, 2, "Group Type", nameof(DtoForYearlyLessonPlan.GroupName));
            }
            RenderGridColumn(builder, 3, "Teacher", nameof(DtoForYearlyLessonPlan.TeacherName));
            RenderGridColumn(builder, 4, "Subject", nameof(DtoForYearlyLessonPlan.SubjectName));
            RenderGridColumn(builder, 5, "Estimated Period", nameof(DtoForYearlyLessonPlan.EstimatedPeriod));

            builder.OpenComponent<GridColumn>(6);
            builder.AddComponentParameter(7, "Exportable", false);
            builder.AddComponentParameter(8, "Heading", "Action");
            // The template context arrives as object and is cast with as, so a context that is not
            // a lesson plan reaches RenderGridActions as null.
            builder.AddAttribute(9, "Template", (RenderFragment<object>)(context => b => RenderGridActions(b, context as DtoForYearlyLessonPlan)));
            builder.CloseComponent();
        }

        private static void RenderGridColumn(RenderTreeBuilder builder, int sequence, string heading, string field)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<GridColumn>(0);
            builder.AddComponentParameter(1, "Heading", heading);
            builder.AddComponentParameter(2, "Field", field);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The Details button needs View permission; Edit and Delete come from the shared helper
        /// with their own permission checks.
        /// </summary>
        private void RenderGridActions(RenderTreeBuilder builder, DtoForYearlyLessonPlan lessonPlan)
        {
            if (HasPermission(PermissionType.View))
            {
                RenderActionButton(builder, 0, "Details", "m-0 p-0 brand-color border-0",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenLessonPlanDetails(lessonPlan)), "fa-eye");
            }

            RenderEditDeleteButtons(builder, 1, lessonPlan);
        }

        /// <summary>
        /// DisablePrimaryBtn is evaluated on each render, so the button follows form edits as they
        /// happen.
        /// </summary>
        private void RenderEntryDialog(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<ScomsDialog>(0);
            builder.AddComponentParameter(1, "Width", "1000px");
            builder.AddComponentParameter(2, "PrimaryButtonText", EntryPanelPrimaryBtnText);
            builder.AddComponentParameter(3, "DisablePrimaryButton", DisablePrimaryBtn());
            builder.AddComponentParameter(4, "OnClose", EventCallback.Factory.Create<bool>(this, YearlyLessonPlanPanelSubmitAsync));
            builder.AddComponentParameter(5, "ShowDialog", ShowEntryPanel);
            builder.AddAttribute(6, "Title", (RenderFragment)(b => b.AddContent(0, EntryPanelTitle)));
            builder.AddAttribute(7, "ChildContent", (RenderFragment)RenderEntryForm);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// While the panel is still loading, only a spinner is shown, so the form never renders
        /// with incomplete lists.
        /// </summary>
        private void RenderEntryForm(RenderTreeBuilder builder)
        {
            if (ShowPanelSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.CloseComponent();
                return;
            }

            // Rows follow a 12-column grid. An admin without section and group selection has four
            // fields (class, subject, teacher, period): 4 × col-md-3 = 12. A teacher without it
            // has three: 3 × col-md-4 = 12.
            var columnClass = (!EnableSectionGroupsSelection && IsAdmin ? "col-md-3" : "col-md-4") + " col-6";

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "row g-2 ");

            // Classes are de-duplicated by ClassId; FormClasses must already be filled by
            // OpenYearlyPlanEntryPanelAsync, because it is used without a null check.
            RenderField(builder, 3, columnClass, false, "100%",
                b => RenderDropdown<DtoForStudentClasses>(b, 0, "Class", true,
                    x => x.ClassId, x => x.ClassName, FormClasses.DistinctBy(x => x.ClassId),
                    YearlyLessonPlan.ClassId, EventCallback.Factory.Create<int>(this, OnClassChangedAsync)));

            if (EnableSectionGroupsSelection)
            {
                // Section and group pick only set the id on the plan; unlike the class, they
                // reload nothing.
                RenderField(builder, 4, "mb-1 col-md-4 col-6", ShowFormFilterSpinner, "100%",
                    b => RenderDropdown<DtoForStudentSection>(b, 0, "Section", true,
                        x => x.SectionID, x => x.SectionName, FormSections,
                        YearlyLessonPlan.SectionId, EventCallback.Factory.Create<int>(this, value => YearlyLessonPlan.SectionId = value)));
                RenderField(builder, 5, "mb-1 col-md-4 col-6", ShowFormFilterSpinner, "100%",
                    b => RenderDropdown<DtoForGroupType>(b, 0, "Group Type", true,
                        x => x.GroupID, x => x.GroupType, FormGroupTypes,
                        YearlyLessonPlan.GroupId, EventCallback.Factory.Create<int>(this, value => YearlyLessonPlan.GroupId = value)));
            }

            RenderField(builder, 6, columnClass, ShowSubjectSpinner, "100%",
                b => RenderDropdown<DtoForClassSubject>(b, 0, "Subject", true,
                    x => x.SubjectId, x => x.SubjectName, FormSubjects?.DistinctBy(x => x.SubjectId),
                    YearlyLessonPlan.SubjectId, EventCallback.Factory.Create<int>(this, value => YearlyLessonPlan.SubjectId = value)));

            // The teacher dropdown shows only for the same two admin roles that IsAdmin checks;
            // Employees is loaded only for those users, so other users never see an empty teacher
            // list.
            builder.OpenComponent<AuthorizeView>(7);
            builder.AddComponentParameter(8, "Roles", RolesOfUser.SchoolAdmin.GetDescription() + "," + RolesOfUser.SuperAdmin.GetDescription());
            builder.AddAttribute(9, "Authorized", (RenderFragment<AuthenticationState>)(context => b =>
                RenderField(b, 0, columnClass, ShowFormFilterSpinner, "100%",
                    b2 => RenderDropdown<DtoForEmployeeDashboard>(b2, 0, "Teacher", true,
                        x => x.StaffId, x => x.FirstName + " " + x.LastName, Employees,
                        YearlyLessonPlan.TeacherId, EventCallback.Factory.Create<int>(this, value => YearlyLessonPlan.TeacherId = value)))));
            builder.CloseComponent();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", columnClass);
            // The estimated period is bound straight to the plan. A value of 0 or less keeps the
            // submit button disabled through DisablePrimaryBtn.
            builder.OpenComponent<ScomsNumericTextBox<int>>(12);
            builder.AddComponentParameter(13, "Label", "Estimated Period");
            builder.AddComponentParameter(14, "Placeholder", "Estimated Period");
            builder.AddComponentParameter(15, "EnableRequiredSymbol", true);
            builder.AddComponentParameter(16, "Value", YearlyLessonPlan.EstimatedPeriod);
            builder.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<int>(this, value => YearlyLessonPlan.EstimatedPeriod = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "col-md-12");
            builder.AddMarkupContent(20, "<label class=\"scoms-label\">Lesson/Unit</label>");
            builder.OpenComponent<ScomsRichEditor>(21);
            builder.AddComponentParameter(22, "Placeholder", "Write Lesson/Unit...");
            builder.AddComponentParameter(23, "MinHeight", "200px");
            builder.AddComponentParameter(24, "MaxHeight", "200px");
            builder.AddAttribute(25, "ToolbarContent", (RenderFragment)RenderLessonToolbar);
            // The stored lesson HTML is handed to the editor as markup for its starting content.
            // The captured reference below is what the submit reads the HTML back from.
            builder.AddAttribute(26, "EditorContent", (RenderFragment)(b => b.AddContent(0, (MarkupString)YearlyLessonPlan?.Lesson)));
            builder.AddComponentReferenceCapture(27, value => LessonEditorRef = (ScomsRichEditor)value);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Toolbar for the lesson editor: a header select with a blank default option followed by
        /// levels 1 to 5, then fixed groups of formatting, colour, list, link and code-block
        /// buttons.
        /// </summary>
        private static void RenderLessonToolbar(RenderTreeBuilder builder)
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
        /// The subject and lesson are added as plain text, so any HTML tags in the stored lesson
        /// show literally in the confirmation.
        /// </summary>
        private void RenderDeleteDialog(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<ScomsDialog>(0);
            builder.AddComponentParameter(1, "ShowDialog", ShowDeleteConfirmation);
            builder.AddComponentParameter(2, "PrimaryButtonText", DeleteConfirmationPrimaryBtnText);
            builder.AddComponentParameter(3, "DisablePrimaryButton", DisableDeleteConfirmationPrimaryBtn);
            builder.AddComponentParameter(4, "OnClose", EventCallback.Factory.Create<bool>(this, DeleteLessonPlanAsync));
            builder.AddAttribute(5, "Title", (RenderFragment)(b => b.AddContent(0, "Confirmation")));
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(b =>
            {
                b.OpenElement(0, "p");
                b.AddMarkupContent(1, "Are you sure you want to delete\n            ");
                b.OpenElement(2, "strong");
                b.AddContent(3, LessonPlanToDelete?.SubjectName);
                b.AddContent(4, " - ");
                b.AddContent(5, LessonPlanToDelete?.Lesson);
                b.CloseElement();
                b.AddMarkupContent(6, "\n            lesson plan?");
                b.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The footer, and with it the Print button, is hidden on mobile, so PDF preview can only
        /// be started on desktop.
        /// </summary>
        private void RenderDetailsDialog(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<ScomsDialog>(0);
            builder.AddComponentParameter(1, "ShowDialog", ShowDetailsDialog);
            builder.AddComponentParameter(2, "Width", "1000px");
            builder.AddComponentParameter(3, "PrimaryButtonText", "Print");
            builder.AddComponentParameter(4, "ShowFooter", !ScomsConfig.IsMobileDevice);
            builder.AddComponentParameter(5, "OnClose", EventCallback.Factory.Create<bool>(this, OnDetailsSubmitAsync));
            builder.AddAttribute(6, "Title", (RenderFragment)(b =>
            {
                b.AddContent(0, LessonPlanDetails?.ClassName);
                b.AddContent(1, " (");
                b.AddContent(2, LessonPlanDetails?.SubjectName);
                b.AddContent(3, ")");
            }));
            builder.AddAttribute(7, "ChildContent", (RenderFragment)RenderDetailsContent);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Everything inside the element with LessonPlanDetailId is what HtmlToPdf turns into the
        /// PDF. The class and subject line is included only on desktop.
        /// </summary>
        private void RenderDetailsContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "height: 500px; max-height: 500px; overflow-y: auto");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "id", LessonPlanDetailId);

            if (!ScomsConfig.IsMobileDevice)
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "d-flex align-items-center justify-content-between mb-2");
                RenderLabeledValue(builder, 6, "Class: ", LessonPlanDetails?.ClassName);
                RenderLabeledValue(builder, 7, "Subject: ", LessonPlanDetails?.SubjectName);
                builder.CloseElement();
            }

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "card mb-2");
            builder.AddMarkupContent(10, "<div class=\"card-header p-1\"><h6><i class=\"fa fa-chalkboard\"></i> Project Work/Activity</h6></div>");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "card-body p-1");
            // The lesson HTML goes through HtmlSanitizer before it is rendered as markup; a null
            // lesson becomes an empty string first.
            builder.AddContent(13, (MarkupString)new Ganss.Xss.HtmlSanitizer().Sanitize(LessonPlanDetails?.Lesson ?? string.Empty));
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
