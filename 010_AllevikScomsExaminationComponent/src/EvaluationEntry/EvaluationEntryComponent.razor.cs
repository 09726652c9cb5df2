/*
 * Drives an evaluation-entry screen. It loads the subjects the current user may mark, fetches
 * per-student evaluation rows for a chosen exam type, class, section and subject, lets marks be
 * edited and submitted, and exports the rows to Excel. OnInitializedAsync reads the user's roles
 * and the stored organisation info before loading subjects, because LoadSubjectsAsync branches on
 * the roles and reads the staff id. OnHandleRefreshButtonAsync stores the selected ids and names,
 * reloads subjects, checks whether entry is locked, picks the first subject and calls
 * RefreshEvaluationsAsync. That method refills Evaluations and reapplies the current sort into
 * FilteredEvaluations.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.Examinations;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System.Net.Http;

namespace Allevik.Scoms.Examination.Components.EvaluationEntry
{
    public partial class EvaluationEntryComponent : ComponentBase
    {
        #region Injected Services

        /// <summary>
        /// Answers whether entry is locked for a year, class and exam type; its result sets
        /// DisableEvaluationEntry on every refresh.
        /// </summary>
        [Inject] public IExaminationSetupValidator ExaminationSetupValidator { get; set; } = null!;

        [Inject] public IAssignmentClient AssignmentClient { get; set; } = null!;
        [Inject] public IAuthService AuthService { get; set; } = null!;
        [Inject] public IExamTypeService ExamTypeService { get; set; } = null!;
        [Inject] public ISubjectService SubjectService { get; set; } = null!;
        [Inject] public IEvaluationSubjectService EvaluationClient { get; set; } = null!;
        [Inject] public AuthenticationStateProvider AuthenticationStateProvider { get; set; } = null!;
        [Inject] public IExportService ExportService { get; set; } = null!;

        [Inject] public ILocalStorageService LocalStorageService { get; set; } = null!;
        [Inject] public IJSRuntime JsRuntime { get; set; } = null!;
        [Inject] public NavigationManager NavigationManager { get; set; } = null!;
        [Inject] public IToastService ToastService { get; set; } = null!;

        #endregion Injected Services

        #region Parameters

        [Parameter] public bool ShowExportAction { get; set; } = true;
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string? ApplicationUrl { get; set; }
        [Parameter] public string? MenuUrl { get; set; }
        /// <summary>
        /// Raised when a typed mark exceeds the full mark, with the evaluation still holding the
        /// rejected value, just before it is reset to 0.
        /// </summary>
        [Parameter] public EventCallback<DtoForEvaluationDetails> OnTextInputChanged { get; set; }

        #endregion Parameters

        #region Components variables

        public ScomsGridView<DtoForStudentsEvaluationDetail> EvaluationGridView { get; set; } = null!;

        #endregion Components variables

        public DtoForSubMenus SubMenu { get; set; } = null!;
        /// <summary>
        /// Rows as loaded, in roll-number order; this list is stamped and submitted, and it is the
        /// source for export. FilteredEvaluations is the sorted view that MarksSortTypeChanged
        /// builds from it.
        /// </summary>
        public List<DtoForStudentsEvaluationDetail> Evaluations { get; set; } = [];
        public List<DtoForStudentsEvaluationDetail> FilteredEvaluations { get; set; } = [];

        public bool ShowSpinner { get; set; } = false;
        public bool ShowSubmitConfirmationDialog { get; set; } = false;

        public bool DisableSubmitConfirmationDialogPrimaryBtn { get; set; } = false;
        public string? SubmitConfirmationDialogPrimaryBtnText { get; set; }
        public List<DtoForSubjectsWithMark> Subjects { get; set; } = [];

        /// <summary>
        /// Set only by OnHandleRefreshButtonAsync, so the first subject load during initialization
        /// runs with all of these at 0.
        /// </summary>
        public short ClassId { get; set; }
        public short SectionId { get; set; }
        public int SubjectId { get; set; }
        public short ExamTypeId { get; set; }

        public DtosForOrgnAuthResponse? AuthResponse { get; set; }
        public List<string> UserRoles { get; set; } = [];

        public string? ClassName { get; set; }
        public string? SectionName { get; set; }
        public string? ExamTypeName { get; set; }

        public bool DisableEvaluationEntry { get; set; }

        /// <summary>
        /// Kept so every refresh reapplies the sort the user last chose.
        /// </summary>
        public MarksSortType MarksSortType { get; set; }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;

                // The application and menu urls are given a leading slash before the lookup.
                SubMenu = MenuService.GetSubMenu(
                    $"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

                UserRoles = await AuthService.GetRolesFromClaimAsync(AuthenticationStateProvider).ConfigureAwait(false);

                // Reads the stored "orgnInfo" entry; it may be null, and its staff id is needed
                // only for the teacher subject lookup.
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse?>("orgnInfo").ConfigureAwait(false);

                await LoadSubjectsAsync().ConfigureAwait(false);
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

        #region Grid

        /// <summary>
        /// Empties Evaluations only; FilteredEvaluations keeps its rows until the next sort or
        /// refresh.
        /// </summary>
        public void ClearGrid() => Evaluations = [];

        public async Task OnHandleRefreshButtonAsync(
            short levelId, short classId, short sectionId, short examTypeId, short yearId, short groupTypeId,
            string className, string sectionName, string examTypeName, string year, string groupType,
            List<DtoForStudentClasses> Classes, List<DtoForExamType> ExamTypes, DtoForExamType ExamType)
        {
            try
            {
                ShowSpinner = true;

                ClassId = classId;
                SectionId = sectionId;
                ExamTypeId = examTypeId;
                ClassName = className;
                SectionName = sectionName;
                ExamTypeName = examTypeName;

                // Renders once so the new names show while the slower loads below run.
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);

                await LoadSubjectsAsync().ConfigureAwait(false);
                // Uses the configured user year for the lock check.
                DisableEvaluationEntry = await ExaminationSetupValidator.IsEntryDisableAsync(ScomsConfig.UserYear, classId, examTypeId).ConfigureAwait(false);

                // Picks the first allowed subject. With no subjects, SubjectId is 0 and rows are
                // still fetched with subject 0.
                SubjectId = Subjects?.FirstOrDefault()?.SubjectId ?? 0;

                await RefreshEvaluationsAsync().ConfigureAwait(false);
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                ShowSpinner = false;
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
        }

        #endregion Grid

        #region Methods

        /// <summary>
        /// Ends by turning the spinner off in its own finally, so during a refresh the spinner
        /// stays off until RefreshEvaluationsAsync turns it back on.
        /// </summary>
        private async Task LoadSubjectsAsync()
        {
            try
            {
                ShowSpinner = true;

                // Any role set without "School Admin" and "Orgn Admin" gets only subjects assigned
                // to this staff member for the class and section. If AuthResponse or its staff id
                // is null, the cast to short throws, and the exception ends up as an error toast.
                if (!UserRoles.Contains("School Admin") && !UserRoles.Contains("Orgn Admin"))
                {
                    Subjects = await AssignmentClient.GetTeacherSubjectsForMarkEntryAsync(
                        ClassId, SectionId, ExamTypeId, ScomsConfig.UserYear, (short)AuthResponse?.EmployeeInfo?.StaffId!).ConfigureAwait(false);
                }
                else
                {
                    Subjects = await SubjectService.SubjectsForMarkEntryAsync(
                        ClassId, ExamTypeId, ScomsConfig.UserYear).ConfigureAwait(false);
                    // Only the admin branch drops grade-type subjects.
                    Subjects = [.. Subjects.Where(x => !x.IsGrade)];
                }
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                ShowSpinner = false;
            }
        }

        /// <summary>
        /// Changes only the subject; class, section and exam type are kept for the reload.
        /// </summary>
        private async Task OnSubjectChangedAsync(int subjectId)
        {
            SubjectId = subjectId;

            await RefreshEvaluationsAsync().ConfigureAwait(false);
        }

        private async Task RefreshEvaluationsAsync()
        {
            try
            {
                ShowSpinner = true;
                Evaluations = await EvaluationClient.GetEvaluationEntryAsync(
                    ExamTypeId, ClassId, SectionId, SubjectId, ScomsConfig.OfficeId, ScomsConfig.UserYear).ConfigureAwait(false);
                if (Evaluations?.Any() == true)
                {
                    // Roll-number order is applied to the loaded rows before any chosen sort.
                    Evaluations = [.. Evaluations.OrderBy(x => x.RollNo)];
                }
                // Rebuilds FilteredEvaluations from the new rows using the last sort type.
                MarksSortTypeChanged(MarksSortType);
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

        private void OnEvaluationSubmit()
        {
            // Opens the dialog with its primary button reset, in case an earlier save left it
            // disabled or relabelled.
            ShowSubmitConfirmationDialog = true;
            SubmitConfirmationDialogPrimaryBtnText = "Yes";
            DisableSubmitConfirmationDialogPrimaryBtn = false;
        }

        private bool DisableSubmitBtn()
        {
            // A null list gives null == false, which is false, so only a non-null empty list or a
            // locked entry disables the button.
            return Evaluations?.Any() == false || DisableEvaluationEntry;
        }

        private async Task EvaluationSubmitAsync(bool status)
        {
            // A false status means the dialog was dismissed, and nothing is saved.
            if (!status)
            {
                ShowSubmitConfirmationDialog = false;
                return;
            }

            try
            {
                // The primary button stays disabled while the request is pending, so it cannot be
                // pressed again.
                DisableSubmitConfirmationDialogPrimaryBtn = true;
                SubmitConfirmationDialogPrimaryBtnText = "Saving...";

                // Every row is stamped with the current office and year before sending.
                Evaluations.ForEach(x =>
                {
                    x.OfficeId = ScomsConfig.OfficeId;
                    x.YearId = ScomsConfig.UserYear;
                });

                Response response = await EvaluationClient.SubmitEvaluationEntryAsync(Evaluations).ConfigureAwait(false);
                // On a failed response the dialog closes and the edited rows stay as they are. On
                // exceptions below, the dialog stays open.
                if (!response.IsSuccess)
                {
                    ShowSubmitConfirmationDialog = false;
                    ToastService.ShowError(response.Message);
                    return;
                }

                ShowSubmitConfirmationDialog = false;
                ToastService.ShowSuccess("Evaluation entries submitted successfully");
                // A successful save reloads the rows from the service.
                await RefreshEvaluationsAsync().ConfigureAwait(false);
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
                // Runs on every path, so the button is usable again the next time the dialog
                // opens.
                SubmitConfirmationDialogPrimaryBtnText = "Yes";
                DisableSubmitConfirmationDialogPrimaryBtn = false;
            }
        }

        /// <summary>
        /// Stores the value first, then rejects it if it exceeds the full mark. For example, with
        /// FullMark 20, 25 shows an error, notifies the parent (or waits 10 ms) and is reset to 0.
        /// A value of 20 is kept.
        /// </summary>
        private async Task EvaluationNoChangedAsync(decimal value, DtoForEvaluationDetails evaluation)
        {
            evaluation.EvalNo = value;

            if (value > evaluation.FullMark)
            {
                ToastService.ShowError("Evaluation marks cannot be greater than full mark");
                if (OnTextInputChanged.HasDelegate)
                {
                    await OnTextInputChanged.InvokeAsync(evaluation).ConfigureAwait(false);
                }
                else
                {
                    await Task.Delay(10).ConfigureAwait(false);
                }

                evaluation.EvalNo = 0;
            }
        }

        private (List<string>, List<object>) PrepareExportData()
        {
            // Header is three fixed columns, the evaluation names, then Total.
            List<string> columns = new()
            {
                "Student ID", "Name", "Roll No."
            };

            // Evaluation names come from the first row only, so cells line up only when every row
            // lists its evaluations in the same order. With no rows, AddRange receives null and
            // throws.
            columns.AddRange(Evaluations.FirstOrDefault()?.EvaluationDetails?.Select(x => x.EvaluationName).ToList()!);
            columns.Add("Total");

            // Each row becomes a list of id, name, roll number, each mark and their sum. Marks 8
            // and 7 give [id, name, roll, 8, 7, 15].
            List<object> data = Evaluations?.Select(x =>
            {
                List<object> result = [x.StudentId, x.FullName, x.RollNo];
                result.AddRange(x.EvaluationDetails?.Select(y => (object)y.EvalNo) ?? []);
                result.Add(x.EvaluationDetails?.Sum(y => y.EvalNo) ?? 0);

                return (object)result;
            }).ToList()!;
            
            return (columns, data);
        }

        private async Task ExportToExcelAsync()
        {
            (List<string>, List<object>) data = PrepareExportData();
            // The rows go out under the sheet name "Evaluation Entries".
            await ExportService.ExportToExcelAsync(data.Item1, data.Item2, GetFileName(), null, "Evaluation Entries").ConfigureAwait(false);
        }

        private string GetFileName()
        {
            // ExamTypeName "Final", ClassName "Five", SectionId 2 and SectionName "A" give
            // "Evaluation_Entry_Final_Five_A". With SectionId 0 the section part is left off.
            string fileName = $"Evaluation_Entry_{ExamTypeName}_{ClassName}";
            if (SectionId > 0)
            {
                fileName += $"_{SectionName}";
            }

            return fileName;
        }

        private bool DisableExportBtn()
        {
            // A null list gives false here, so export stays enabled.
            return Evaluations?.Any() == false;
        }

        private void MarksSortTypeChanged(MarksSortType sortType)
        {
            MarksSortType = sortType;
            // The enum's zero value reuses the Evaluations list itself, already in roll-number
            // order, not a copy. An unmatched value keeps the current FilteredEvaluations. The
            // other arms build new sorted lists.
            FilteredEvaluations = sortType switch
            {
                default(MarksSortType) => Evaluations,
                MarksSortType.RollNo => [.. Evaluations.OrderBy(x => x.RollNo)],
                MarksSortType.StudentName => [.. Evaluations.OrderBy(x => x.FullName)],
                MarksSortType.StudentId => [.. Evaluations.OrderBy(x => x.StudentId)],
                _ => FilteredEvaluations,
            };
        }

        #endregion Methods
    }
}
