/*
 * Manages the subjects assigned to a class for a stored year and office, and edits their marks and
 * credit hours in a form filtered by exam type. Start-up reads year, office and organisation data
 * from browser local storage, picks the first level and then its first class, and loads that
 * class's subjects; a level or class change repeats this chain from its own step. Add, edit,
 * delete and year-move actions each open a panel or confirmation dialog, send the record to a
 * service, and on success reload the grid through RefreshClassSubjectsAsync. A successful add or
 * edit is followed by an update confirmation that can open the marks entry form, and a switch from
 * marks to grade goes through an extra confirmation that zeroes the marks before saving. Shared
 * fields such as ClassSubject, ClassId, LevelId and the show and disable flags carry state between
 * these steps, so each handler relies on earlier ones having set them.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Shared.Helper;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Shared.Tenant;

namespace Allevik.Scoms.Examination.Components.Setup
{
    public partial class ClassSubjectsComponent
    {
        [Inject]
        public ILevelsClient LevelsClient { get; set; }

        [Inject]
        public IStudentClassClient ClassClient { get; set; }

        [Inject]
        public JsInteropService JsInteropService { get; set; }

        [Inject]
        public IClassSubjectService ClassSubjectService { get; set; }

        [Inject]
        public ISubjectService SubjectService { get; set; }

        [Inject]
        public IStudentClassClient StudentClassClient { get; set; }

        [Inject]
        public IToastService ToastService { get; set; }

        [Inject]
        public ILocalStorageService LocalStorageService { get; set; }

        [Inject]
        public IExamTypeService ExamTypeService { get; set; }

        [Parameter]
        public Guid SubMenuId { get; set; }

        [Parameter]
        public string ApplicationUrl { get; set; }

        [Parameter]
        public string MenuUrl { get; set; }

        [Parameter]
        public string TenantId { get; set; }

        [Parameter]
        public bool ShowStaticActions { get; set; }

        [Parameter]
        public int? PageSize { get; set; }

        /// <summary>
        /// Read once from local storage at start-up and used by every load, save, delete and year
        /// move; the year move treats YearId - 1 as the source year.
        /// </summary>
        public short YearId { get; set; }

        /// <summary>
        /// Read from local storage at start-up and copied into a record on save only when that
        /// record has no office of its own (0 or less).
        /// </summary>
        public short OfficeId { get; set; }

        /// <summary>
        /// Grid rows for the selected class, year and office; ValidateSubject checks duplicates
        /// against this list, so it must be loaded before a panel save.
        /// </summary>
        public List<DtoForClassSubject> ClassSubjects { get; set; }

        public List<DtoForStudentClasses> Classes { get; set; }

        public List<DtoForSubject> Subjects { get; set; }

        /// <summary>
        /// Rows edited in the marks entry form; they are replaced whenever the exam type changes
        /// and are sent back as one batch on save.
        /// </summary>
        public List<DtoForClassSubject> SubjectsWithMarks { get; set; }

        public List<DtoForExamType> ExamTypes { get; set; }

        /// <summary>
        /// The single record that the panel, the grade confirmation and the delete confirmation all
        /// work on; opening any of them replaces it.
        /// </summary>
        public DtoForClassSubject ClassSubject { get; set; }

        public ScomsGridView<DtoForClassSubject> ClassSubjectGrid { get; set; }

        public List<string> ErrorMessages { get; set; } = new();

        public DtoForOfficeDetail OfficeDetail { get; set; }

        public List<DtoForLevels> Levels { get; set; }

        public DtosForOrgnAuthResponse AuthResponse { get; set; }

        /// <summary>
        /// Selected class; reset to the first class whenever the level changes, and used by every
        /// load, save and the delete's level lookup.
        /// </summary>
        public short ClassId { get; set; }

        /// <summary>
        /// Selected level; drives the class list, the subject list in the panel and the exam types
        /// offered for marks entry.
        /// </summary>
        public short LevelId { get; set; }

        /// <summary>
        /// Exam type whose marks are shown in the marks entry form; 0 when no active exam type
        /// exists.
        /// </summary>
        public short ExamTypeId { get; set; }

        public bool ShowSpinner { get; set; }

        public bool ShowPanelSpinner { get; set; }

        public bool ShowPanel { get; set; }

        public string PanelTitle { get; set; }

        public string PrimaryButtonText { get; set; }

        public bool DisablePrimaryButton { get; set; }

        public bool ShowMarksEntryForm { get; set; }

        public bool ShowMarksEntrySpinner { get; set; }

        public bool ShowDeleteConfirmation { get; set; }

        public bool DisableDeleteConfirmationPrimaryBtn { get; set; }

        public string DeleteConfirmationPrimaryBtnText { get; set; }

        public bool DisableMarksEntryPrimaryButton { get; set; }

        public string MarksEntryPrimaryButtonText { get; set; }

        public bool ShowUpdateConfirmationDialog { get; set; }

        public string UpdateConfirmationDialogPrimaryBtnText { get; set; } = "Update";

        public bool DisableUpdaceConfirmationDialogPrimaryBtn { get; set; } = false;

        /// <summary>
        /// Grade flag as it was when an existing record was loaded into the panel; compared with
        /// ClassSubject.IsGrade on save to spot a switch from marks to grade.
        /// </summary>
        public bool IsGrade { get; set; }

        public bool ShowMarksGradeConfirmationDialog { get; set; }

        public string UpdateMarksGradeConfirmationDialogPrimaryBtnText { get; set; } = "Update";

        public bool DisableMarksGradeUpdateConfirmationDialogPrimaryBtn { get; set; } = false;

        public DtoForSubMenus SubMenu { get; set; }

        public bool ShowMoveToNextYearConfirmation { get; set; }

        public bool DisableMoveToNextYearConfirmationPrimaryBtn { get; set; }

        public string MoveToNextYearConfirmationPrimaryText { get; set; }

        public List<DtoForYear> Years { get; set; }

        /// <summary>
        /// Chooses the service the year move calls: true moves class subjects, false moves
        /// subjects.
        /// </summary>
        public bool MoveClassSubject { get; set; }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;

                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

                // A PageSize passed in as a parameter wins; only when it is null is a size asked
                // from the browser through JS interop.
                PageSize = PageSize ?? await JsInteropService.GetDynamicPageSize().ConfigureAwait(false);

                // These values are assigned only here, so a year or office change made elsewhere
                // shows only once the component is created again.
                YearId = await LocalStorageService.GetItemAsync<short>("userYear").ConfigureAwait(false);
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                Years = await LocalStorageService.GetItemAsync<List<DtoForYear>>("years").ConfigureAwait(false);
                OfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);
                OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
                // Levels depend on the office type, so OfficeDetail must be present; a null entry
                // throws here and the general catch turns it into an error toast, leaving the
                // lists unloaded.
                Levels = await LevelsClient.GetLevelByTypeAsync((short)OfficeDetail.TypeId).ConfigureAwait(false);
                // The first level and then its first class become the defaults; with none, the id
                // falls back to 0 and the later loads are made with 0.
                LevelId = Levels.FirstOrDefault()?.LevelId ?? 0;
                Classes = await ClassClient.GetClassesAsync(LevelId).ConfigureAwait(false);
                ClassId = Classes.FirstOrDefault()?.ClassId ?? 0;
                await RefreshClassSubjectsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // HTTP failures go to the shared handler and any other failure shows its message;
                // in both cases the finally still clears the spinner.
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


        //Level change Event
        private async Task OnLevelChangedAsync(short levelId)
        {
            // A new level brings a new class list, so ClassId is reset to the first class of that
            // level before the subjects reload; the old ClassId would not belong to the new list.
            try
            {
                ShowSpinner = true;
                LevelId = levelId;

                Classes = await ClassClient.GetClassesAsync(LevelId).ConfigureAwait(false);
                ClassId = Classes.FirstOrDefault()?.ClassId ?? 0;

                await RefreshClassSubjectsAsync().ConfigureAwait(false);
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
        /// Reloads the grid rows for ClassId, YearId and OfficeId and is the common last step after
        /// start-up, a level or class change, a save, a delete and a year move. It clears
        /// ShowSpinner in its own finally, so a caller's spinner is already off before the caller's
        /// finally runs.
        /// </summary>
        private async Task RefreshClassSubjectsAsync()
        {
            try
            {
                ShowSpinner = true;
                ClassSubjects = await ClassSubjectService.ClassWiseSubjectAsync(ClassId, YearId, OfficeId).ConfigureAwait(false);
                // The rows are set after an await with ConfigureAwait(false), so the re-render is
                // requested through InvokeAsync to run on the renderer's context.
                InvokeAsync(StateHasChanged);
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
                InvokeAsync(StateHasChanged);
            }
        }

        public void ClassSubjectsSearch(string value)
        {
            // Passes the search text straight to the grid; no list held by this class is filtered
            // here.
            ClassSubjectGrid.Search(value);
        }

        /// <summary>
        /// Opens the add or edit panel for a grid row, or for a new empty DtoForClassSubject from
        /// OnAddBtnClickedAsync. The panel is shown first with its spinner, then the subjects for
        /// the current LevelId are fetched so the subject choice matches the selected level.
        /// </summary>
        private async Task ShowClassSubjectPanelAsync(DtoForClassSubject classSubject)
        {
            try
            {
                ShowPanel = true;
                ShowPanelSpinner = true;
                // A CsId of 0 or less marks a new record, which decides the panel title, the button
                // text and whether a stored record is fetched.
                PanelTitle = classSubject.CsId <= 0 ? "Add Class Subject" : "Edit Class Subject";
                PrimaryButtonText = classSubject.CsId <= 0 ? "Add" : "Update";

                Subjects = await SubjectService.SubjectsAsync(LevelId).ConfigureAwait(false);

                if (classSubject.CsId <= 0)
                {
                    ClassSubject = new();
                }
                else
                {
                    // An edit works on the record as the service returns it, not on the grid row
                    // passed in, and its IsGrade is remembered for the marks-to-grade check on
                    // save.
                    ClassSubject = await ClassSubjectService.ClassSubjectInfoAsync((short)classSubject.CsId).ConfigureAwait(false);
                    IsGrade = ClassSubject.IsGrade;
                }

                DisablePrimaryButton = false;
            }
            catch (HttpRequestException ex)
            {
                // A failed load closes the panel again so the user is not left with an empty form.
                ShowPanel = false;
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ShowPanel = false;
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowPanelSpinner = false;
                InvokeAsync(StateHasChanged);
            }
        }

        private async Task HandleRowSelectAsync(DtoForClassSubject classSubject)
        {
            // Row selection reuses the panel path, so a row with CsId above 0 opens in edit mode.
            await ShowClassSubjectPanelAsync(classSubject).ConfigureAwait(false);
        }

        /// <summary>
        /// Handles the panel's buttons: false closes it, true validates and saves. On success it
        /// reloads the grid and raises the update confirmation, whose yes answer opens the marks
        /// entry form through HandleUpdateConfirmationAsync.
        /// </summary>
        private async Task HandlePanelSubmitAsync(bool status)
        {
            if (!status)
            {
                ShowPanel = false;
                return;
            }

            try
            {
                // Only the first message is shown, and validation stops the save before any field
                // of ClassSubject is changed.
                ErrorMessages = ValidateSubject();

                if (ErrorMessages.Any())
                {
                    ToastService.ShowError(ErrorMessages.FirstOrDefault());
                    return;
                }

                DisablePrimaryButton = true;
                PrimaryButtonText = ClassSubject.CsId > 0 ? "Updating..." : "Adding...";

                // Office and year are filled only when the record has none, so an edited record
                // keeps the office and year it was stored with, while class and level are always
                // overwritten with the current selection.
                if (ClassSubject.OfficeId <= 0)
                {
                    ClassSubject.OfficeId = OfficeId;
                }

                if (ClassSubject.YearId <= 0)
                {
                    ClassSubject.YearId = YearId;
                }

                ClassSubject.ClassId = ClassId;
                // Both flags are set to true on every panel save, whatever the loaded record held.
                ClassSubject.IsMajor = true;
                ClassSubject.IsDerived = true;
                ClassSubject.LevelId = LevelId;

                // Only a change from marks to grade on a loaded subject takes this branch, because
                // IsGrade holds the flag as it was when the panel opened. The save waits for the
                // user's answer in the grade confirmation dialog, and the marks and credit hours
                // are cleared only once the user confirms.
                if (ClassSubject.IsGrade && !IsGrade)
                {
                    ShowPanel = false;

                    ShowMarksGradeConfirmationDialog = true;
                    return;
                }

                // On a failed response the panel stays open with the user's input so it can be
                // corrected; the finally restores the button.
                Response? response = await ClassSubjectService.SubmitClassSubjectAsync(ClassSubject).ConfigureAwait(false);
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }

                ShowPanel = false;
                await RefreshClassSubjectsAsync().ConfigureAwait(false);
                ToastService.ShowSuccess(ClassSubject.CsId > 0 ? "Class Subject updated successfully" : "Subject assigned to class successfully");
                ShowUpdateConfirmationDialog = true;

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
                // Runs on every exit, including validation failures and the grade branch, so the
                // button label goes back to Update or Add according to whether the record has a
                // CsId.
                DisablePrimaryButton = false;
                PrimaryButtonText = ClassSubject.CsId > 0 ? "Update" : "Add";
            }
        }

        /// <summary>
        /// Answer to the prompt shown after a save: no just closes it, yes closes it and opens the
        /// marks entry form for the same class, year and level.
        /// </summary>
        private async Task HandleUpdateConfirmationAsync(bool status)
        {
            if (!status)
            {
                ShowUpdateConfirmationDialog = false;
                return;
            }

            ShowUpdateConfirmationDialog = false;

            await OpenMarksEntryFormAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Saves ClassSubject with the same preparation as HandlePanelSubmitAsync but without the
        /// marks-to-grade check. It also drives the update confirmation dialog's button and closes
        /// both that dialog and the panel after a successful save.
        /// </summary>
        private async Task ClassSubjectSubmitAsync()
        {
            try
            {
                ErrorMessages = ValidateSubject();

                if (ErrorMessages.Any())
                {
                    ToastService.ShowError(ErrorMessages.FirstOrDefault());
                    return;
                }

                DisablePrimaryButton = true;
                PrimaryButtonText = ClassSubject.CsId > 0 ? "Updating..." : "Adding...";

                DisableUpdaceConfirmationDialogPrimaryBtn = true;
                UpdateConfirmationDialogPrimaryBtnText = "Updating...";

                if (ClassSubject.OfficeId <= 0)
                {
                    ClassSubject.OfficeId = OfficeId;
                }

                if (ClassSubject.YearId <= 0)
                {
                    ClassSubject.YearId = YearId;
                }

                ClassSubject.ClassId = ClassId;
                ClassSubject.IsMajor = true;
                ClassSubject.IsDerived = true;
                ClassSubject.LevelId = LevelId;

                Response? response = await ClassSubjectService.SubmitClassSubjectAsync(ClassSubject).ConfigureAwait(false);
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }

                ShowPanel = false;
                ShowUpdateConfirmationDialog = false;
                await RefreshClassSubjectsAsync().ConfigureAwait(false);
                ToastService.ShowSuccess(ClassSubject.CsId > 0 ? "Class Subject updated successfully" : "Subject assigned to class successfully");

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
                DisablePrimaryButton = false;
                PrimaryButtonText = ClassSubject.CsId > 0 ? "Update" : "Add";

                DisableUpdaceConfirmationDialogPrimaryBtn = false;
                UpdateConfirmationDialogPrimaryBtnText = "Update";
            }
        }

        /// <summary>
        /// Answer to the marks-to-grade prompt raised by HandlePanelSubmitAsync. No reopens the
        /// panel with ClassSubject still holding the unsaved edits, including IsGrade set to true.
        /// </summary>
        private async Task HandleMarksGradeUpdateConfirmationAsync(bool status)
        {
            if (!status)
            {
                ShowMarksGradeConfirmationDialog = false;
                ShowPanel = true;
                return;
            }

            try
            {
                UpdateMarksGradeConfirmationDialogPrimaryBtnText = "Updating...";
                DisableMarksGradeUpdateConfirmationDialogPrimaryBtn = true;

                // The six marks and credit-hour fields are zeroed before the save; if the save
                // fails they stay zeroed in ClassSubject and the prompt stays open for another
                // try.
                ClassSubject.TheoryFm = 0;
                ClassSubject.TheoryPm = 0;
                ClassSubject.PracticalFm = 0;
                ClassSubject.PracticalPm = 0;
                ClassSubject.CrHrTh = 0;
                ClassSubject.CrHrPr = 0;

                // ClassSubject already carries the office, year, class and level filled in by
                // HandlePanelSubmitAsync, and its marks are now zeroed, so it is sent as it is.
                Response? response = await ClassSubjectService.SubmitClassSubjectAsync(ClassSubject).ConfigureAwait(false);
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }

                ShowMarksGradeConfirmationDialog = false;
                await RefreshClassSubjectsAsync().ConfigureAwait(false);
                ToastService.ShowSuccess("Class Subject updated successfully");
                // As with a normal save, success leads on to the update confirmation and from
                // there to marks entry.
                ShowUpdateConfirmationDialog = true;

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
                DisableMarksGradeUpdateConfirmationDialogPrimaryBtn = false;
                UpdateMarksGradeConfirmationDialogPrimaryBtnText = "Update";
            }
        }

        private async Task OnClassChangedAsync(short classId)
        {
            // A class change keeps the level and only reloads that class's subjects; the marks
            // form, when next opened, also uses this ClassId.
            ClassId = classId;

            await RefreshClassSubjectsAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Opens the marks entry form: inactive exam types are dropped, the first remaining one is
        /// selected, and the subjects with marks for that type are then loaded.
        /// </summary>
        private async Task OpenMarksEntryFormAsync()
        {
            try
            {
                ShowMarksEntryForm = true;
                ShowMarksEntrySpinner = true;
                MarksEntryPrimaryButtonText = "Update";
                DisableMarksEntryPrimaryButton = false;

                ExamTypes = await ExamTypeService.GetAllExamTypesAsync(LevelId).ConfigureAwait(false);
                ExamTypes = ExamTypes.Where(x => x.IsActive).ToList();
                // Example: exam types with ids 3 (inactive) and 5 (active) give ExamTypeId 5; with
                // only inactive types the id is 0 and the following load asks for exam type 0.
                ExamTypeId = (short)(ExamTypes.FirstOrDefault()?.ExamTypeId ?? 0);

                await RefreshSubjectsWithMarks().ConfigureAwait(false);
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
                ShowMarksEntrySpinner = false;
            }
        }

        /// <summary>
        /// Loads the editable rows for YearId, ClassId and ExamTypeId; used when the form opens,
        /// when the exam type changes and after a successful marks save.
        /// </summary>
        private async Task RefreshSubjectsWithMarks()
        {
            try
            {
                ShowMarksEntrySpinner = true;
                SubjectsWithMarks = await ClassSubjectService.ClassSubjectsAsync(YearId, ClassId, ExamTypeId).ConfigureAwait(false);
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
                ShowMarksEntrySpinner = false;
                InvokeAsync(StateHasChanged);
            }
        }

        private async Task OnExamTypeChangedAsync(short examTypeId)
        {
            ExamTypeId = examTypeId;
            // Switching exam type reloads the rows, so unsaved edits made in the form for the
            // previous type are replaced.
            await RefreshSubjectsWithMarks().ConfigureAwait(false);
        }

        /// <summary>
        /// Answer of the marks entry form: no closes it without saving; yes checks the rows and
        /// sends all of them in one update call.
        /// </summary>
        private async Task HandleSubjectsWithMarksDialogAsync(bool status)
        {
            if (!status)
            {
                ShowMarksEntryForm = false;
                return;
            }

            try
            {
                // The check covers every row: one non-grade subject with TheoryFm of 0 or less
                // blocks the whole batch, while grade subjects pass with any values, such as the
                // zeros set when they were switched to grade.
                if (SubjectsWithMarks.Any(x => !x.IsGrade && x.TheoryFm <= 0))
                {
                    ToastService.ShowError("Every non-grade subjects must have theory full marks");
                    return;
                }

                DisableMarksEntryPrimaryButton = true;
                MarksEntryPrimaryButtonText = "Updating...";

                // Only the id, grade flag, marks and credit hours are copied into the update
                // items; no other field of the rows is sent.
                List<DtoForUpdateClassSubect> subjectsWithMarks = SubjectsWithMarks.Select(x => new DtoForUpdateClassSubect()
                {
                    CsId = x.CsId,
                    CrHrPr = x.CrHrPr,
                    CrHrTh = x.CrHrTh,
                    IsGrade = x.IsGrade,
                    PracticalFm = x.PracticalFm,
                    PracticalPm = x.PracticalPm,
                    TheoryFm = x.TheoryFm,
                    TheoryPm = x.TheoryPm,
                }).ToList();

                Response response = await ClassSubjectService.UpdateClassSubjectAsync(subjectsWithMarks).ConfigureAwait(false);

                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }

                ToastService.ShowSuccess("marks updated successfully");
                // The form is closed before the rows are reloaded, so the reload only refreshes
                // SubjectsWithMarks for the next opening.
                ShowMarksEntryForm = false;
                await RefreshSubjectsWithMarks().ConfigureAwait(false);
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
                DisableMarksEntryPrimaryButton = false;
                MarksEntryPrimaryButtonText = "Update";
            }
        }

        /// <summary>
        /// Prepares the delete prompt and points ClassSubject at the given row, which
        /// DeleteConfirmationDialogAsync reads; this replaces whatever the panel last held.
        /// </summary>
        private void OpenConfirmationDialog(DtoForClassSubject classSubject)
        {
            DisableDeleteConfirmationPrimaryBtn = false;
            DeleteConfirmationPrimaryBtnText = "Delete";
            ShowDeleteConfirmation = true;
            ClassSubject = classSubject;
        }

        private async Task DeleteConfirmationDialogAsync(bool status)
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

                // The level sent with the delete comes from the Classes entry for the selected
                // ClassId, not from LevelId; if that class is not in Classes, FirstOrDefault gives
                // null and the exception is shown by the general catch.
                short levelId = Classes.FirstOrDefault(x => x.ClassId == ClassId).LevelId;

                // The delete is keyed by class, subject, year, office and level rather than by
                // CsId, with both ids narrowed to short.
                Response response = await ClassSubjectService.DeleteClassSubjectAsync((short)ClassSubject.ClassId, (short)ClassSubject.SubjectId, YearId, OfficeId, levelId).ConfigureAwait(false);

                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }

                ShowDeleteConfirmation = false;
                // The name is looked up in Subjects, which is filled only once the panel has been
                // opened; when Subjects is null or lacks the subject, the message has an empty
                // name.
                ToastService.ShowSuccess("Subject " + Subjects?.FirstOrDefault(x => x.SubjectId == ClassSubject.SubjectId)?.SubjectName + " deleted successfully");
                await RefreshClassSubjectsAsync().ConfigureAwait(false);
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
                DisableDeleteConfirmationPrimaryBtn = false;
                DeleteConfirmationPrimaryBtnText = "Delete";
            }
        }

        /// <summary>
        /// Builds the messages for a panel save; an empty list means the record may be sent.
        /// ClassSubjects is read without a null check, so the grid must have loaded first.
        /// </summary>
        private List<string> ValidateSubject()
        {
            List<string> errors = new();

            if (ClassSubject.SubjectId <= 0)
                errors.Add("Subject is required");

            // The record being edited is left out by CsId, so saving an existing subject never
            // reports itself as a duplicate. If the subject name is not in Subjects, the message
            // shows a blank name.
            bool subjectExists = ClassSubjects.Where(x => x.CsId != ClassSubject.CsId).Any(x => x.SubjectId == ClassSubject.SubjectId);
            if (subjectExists)
                errors.Add("Subject " + Subjects?.FirstOrDefault(x => x.SubjectId == ClassSubject.SubjectId)?.SubjectName + " already exists");

            return errors;
        }

        /// <summary>
        /// Stores the chosen subject; for a new record the subject code is copied from Subjects,
        /// while an existing record keeps its stored code even if the subject changes. A subject
        /// missing from Subjects sets SCode to null.
        /// </summary>
        private void OnSubjectChanged(short subjectId)
        {
            ClassSubject.SubjectId = subjectId;

            if (ClassSubject.CsId <= 0)
            {
                ClassSubject.SCode = Subjects.FirstOrDefault(x => x.SubjectId == subjectId)?.SCode;
            }
        }

        private async Task OnAddBtnClickedAsync()
        {
            // A new empty record has CsId 0, so the panel opens in add mode.
            await ShowClassSubjectPanelAsync(new DtoForClassSubject()).ConfigureAwait(false);
        }

        private void OnToNextYearBtnClicked()
        {
            // Passing false makes the confirmed move go through the subject service rather than
            // the class subject service.
            OpenMoveSubjectConfirmationDialog(false);
        }

        private void OpenMoveSubjectConfirmationDialog(bool moveClassSubject)
        {
            MoveClassSubject = moveClassSubject;
            ShowMoveToNextYearConfirmation = true;
            DisableMoveToNextYearConfirmationPrimaryBtn = false;
            MoveToNextYearConfirmationPrimaryText = "Yes";
        }

        /// <summary>
        /// Returns true, meaning disabled, only when ClassSubjects is loaded and empty: an empty
        /// list gives !(false) = true, a non-empty list gives false, and a null list falls back to
        /// true inside the brackets and so also gives false.
        /// </summary>
        private bool DisableMoveToNextYearBtn()
        {
            return !(ClassSubjects?.Any() ?? true);
        }

        /// <summary>
        /// Answer to the year-move prompt: no closes it, yes builds one move request and sends it
        /// to the class subject service or the subject service as MoveClassSubject says.
        /// </summary>
        private async Task SubmitMoveToNextYearConfirmationAsync(bool status)
        {
            if (!status)
            {
                ShowMoveToNextYearConfirmation = false;
                return;
            }

            try
            {
                DisableMoveToNextYearConfirmationPrimaryBtn = true;
                MoveToNextYearConfirmationPrimaryText = "Processing...";

                // The tenant comes from the organisation id in the stored auth data, or is null
                // when that data is missing. The move always runs from the year just before YearId
                // into YearId: with YearId 5 the request has FromYear 4 and ToYear 5.
                DtoForMoveRecords moveRecords = new()
                {
                    TenantId = AuthResponse?.OrgnId.ToString(),
                    FromYear = (short)(YearId - 1),
                    ToYear = YearId,
                    OfficeId = OfficeId
                };

                Response response = MoveClassSubject ? await ClassSubjectService.MoveClassSubjectsToNextYearAsync(moveRecords).ConfigureAwait(false)
                                                     : await SubjectService.MoveSubjectsToNextYearAsync(moveRecords).ConfigureAwait(false);

                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }

                ToastService.ShowSuccess(MoveClassSubject ? "Class subjects moved to next year successfully" : "Subjects moved to current year successfully");
                ShowMoveToNextYearConfirmation = false;
                // After the move the grid is reloaded for the current year so the moved records
                // show up; on a failed response the prompt stays open so the move can be retried.
                await RefreshClassSubjectsAsync().ConfigureAwait(false);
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
                DisableMoveToNextYearConfirmationPrimaryBtn = false;
                MoveToNextYearConfirmationPrimaryText = "Yes";
            }
        }
    }
}
