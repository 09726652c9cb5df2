/*
 * Runs a Blazor page where staff enter, save, delete and move students' theory and practical marks
 * and grades for one subject of a chosen class, section and exam type. On start it reads the
 * user's roles, device type and the office, year and organisation details kept in local storage,
 * then loads the subjects the user may enter marks for. A refresh records the new selection and
 * reloads subjects; choosing a subject checks whether entry is locked and loads the student rows.
 * Input handlers check each mark or grade as it is typed, and the save, delete and transfer
 * actions send the current selection to the mark processing client. After a successful save,
 * delete or transfer the subject choice is reset, so the user must choose a subject again.
 */
using System.Net.Http.Json;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Shared.Dtos;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Newtonsoft.Json;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Allevik.Scoms.Examination.Components.MarksEntry
{
    public partial class MarksEntryComponent : ComponentBase
    {
        [Inject] public IExaminationSetupValidator ExaminationSetupValidator { get; set; }
        [Inject] public IAssignmentClient AssignmentClient { get; set; }
        [Inject] public IAuthService AuthService { get; set; }
        [Inject] public IMarkProcessingClient MarkProcessingClient { get; set; }
        [Inject] public IExamTypeService ExamTypeService { get; set; }
        [Inject] public ISubjectService SubjectService { get; set; }
        [Inject] public AuthenticationStateProvider AuthenticationStateProvider { get; set; }
        [Inject] public IJSRuntime JSRuntime { get; set; }
        [Inject] public IPreviewer Previewer { get; set; }
        [Inject] public IToastService ToastService { get; set; }
        [Inject] public ILocalStorageService LocalStorageService { get; set; }
        [Inject] public NavigationManager NavigationManager { get; set; }
        /// <summary>
        /// Ids and paths from the host menu; the two URLs get a leading slash added and are used
        /// with SubMenuId to find the sub menu entry.
        /// </summary>
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string ApplicationUrl { get; set; }
        [Parameter] public string MenuUrl { get; set; }
        /// <summary>
        /// Raised when a typed theory mark is over full marks, before the mark is set to zero, so a
        /// parent can react to the rejected input; the two callbacks below do the same for
        /// practical marks and grades.
        /// </summary>
        [Parameter] public EventCallback<DtoForStudentsMark> OnThMarksInputChanged { get; set; }
        [Parameter] public EventCallback<DtoForStudentsMark> OnPrMarksInputChanged { get; set; }
        [Parameter] public EventCallback<DtoForStudentsMark> OnGradeInputChanged { get; set; }
        

        /// <summary>
        /// Rows for the selected subject; only the rows not yet published are sent on save, and the
        /// absent toggles change every row here.
        /// </summary>
        public List<DtoForStudentsMark> StudentsMarks { get; set; }
        public List<DtoForStudentsMark> FilteredStudentsMarks { get; set; }
        public DtosForOrgnAuthResponse AuthResponse { get; set; }
        public DtoForOfficeDetail OfficeDetail { get; set; }
        public bool ShowStudents { get; set; }
        /// <summary>
        /// Office and year come from local storage at start, while class, section and exam type are
        /// set by each refresh; all five go into every save, delete and transfer request.
        /// </summary>
        public short OfficeId { get; set; }
        public short YearId { get; set; }
        public short ClassId { get; set; }
        public short SectionId { get; set; }
        public short ExamTypeId { get; set; }
        public string ClassName { get; set; }
        public string ExamTypeName { get; set; }
        public bool ShowSpinner { get; set; }
        public bool ShowDeleteConfirmationDialog { get; set; }
        public bool ShowMarksTransferDialog { get; set; }
        public string MarksTransferDialogPrimaryBtnText { get; set; }
        public bool DisableMarksTransferDialogPrimaryBtn { get; set; }
        public bool ShowPrintConfirmationDialog { get; set; }
        public DtoForSubMenus SubMenu { get; set; }
        public string PdfUrl { get; set; }
        public List<string> UserRoles { get; set; }
        public bool MarksFromEvaluation { get; set; }
        public bool ShowImportMarksFromEvaluationDialog { get; set; }
        public MarksSortType MarksSortType { get; set; }
        public float GlobalThMarks { get; set; }
        public float GlobalPrMarks { get; set; }
        public bool ShowSubmitSpinner { get; set; }

        /// <summary>
        /// Loads the page context once, with one retry: the first HttpRequestException sets retry
        /// and runs the whole block again, and a second one is shown through the shared handler.
        /// Any other exception is shown as a toast and ends the loop, since retry stays false.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            var hasUnauthorizedRetry = false;
            bool retry;

            do
            {
                // Reset on each pass so that only a fresh HTTP failure can cause another loop.
                retry = false;
                try
                {
                    ShowSpinner = true;
                    SubMenu = MenuService.GetSubMenu
                                       ("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
                    // Roles must be loaded before LoadSubjectsAsync, which picks the subject
                    // source by role.
                    UserRoles = await AuthService.GetRolesFromClaimAsync(AuthenticationStateProvider).ConfigureAwait(false);
                    IsMobileDevice = await JSRuntime
                        .InvokeAsync<bool>("isMobileDevice").ConfigureAwait(false);
                    OfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);
                    YearId = await LocalStorageService.GetItemAsync<short>("userYear").ConfigureAwait(false);
                    AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                    OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
                    await LoadSubjectsAsync().ConfigureAwait(false);
                    // Leaves the loop after a full load; the finally block still runs and hides
                    // the spinner.
                    break;
                }
                catch (HttpRequestException e)
                {
                    if (!hasUnauthorizedRetry)
                    {
                        retry = true;
                        hasUnauthorizedRetry = true;
                    }
                    else
                    {
                        HandleException.HttpRequestException(e, ToastService);
                    }
                }
                catch (Exception e)
                {
                    ToastService.ShowError(e.Message, true);
                }
                finally
                {
                    ShowSpinner = false;
                }
            } while (retry);
        }

        /// <summary>
        /// Records the chosen class, section and exam type, reloads their subjects and clears any
        /// open subject and its entry; the remaining parameters are not read here.
        /// </summary>
        public async Task OnHandleRefreshButtonAsync(short levelId, short classId, short sectionId,
            short examTypeId, short yearId, short groupTypeId, string className, string sectionName,
            string examTypeName, string year, string groupType, List<DtoForStudentClasses> Classes,
            List<DtoForExamType> ExamTypes, DtoForExamType ExamType)
        {
            try
            {
                ShowSpinner = true;
                ClassName = className;
                ExamTypeName = examTypeName;
                SectionName = sectionName;
                ClassId = classId;
                SectionId = sectionId;
                ExamTypeId = examTypeId;
                 // Renders once so the new class and exam names show while subjects are loading.
                 await InvokeAsync(StateHasChanged).ConfigureAwait(false);
                await LoadSubjectsAsync().ConfigureAwait(false);
                ShowStudents = false;
                // The entry object and subject id are reset after the load, so the grid stays
                // hidden until a subject is chosen for the new selection.
                StudentMarkEntry = new();
                SubjectId = 0;
                MarksFromEvaluation = false;
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                HandleException.HttpRequestException(e, ToastService);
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
        /// Empties the subject list, the entry, the rows and the transfer selection and hides the
        /// grid; the null-conditional Clear skips a selection list that was never created.
        /// </summary>
        public void ClearGrid()
        {
            ShowStudents = false;
            Subjects = new();
            StudentMarkEntry = new();
            StudentsMarks = new();
            SubjectId = 0;
            StudentIdsForMarkTransfer?.Clear();
        }

        /// <summary>
        /// Fills Subjects for the current class, exam type and year; errors are shown as toasts and
        /// leave Subjects unchanged.
        /// </summary>
        private async Task LoadSubjectsAsync()
        {
            try
            {
                ShowSpinner = true;
                // A user with neither admin role sees only the subjects assigned to their own
                // staff id for this class and section; admins get every subject of the class for
                // the exam type.
                if (!UserRoles.Contains("School Admin") && !UserRoles.Contains("Orgn Admin"))
                {
                    Subjects = await AssignmentClient.GetTeacherSubjectsForMarkEntryAsync(ClassId,
                        SectionId, ExamTypeId, YearId, (short)AuthResponse?.EmployeeInfo?.StaffId)
                        .ConfigureAwait(false);
                }
                else
                {
                    Subjects = await SubjectService.SubjectsForMarkEntryAsync(ClassId, ExamTypeId, YearId)
                        .ConfigureAwait(false);
                }
            }
            catch (HttpRequestException e)
            {
                HandleException.HttpRequestException(e, ToastService);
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
        /// Shows the grid for the chosen subject, asks the validator whether entry is disabled for
        /// this year, class and exam type, and loads the student rows.
        /// </summary>
        private async Task OnSubjectChangedAsync(short subjectId)
        {
            try
            {
                ShowStudents = true;
                SubjectId = subjectId;
                ShowDetailsSpinner = true;
                DisableMarksEntry = await ExaminationSetupValidator.IsEntryDisableAsync(YearId, ClassId, ExamTypeId).ConfigureAwait(false);
                var currentSubject = Subjects.FirstOrDefault(x => x.SubjectId == subjectId);
                // A subject id not found in Subjects counts as not optional.
                IsOptional = currentSubject?.IsOptional ?? false;
                await LoadStudentsWithMarksEntryAsync().ConfigureAwait(false);
                // Checked rows from the previous subject no longer apply, so the transfer
                // selection is cleared after the new rows load.
                StudentIdsForMarkTransfer?.Clear();
            }
            catch (HttpRequestException e)
            {
                HandleException.HttpRequestException(e, ToastService);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message, true);
            }
            finally
            {
                ShowDetailsSpinner = false;
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Saves the rows shown for the current subject, sending the entry object with office,
        /// year, class and section filled in from the page state.
        /// </summary>
        private async Task UpdateStudentsMarksAsync()
        {
            try
            {
                DisablePrimaryBtn = true;
                ShowSubmitSpinner = true;
                PrimaryButtonText = "Saving...";
                StudentMarkEntry.OfficeId = OfficeId;
                StudentMarkEntry.YearId = YearId;
                StudentMarkEntry.ClassId = ClassId;
                StudentMarkEntry.SectionId = SectionId;
                // Published rows are left out of the request.
                StudentMarkEntry.StudentsMarks = StudentsMarks.Where(x=>!x.IsPublished).ToList();
                
                // When the subject has no practical full marks, every row sent has its practical
                // mark set to 0 and its practical absent flag cleared before submission.
                if (StudentMarkEntry.PracticalFm <= 0)
                {
                    StudentMarkEntry.StudentsMarks.ForEach(x =>
                    {
                        x.PracticalMark = 0;
                        x.PrAbsent = false;
                    });
                }
                
                var response = await MarkProcessingClient.SubmitMarkAsync(StudentMarkEntry).ConfigureAwait(false);
                // On success the grid is closed and the rows cleared, so a new subject must be
                // chosen; on failure the rows stay so the user can correct and save again.
                if (response.IsSuccess)
                {
                    ShowStudents = false;
                    SubjectId = 0;
                    StudentsMarks.Clear();
                    MarksFromEvaluation = false;
                    StudentMarkEntry?.StudentsMarks?.Clear();
                    ToastService.ShowSuccess("Marks updated successfully");
                    await InvokeAsync(StateHasChanged).ConfigureAwait(false);
                }
                else
                {
                    ToastService.ShowError(response.Message, true);
                    await InvokeAsync(StateHasChanged).ConfigureAwait(false);
                }
            }
            catch (HttpRequestException e)
            {
                HandleException.HttpRequestException(e, ToastService);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message, true);
            }
            finally
            {
                // Restores the save button whatever the outcome, including after an exception.
                DisablePrimaryBtn = false;
                PrimaryButtonText = "Save";
                ShowSubmitSpinner = false;
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Rejects a theory mark above the theory full marks: for example, with full marks 75, a
        /// value of 80 shows an error, raises the callback and sets the mark to 0, while 75 is
        /// kept.
        /// </summary>
        private async Task OnTheoryMarksInputAsync(float marks, DtoForStudentsMark studentsMark)
        {
            if (marks > StudentMarkEntry.TheoryFm)
            {
                ToastService.ShowError("Marks cannot be greater than full marks", true);
                if (OnThMarksInputChanged.HasDelegate)
                {
                    await OnThMarksInputChanged.InvokeAsync(studentsMark).ConfigureAwait(false);
                }
                else
                {
                    // With no listener, a short delay still lets the UI process the input before
                    // the mark is reset.
                    await Task.Delay(10).ConfigureAwait(false); // Yield without blocking
                }

                studentsMark.TheoryMark = 0;
            }
        }

        /// <summary>
        /// Same rule as the theory check, using the practical full marks and the practical
        /// callback.
        /// </summary>
        private async Task OnPracticalMarksInputAsync(float marks, DtoForStudentsMark studentsMark)
        {
            if (marks > StudentMarkEntry.PracticalFm)
            {
                ToastService.ShowError("Marks cannot be greater than full marks", true);
                if (OnPrMarksInputChanged.HasDelegate)
                {
                    await OnPrMarksInputChanged.InvokeAsync(studentsMark).ConfigureAwait(false);
                }
                else
                {
                    await Task.Delay(10).ConfigureAwait(false); // Yield without blocking
                }

                studentsMark.PracticalMark = 0;
            }
        }

        /// <summary>
        /// Accepts one letter A to F in either case, optionally followed by a single plus: "b" and
        /// "A+" pass, "G" and "A++" fail, and any failing value is cleared to an empty string after
        /// the callback.
        /// </summary>
        private async Task OnGradeInputAsync(string grade, DtoForStudentsMark studentsMark)
        {
            if (grade.Length > 2 || !Regex.IsMatch(grade, @"^[a-fA-F][+]?$"))
            {
                if (OnGradeInputChanged.HasDelegate)
                {
                    await OnGradeInputChanged.InvokeAsync(studentsMark).ConfigureAwait(false);
                }
                else
                {
                    await Task.Delay(10).ConfigureAwait(false); // Yield without blocking
                }

                studentsMark.Grade = string.Empty;
            }
        }

        /// <summary>
        /// Flips the theory absent flag and zeroes the theory mark in both directions, so marking a
        /// student present again starts from 0.
        /// </summary>
        private static void OnThAbsentChanged(DtoForStudentsMark studentMark)
        {
            studentMark.ThAbsent = !studentMark.ThAbsent;
            studentMark.TheoryMark = 0;
        }

        private static void OnPrAbsentChanged(DtoForStudentsMark studentMark)
        {
            studentMark.PrAbsent = !studentMark.PrAbsent;
            studentMark.PracticalMark = 0;
        }

        /// <summary>
        /// Handles the delete confirmation dialog: false only closes it, true deletes the stored
        /// marks for the selected subject in this class, section, exam type, year and office.
        /// </summary>
        private async Task DeleteSubjectMarksAsync(bool status)
        {
            if (status == false)
            {
                ShowDeleteConfirmationDialog = false;
                return;
            }

            try
            {
                DisableDeleteBtn = true;
                DeleteBtnText = "Deleting...";
                var deleteMark = new DtoForDeleteMark()
                {
                    ClassId = ClassId,
                    SectionId = SectionId,
                    ExamTypeId = ExamTypeId,
                    SubjectId = SubjectId,
                    YearId = YearId,
                    OfficeId = OfficeId
                };
                var response = await MarkProcessingClient.DeleteSubjectMarksAsync(deleteMark).ConfigureAwait(false);
                // The dialog closes only on success; after an error message it stays open with the
                // button restored.
                if (response.IsSuccess)
                {
                    ToastService.ShowSuccess("Marks deleted successfully");
                    ShowDeleteConfirmationDialog = false;
                    ShowStudents = false;
                    SubjectId = 0;
                    StudentsMarks.Clear();
                }
                else
                {
                    ToastService.ShowError(response.Message, true);
                }
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message, true);
            }
            finally
            {
                DisableDeleteBtn = false;
                DeleteBtnText = "Delete";
            }
        }

        /// <summary>
        /// Adds or removes the student id from the transfer selection as the row checkbox changes;
        /// e.Value must hold a bool.
        /// </summary>
        private void OnMarkTransferCheckboxChanged(int studentId, ChangeEventArgs e)
        {
            var isChecked = (bool)e.Value;
            if (isChecked)
            {
                StudentIdsForMarkTransfer.Add(studentId);
            }
            else
            {
                StudentIdsForMarkTransfer.Remove(studentId);
            }
        }

        /// <summary>
        /// Requires at least one checked student, then builds the move request from the current
        /// selection with the open subject as the source; the target subject is set later, from the
        /// dialog.
        /// </summary>
        private void OpenTransferMarksDialog()
        {
            if (StudentIdsForMarkTransfer is not {Count: > 0})
            {
                ToastService.ShowError("Please select at least one student", true);
            }
            else
            {
                MoveSubjectMark = new()
                {
                    ExamTypeId = ExamTypeId,
                    ClassId = ClassId,
                    SectionId = SectionId,
                    FromSubjectId = SubjectId,
                    StaffId = AuthResponse?.EmployeeInfo?.StaffId ?? 0,
                    StudentIds = StudentIdsForMarkTransfer,
                    OfficeId = OfficeId,
                    YearId = YearId,
                    IsOptional = IsOptional
                };
                MarksTransferDialogPrimaryBtnText = "Transfer";
                DisableMarksTransferDialogPrimaryBtn = false;
                ShowMarksTransferDialog = true;
            }
        }
        
        /// <summary>
        /// Handles the transfer dialog: false closes it, true sends the move request and, on
        /// success, closes the dialog and clears the grid so the moved marks are not shown under
        /// the old subject.
        /// </summary>
        private async Task HandleMarksTransferDialogAsync(bool status)
        {
            if (status == false)
            {
                ShowMarksTransferDialog = false;
                return;
            }

            MarksTransferDialogPrimaryBtnText = "Transferring...";
            DisableMarksTransferDialogPrimaryBtn = true;
            try
            {
                var response = await MarkProcessingClient.MoveStudentSubjectMarkAsync(MoveSubjectMark).ConfigureAwait(false);
                if (response.IsSuccess)
                {
                    ToastService.ShowSuccess("Marks transferred successfully");
                    ShowMarksTransferDialog = false;
                    // A new empty list replaces the selection, so the list held by the sent
                    // request is not the one ClearGrid clears.
                    StudentIdsForMarkTransfer = new();
                    ClearGrid();
                }
                else
                {
                    ToastService.ShowError(response.Message, true);
                }
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message, true);
            }
            finally
            {
                MarksTransferDialogPrimaryBtnText = "Transfer";
                DisableMarksTransferDialogPrimaryBtn = false;
            }
        }

        /// <summary>
        /// Returns true only when the source and target subjects share the same theory full and
        /// pass marks and the same practical full and pass marks; for example, 75/27 theory with
        /// 25/10 practical against 75/27 with 25/10 passes, while 75/27 against 100/35 fails.
        /// </summary>
        private bool ValidateMarkTransfer()
        {
            return Subjects?.FirstOrDefault(x => x.SubjectId == MoveSubjectMark.FromSubjectId)?.TheoryFm == Subjects?.FirstOrDefault(x => x.SubjectId == MoveSubjectMark.ToSubjectId)?.TheoryFm && Subjects?.FirstOrDefault(x => x.SubjectId == MoveSubjectMark.FromSubjectId)?.TheoryPm == Subjects?.FirstOrDefault(x => x.SubjectId == MoveSubjectMark.ToSubjectId)?.TheoryPm &&
                   Subjects?.FirstOrDefault(x => x.SubjectId == MoveSubjectMark.FromSubjectId)?.PracticalFm == Subjects?.FirstOrDefault(x => x.SubjectId == MoveSubjectMark.ToSubjectId)?.PracticalFm && Subjects?.FirstOrDefault(x => x.SubjectId == MoveSubjectMark.FromSubjectId)?.PracticalPm == Subjects?.FirstOrDefault(x => x.SubjectId == MoveSubjectMark.ToSubjectId)?.PracticalPm;
        }

        /// <summary>
        /// Flips the shared theory absent state and applies it to every row, zeroing each theory
        /// mark whichever way it flips; the practical toggle below does the same for practical
        /// marks.
        /// </summary>
        private void ToggleAllTheoryAbsent()
        {
            AllThAbsent = !AllThAbsent;
            foreach (var mark in StudentsMarks)
            {
                mark.ThAbsent = AllThAbsent;
                mark.TheoryMark = 0;
            }
        }

        private void ToggleAllPracticalAbsent()
        {
            AllPrAbsent = !AllPrAbsent;
            foreach (var mark in StudentsMarks)
            {
                mark.PrAbsent = AllPrAbsent;
                mark.PracticalMark = 0;
            }
        }
    }
}
