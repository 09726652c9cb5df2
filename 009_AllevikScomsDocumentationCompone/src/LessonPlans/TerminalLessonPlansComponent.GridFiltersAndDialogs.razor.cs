/*
 * Drives the lesson plan grid's filters, its delete and details dialogs, and the tab navigation of
 * the lesson plan editor. Each filter handler writes its value into the shared
 * TerminalLessonPlanFilter, resets PageNumber to 1 and calls RefreshLessonPlansAsync, so the grid
 * reloads from the first page. Changing the class does the most work: it reloads the
 * class-dependent lists and picks the first entry of each list as the new filter default before
 * refreshing. The editor tabs move from Lesson to ProjectWork to Experiment, and the Next button
 * becomes Save on the last tab.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Dtos.Students.Academic;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.RichEditor;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Documentation;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Documentation.Components.LessonPlans
{
    public partial class TerminalLessonPlansComponent
    {
        /// <summary>
        /// Loads the lists that depend on the chosen class and resets the dependent filters, so a
        /// section, subject or exam type from the previous class is not kept.
        /// </summary>
        private async Task OnGridClassChangedAsync(int classId)
        {
            ShowGridFilterSpinner = true;
            TerminalLessonPlanFilter.ClassId = classId;
            TerminalLessonPlanFilter.PageNumber = 1;
            TerminalLessonPlansGridView.ShowSpinner = true;

            try
            {
                // A class id of zero or less means no class is selected, so the else branch clears
                // every dependent list and filter.
                if (classId > 0)
                {
                    var tasks = new List<Task>();
                    Task<List<DtoForStudentSection>>? sectionsTask = null;
                    if (EnableSectionGroupsSelection)
                    {
                        // Admins filter the preloaded Sections locally. Other users fetch only the
                        // sections assigned to them for this class and the configured user year.
                        if (IsAdmin)
                        {
                            GridSections = Sections.Where(x => x.ClassID == classId).ToList();
                        }
                        else
                        {
                            sectionsTask = HrmAssignmentClient.GetTeacherAssignedSectionAsync(
                                (short)TeacherId, ScomsConfig.UserYear, (short)classId);
                            tasks.Add(sectionsTask);
                        }

                        GridGroupTypes = GroupTypes.Where(x => x.ClassID == classId).ToList();
                    }
                    var subjectsTask = LoadSubjectsAsync(classId);

                    tasks.Add(subjectsTask);

                    // Exam types load alongside the class-dependent lists
                    var examTypesTask = ExamTypeService.GetAllExamTypesAsync((GridClasses?
                        .FirstOrDefault(x => x.ClassId == TerminalLessonPlanFilter.ClassId)?.LevelId).Value);
                    tasks.Add(examTypesTask);

                    // The sections, subjects and exam-type requests run at the same time. If any
                    // of them fails, WhenAll throws to the catch block, but ClassId and PageNumber
                    // have already been changed.
                    await Task.WhenAll(tasks);
                    // sectionsTask stays null for admins or when section selection is off, so
                    // GridSections keeps its locally filtered value.
                    if (sectionsTask != null)
                    {
                        GridSections = sectionsTask.Result;
                    }
                    GridExamTypes = examTypesTask.Result;
                    GridSubjects = subjectsTask.Result;

                    // Set default filter values
                    if (EnableSectionGroupsSelection)
                    {
                        // The first item of each list becomes the default, and an empty list gives
                        // 0. For example, sections with ids 4 and 7 set SectionId to 4.
                        TerminalLessonPlanFilter.SectionId = GridSections?.FirstOrDefault()?.SectionID ?? 0;
                        TerminalLessonPlanFilter.GroupId = GridGroupTypes?.FirstOrDefault()?.GroupID ?? 0;
                    }
                    TerminalLessonPlanFilter.SubjectId = GridSubjects?.FirstOrDefault()?.SubjectId ?? 0;
                    TerminalLessonPlanFilter.ExamTypeId = GridExamTypes?.FirstOrDefault()?.ExamTypeId ?? 0;
                }
                else
                {
                    // Clear all dependent lists
                    GridSections?.Clear();
                    GridGroupTypes?.Clear();
                    GridSubjects?.Clear();
                    GridExamTypes?.Clear();
                    TerminalLessonPlanFilter.SectionId = 0;
                    TerminalLessonPlanFilter.GroupId = 0;
                    TerminalLessonPlanFilter.SubjectId = 0;
                    TerminalLessonPlanFilter.ExamTypeId = 0;
                }

                // The refresh runs after both branches, so clearing the class also reloads the
                // grid with the zeroed filters.
                await RefreshLessonPlansAsync().ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                ToastService.ShowError(exception.Message);
            }
            finally
            {
                ShowGridFilterSpinner = false;
                TerminalLessonPlansGridView.ShowSpinner = false;
                // ConfigureAwait(false) can resume off the renderer's context, so the re-render is
                // sent back through InvokeAsync.
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Section, group, subject and exam-type changes only update their filter field and go back
        /// to page 1 before refreshing.
        /// </summary>
        private async Task OnGridSectionChangedAsync(int sectionId)
        {
            TerminalLessonPlanFilter.SectionId = sectionId;
            TerminalLessonPlanFilter.PageNumber = 1;
            await RefreshLessonPlansAsync().ConfigureAwait(false);
        }

        private async Task OnGridGroupChangedAsync(int groupId)
        {
            TerminalLessonPlanFilter.GroupId = groupId;
            TerminalLessonPlanFilter.PageNumber = 1;
            await RefreshLessonPlansAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Keeps the selected plan for DeleteLessonPlanAsync and resets the button, which an
        /// earlier delete attempt may have changed.
        /// </summary>
        private void OpenDeleteConfirmation(DtoForTerminalLessonPlan lessonPlan)
        {
            ShowDeleteConfirmation = true;
            DeleteConfirmationPrimaryBtnText = "Delete";
            DisableDeleteConfirmationPrimaryBtn = false;

            LessonPlanToDelete = lessonPlan;
        }

        /// <summary>
        /// A false status means the dialog was cancelled. If the server reports a failure, the
        /// dialog stays open with the error shown, and the finally block restores the button so the
        /// user can retry.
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

                // Uses the Id of the plan stored by OpenDeleteConfirmation.
                Response response = await LessonPlanClient.DeleteTerminalLessonPlanAsync((LessonPlanToDelete?.Id).Value)
                    .ConfigureAwait(false);

                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }

                ShowDeleteConfirmation = false;

                ToastService.ShowSuccess("Yearly lesson plan deleted successfully.");

                await RefreshLessonPlansAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException httpRequestException)
            {
                // Network errors go to the shared HTTP handler before the general catch block.
                HandleException.HttpRequestException(httpRequestException, ToastService);
            }
            catch (Exception exception)
            {
                ToastService.ShowError(exception.Message);
            }
            finally
            {
                DeleteConfirmationPrimaryBtnText = "Delete";
                DisableDeleteConfirmationPrimaryBtn = false;
            }
        }
        private async Task OnGridSubjectChangedAsync(int subjectId)
        {
            TerminalLessonPlanFilter.SubjectId = subjectId;
            TerminalLessonPlanFilter.PageNumber = 1;
            await RefreshLessonPlansAsync();
        }
        private async Task OnExamTypeChangedAsync(int examTypeId)
        {
            TerminalLessonPlanFilter.ExamTypeId = examTypeId;
            TerminalLessonPlanFilter.PageNumber = 1;
            await RefreshLessonPlansAsync().ConfigureAwait(false);
        }

        private void OpenLessonPlanDetails(DtoForTerminalLessonPlan lessonPlan)
        {
            ShowDetailsDialog = true;
            LessonPlanDetails = lessonPlan;
        }

        /// <summary>
        /// Going back from Experiment lands on ProjectWork. Any other tab goes back to Lesson,
        /// where Prev is disabled and Next is enabled.
        /// </summary>
        private void PrevTab()
        {
            NextButtonText = "Next";
            switch (_activeTabId)
            {
                case ExperimentTabId: _activeTabId = ProjectWorkTabId; break;
                default:
                    _activeTabId = LessonTabId;
                    PrevButtonDisabled = true; NextButtonDisabled = false;
                    break;
            }
        }

        /// <summary>
        /// On the Experiment tab the label reads Save, so the plan is submitted first. The switch
        /// has no Experiment case, so the active tab does not change after saving.
        /// </summary>
        private async Task NextTabAsync()
        {
            if (NextButtonText.Equals("Save"))
            {
                await TerminalLessonPlanPanelSubmitAsync().ConfigureAwait(false);
            }

            switch (_activeTabId)
            {
                case LessonTabId:
                    DisableProjectWorkTab = false;
                    // Each step enables the next tab, waits briefly, and only then makes that tab
                    // active.
                    await Task.Delay(10).ConfigureAwait(false);
                    _activeTabId = ProjectWorkTabId;
                    break;
                case ProjectWorkTabId:
                    DisableExperimentTab = false;
                    await Task.Delay(10).ConfigureAwait(false);
                    // The project work HTML is read from the rich editor when leaving its tab, so
                    // TerminalLessonPlan holds that content before the Save step.
                    TerminalLessonPlan.ProjectWork = await ProjectWorkRichEditorRef.GetHTML().ConfigureAwait(false);
                    _activeTabId = ExperimentTabId;
                    NextButtonText = "Save";
                    break;
            }
            // Prev is enabled after any Next, including a Save.
            PrevButtonDisabled = false;
        }

        /// <summary>
        /// Keeps the button label in step when the user clicks a tab directly instead of using Prev
        /// and Next.
        /// </summary>
        private void OnTabSelectionChanged(string activeTabId)
        {
            if (!activeTabId.Equals(ExperimentTabId))
            {
                NextButtonText = "Next";
            }
            else
            {
                NextButtonText = "Save";
            }
        }

        /// <summary>
        /// Load-more grows the page size instead of moving to another page, so the list is fetched
        /// again with more rows.
        /// </summary>
        private async Task OnLoadMoreAsync(int pageSize)
        {
            ListViewPageSize = pageSize;
            TerminalLessonPlanFilter.PageSize = pageSize;
            await RefreshLessonPlansAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// A true status renders the details element to a PDF through JS interop and opens it in
        /// the previewer. The details dialog stays open.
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
    }
}
