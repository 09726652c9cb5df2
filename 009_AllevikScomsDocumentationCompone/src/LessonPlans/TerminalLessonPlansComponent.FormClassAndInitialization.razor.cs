using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Shared.Dtos.Students.Academic;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Grid.Enum;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;
using static Allevik.Scoms.Shared.Components.Grid.ScomsGridView<CYRODEX.Shared.Dtos.Students.Academic.DtoForTerminalLessonPlan>;

namespace Allevik.Scoms.Documentation.Components.LessonPlans;

public partial class TerminalLessonPlansComponent :
    ComponentBase
{
    /// <summary>
    /// Handles class selection changes and updates the grid data accordingly
    /// </summary>
    /// <param name="classId">Selected class ID</param>
    private async Task OnClassChangedAsync(int classId)
    {
        // Spinner flags are set before any awaiting so the form shows it is loading while
        // sections, exam types and subjects are fetched together.
        try
        {
            ShowSubjectSpinner = true;
            ShowFormFilterSpinner = true;
            TerminalLessonPlan.ClassId = classId; // Update the filter with the selected class ID

            // Prepare task list for optimized parallel loading
            var tasks = new List<Task>();

            // Load sections based on user permissions
            Task<List<DtoForStudentSection>>? sectionTask = null;
            // Admins filter the section list already loaded in OnInitializedAsync locally, while
            // teachers need a server call scoped to their own assignments; only the teacher path
            // adds a task to the parallel list.
            if (EnableSectionGroupsSelection)
            {
                if (IsAdmin)
                {
                    // Filter sections by the selected class ID
                    FormSections = Sections.Where(x => x.ClassID == classId).ToList();
                }
                else
                {
                    // Teachers see only their assigned sections for the selected class
                    sectionTask = HrmAssignmentClient.GetTeacherAssignedSectionAsync(
                        (short)TeacherId,
                        ScomsConfig.UserYear,
                        (short)classId);

                    // sectionTask stays null for admins, and the assignment after WhenAll tests
                    // for that, so the admin's locally filtered FormSections is not overwritten.
                    tasks.Add(sectionTask);
                }
                // Filter group types by the selected class ID
                FormGroupTypes = GroupTypes.Where(x => x.ClassID == classId).ToList();
            }

            // Load exam types based on class level
            var examTypeTask = ExamTypeService.GetAllExamTypesAsync(
                (short)FormClasses?.FirstOrDefault(x => x.ClassId == classId)?.LevelId);

            tasks.Add(examTypeTask);

            // Load subjects for the selected class in parallel
            var subjectsTask = LoadSubjectsAsync(classId);

            tasks.Add(subjectsTask);
            // Execute all data loading tasks in parallel for optimal performance
            await Task.WhenAll(tasks);

            // Apply results to collections (sections only if not admin)
            if (sectionTask != null)
                FormSections = sectionTask.Result;

            // Safe to read .Result here: Task.WhenAll above has already awaited this task, so the
            // read does not block, and any fault was thrown by the await instead.
            FormExamTypes = examTypeTask.Result;
            FormSubjects = subjectsTask.Result;

            // Set default selections for dependent dropdowns
            if (EnableSectionGroupsSelection)
            {
                // Defaults to the first available section and group, or 0 when the class has none,
                // so that no stale value from the previously selected class is left in the form.
                TerminalLessonPlan.SectionId = FormSections.FirstOrDefault()?.SectionID ?? 0;
                TerminalLessonPlan.GroupId = FormGroupTypes.FirstOrDefault()?.GroupID ?? 0;
            }

            // Falls back to 0 when the class level has no exam types, and the exam type is reset
            // on every class change.
            TerminalLessonPlan.ExamTypeId = FormExamTypes.FirstOrDefault()?.ExamTypeId ?? 0;
        }
        catch (HttpRequestException hrex)
        {
            Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(hrex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Reset in finally so that a failed load does not leave the spinners running;
            // StateHasChanged is marshalled through InvokeAsync because it runs after awaited
            // work.
            ShowSubjectSpinner = false;
            ShowFormFilterSpinner = false;
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Loads initial data from the database asynchronously and prepares the component for display.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

            if (ScomsConfig.IsMobileDevice)
            {
                SubMenu.Actions = [.. SubMenu.Actions.Where(x => x.Key != "pdfBtn" && x.Key != "excelBtn")];
            }

            // Create all tasks for parallel execution
            var responseTask = Task.Run(GetResponseData);
            var officeDetailTask = Task.Run(GetOfficeData);
            // The roles, the classes, the sections and the group types are all loaded together
            // here because the IsAdmin branches further down depend on them.
            var rolesTask = AuthService.GetRolesFromClaimAsync(AuthenticationStateProvider);
            var classesTask = MasterDataService.GetClassesAsync();
            var sectionsTask = MasterDataService.GetSectionsAsync();
            var groupTypesTask = MasterDataService.GetGroupTypesAsync();

            // Wait for all tasks to complete in parallel
            await Task.WhenAll([
                responseTask,
                officeDetailTask,
                rolesTask,
                classesTask,
                sectionsTask,
                groupTypesTask,]).ConfigureAwait(false);

            // Assign results
            AuthResponse = responseTask.Result;
            OfficeDetail = officeDetailTask.Result;
            UserRoles = rolesTask.Result;
            Classes = classesTask.Result;
            Sections = sectionsTask.Result;
            GroupTypes = groupTypesTask.Result;

            // TeacherId is 0 for admins, and that value is used for the admins' grid filter
            // instead of a specific teacher.
            TerminalLessonPlanFilter = new TerminalLessonPlanFilter
            {
                OfficeId = (int)ScomsConfig.OfficeId,
                TeacherId = IsAdmin ? 0 : TeacherId,
                PageSize = await JsInteropService.GetDynamicPageSize().ConfigureAwait(false)
            };

            // Load classes
            if (IsAdmin)
            {
                // Admins see only the classes whose LevelId is above 4, while teachers get exactly
                // the classes assigned to them for the current user year.
                GridClasses = Classes.Where(y => y.LevelId > 4).ToList();
            }
            else
            {
                GridClasses = await HrmAssignmentClient.GetTeacherAssignedClassAsync((short)TeacherId, ScomsConfig.UserYear).ConfigureAwait(false);
            }

            // The filter cascade is ordered: the first class picks the sections, the groups, the
            // subjects and the exam level, so ClassId must be set before those steps run. Without
            // a class it falls back to 0.
            TerminalLessonPlanFilter.ClassId = GridClasses?.FirstOrDefault()?.ClassId ?? 0;

            // Set section and group dropdown options and default selections
            if (EnableSectionGroupsSelection)
            {
                if (IsAdmin)
                {
                    GridSections = Sections.Where(x => x.ClassID == TerminalLessonPlanFilter.ClassId).ToList();
                }
                else
                {
                    // Teachers see only their assigned sections for the first class
                    GridSections = await HrmAssignmentClient.GetTeacherAssignedSectionAsync(
                        (short)TeacherId,
                        ScomsConfig.UserYear,
                        (short)TerminalLessonPlanFilter.ClassId).ConfigureAwait(false);
                }
                
                // Selects the first visible section, or 0 when the list is null or empty.
                TerminalLessonPlanFilter.SectionId = GridSections?.FirstOrDefault()?.SectionID ?? 0;

                GridGroupTypes = GroupTypes.Where(x => x.ClassID == TerminalLessonPlanFilter.ClassId).ToList();
                TerminalLessonPlanFilter.GroupId = GridGroupTypes.FirstOrDefault()?.GroupID ?? 0;
            }

            // Prepare all remaining tasks for parallel execution
            var gridSubjectsTask = LoadSubjectsAsync(TerminalLessonPlanFilter.ClassId);
            // The exam types depend on the level of the chosen class, which is looked up from
            // GridClasses by the ClassId that has just been set; without a class there are none.
            var levelId = GridClasses?.FirstOrDefault(x => x.ClassId == TerminalLessonPlanFilter.ClassId)?.LevelId;
            var examTypesTask = levelId is null ? Task.FromResult<List<DtoForExamType>>([]) : ExamTypeService.GetAllExamTypesAsync((short)levelId);

            // Execute all tasks simultaneously
            await Task.WhenAll([gridSubjectsTask, examTypesTask]).ConfigureAwait(false);

            // Assign results
            GridSubjects = gridSubjectsTask.Result;
            GridExamTypes = examTypesTask.Result;

            // Set filter defaults
            TerminalLessonPlanFilter.SubjectId = GridSubjects.FirstOrDefault()?.SubjectId ?? 0;
            TerminalLessonPlanFilter.ExamTypeId = GridExamTypes.FirstOrDefault()?.ExamTypeId ?? 0;

            // Load initial lesson plans
            await RefreshLessonPlansAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException hrex)
        {
            Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(hrex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Cleared in finally so that the page leaves its loading state even when an error
            // toast was shown.
            ShowSpinner = false;
        }
    }
}
