/*
 * Drives a Blazor page where staff enter board-exam results for one class, exam type and subject,
 * then submit them as a single batch. The header component supplies the class and exam type, and
 * LoadSubjectsAsync fills the subject dropdown. Picking a subject loads its students into
 * BoardMarksEntry and StudentsMarks, and the grid templates edit those student objects in place.
 * The confirmation dialog passes its result to SubmitStudentsMarksAsync, which stamps office,
 * year, class and staff onto BoardMarksEntry and posts it. The markup is built by hand in
 * BuildRenderTree with fixed sequence numbers, spread over the Render* helpers and the column
 * templates.
 */
using System.Text.RegularExpressions;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Scoms.UgcReport;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.UgcReport;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Utilities.Components.Evalutaions;

namespace Allevik.Scoms.Examination.Components.MarksEntry;

/// <summary>
/// The sequence numbers used across all render methods run from 0 to 205 without overlapping, so
/// any new element needs numbers that none of the existing calls already use.
/// </summary>
public class BoardMarksEntryComponent : Shared.Components.Dynamic.DynamicMenuComponent
{
    [Inject] public IAssignmentClient AssignmentClient { get; set; } = null!;
    [Inject] public IAuthService AuthService { get; set; } = null!;
    [Inject] public IUgcReportClient UgcReportClient { get; set; } = null!;
    [Inject] public ISubjectService SubjectService { get; set; } = null!;
    [Inject] public AuthenticationStateProvider AuthenticationStateProvider { get; set; } = null!;
    [Inject] public IJSRuntime JSRuntime { get; set; } = null!;
    [Inject] public IPreviewer Previewer { get; set; } = null!;
    [Inject] public IToastService ToastService { get; set; } = null!;
    [Inject] public ILocalStorageService LocalStorageService { get; set; } = null!;
    [Inject] public NavigationManager NavigationManager { get; set; } = null!;
    [Inject] public IExportService ExportService { get; set; } = null!;
    /// <summary>
    /// Holds the full-mark settings for the selected subject, as returned by the server. Its
    /// BoardStudentMarks are sent back on submit, and its TheoryFm and PracticalFm are the limits
    /// the mark inputs are checked against.
    /// </summary>
    private DtoForBoardMarksEntry? BoardMarksEntry { get; set; }
    /// <summary>
    /// The grid's data source, sorted by roll number. Grid templates and the select-all checkboxes
    /// change these objects directly, and submit copies this list into BoardMarksEntry.
    /// </summary>
    private List<DtoForBoardStudentMark>? StudentsMarks { get; set; }
    private List<DtoForSubjectsWithMark>? Subjects { get; set; }
    /// <summary>
    /// Starts as null! and is replaced by an empty DTO on refresh or clear. Readers therefore use
    /// null-conditionals, and an empty DTO has no SubjectId to load students for.
    /// </summary>
    private DtoForSubjectsWithMark SelectedSubject { get; set; } = null!;
    private DtosForOrgnAuthResponse? AuthResponse { get; set; }
    private bool ShowStudents { get; set; }
    private short ClassId { get; set; }
    private short ExamTypeId { get; set; }
    private bool ShowSpinner { get; set; }
    private bool IsOptional { get; set; }
    private bool ShowSubmitConfirmation { get; set; }
    /// <summary>
    /// Shared between the dialog's primary button and DisableMarksSubmitBtn, so both stay disabled
    /// while a submit is running.
    /// </summary>
    private bool DisablePrimaryBtn { get; set; }
    private string PrimaryButtonText { get; set; } = null!;
    private bool ShowDetailsSpinner { get; set; }
    /// <summary>
    /// Assigned by the component reference capture in RenderStudentsGrid. It stays unset until the
    /// grid has rendered once, which is why the disable checks reach it through null-conditionals.
    /// </summary>
    private ScomsGridView<DtoForBoardStudentMark> MarksEntryGridView { get; set; } = null!;
    /// <summary>
    /// These two drive the header checkboxes of the Absent and Fail columns. The checkboxes in the
    /// individual rows do not read them.
    /// </summary>
    private bool AllAbsent { get; set; }
    private bool AllFail { get; set; }
    private List<string> UserRoles { get; set; } = [];
    private bool ShowSubmitSpinner { get; set; }

    /// <summary>
    /// Roles and the stored organisation info must be loaded before LoadSubjectsAsync, because that
    /// method reads UserRoles to choose its source and reads AuthResponse for the staff id. At this
    /// point ClassId and ExamTypeId are still 0, so the first subject query runs with zero for
    /// both.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            // ConfigureAwait(false) is used throughout, so later UI refreshes go through
            // InvokeAsync(StateHasChanged) to get back onto the renderer's context.
            await base.OnInitializedAsync().ConfigureAwait(false);
            UserRoles = await AuthService.GetRolesFromClaimAsync(AuthenticationStateProvider)
                .ConfigureAwait(false);
            // Reads the organisation and employee info saved under the "orgnInfo" local-storage
            // key. If the key is absent the result can be null, and the staff-id casts later
            // depend on it.
            AuthResponse = await LocalStorageService
                .GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo")
                .ConfigureAwait(false);
            await LoadSubjectsAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            // HTTP failures go to the shared handler, and any other exception is reduced to a
            // toast with its message, so initialization never throws into the renderer.
            HandleException.HttpRequestException(ex, ToastService, null);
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
    /// This signature must match the Func passed as OnRefresh in BuildRenderTree, parameter for
    /// parameter. Of the values the header supplies, only the class id and exam type id are stored.
    /// </summary>
    public async Task OnHandleRefreshButtonAsync(short levelId, short classId, short sectionId, short examTypeId,
        short yearId, short groupTypeId, string className, string sectionName, string examTypeName, string year,
        string groupType, List<DtoForStudentClasses> Classes, List<DtoForExamType> ExamTypes, DtoForExamType ExamType)
    {
        try
        {
            ShowSpinner = true;
            ClassId = classId;
            ExamTypeId = examTypeId;
            // Renders once before the load so the spinner shows while LoadSubjectsAsync is
            // waiting.
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            await LoadSubjectsAsync().ConfigureAwait(false);
            // The old student grid and subject selection are dropped after the new subject list
            // arrives, so a stale subject is never paired with the new class.
            ShowStudents = false;
            SelectedSubject = new DtoForSubjectsWithMark();
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, null);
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
    /// Wired to the header's OnSelectionChanged. It empties the lists in place rather than
    /// replacing them, and it leaves ClassId and ExamTypeId untouched until the next refresh.
    /// </summary>
    public void ClearGrid()
    {
        ShowStudents = false;
        Subjects?.Clear();
        StudentsMarks?.Clear();
        SelectedSubject = new DtoForSubjectsWithMark();
    }

    /// <summary>
    /// Fetches the board marks record for the current year, office, class, exam type and selected
    /// subject. The ordering by RollNo and then StudentId gives a stable row order when roll
    /// numbers repeat.
    /// </summary>
    private async Task LoadStudentsWithMarksEntryAsync()
    {
        try
        {
            ShowDetailsSpinner = true;
            StudentsMarks?.Clear();
            BoardMarksEntry = await UgcReportClient.GetBoardStudentMarksAsync(ScomsConfig.UserYear,
                ScomsConfig.OfficeId, ClassId, ExamTypeId, (SelectedSubject?.SubjectId)!.Value).ConfigureAwait(false);
            // StudentsMarks is a new sorted list built from BoardStudentMarks, but the row objects
            // are shared. Edits in the grid therefore change the same objects BoardMarksEntry
            // holds.
            StudentsMarks = BoardMarksEntry?.BoardStudentMarks.OrderBy(x => x.RollNo).ThenBy(x => x.StudentId)
                .ToList();
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, null);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            ShowDetailsSpinner = false;
        }
    }

    /// <summary>
    /// Chooses the subject source by role. A user holding neither "School Admin" nor "Orgn Admin"
    /// gets only the subjects assigned to their staff id. Admins get every mark-entry subject for
    /// the class and exam type.
    /// </summary>
    private async Task LoadSubjectsAsync()
    {
        try
        {
            ShowSpinner = true;
            if (!UserRoles.Contains("School Admin") && !UserRoles.Contains("Orgn Admin"))
            {
                // The section is fixed at 0, matching the header, which has section selection
                // disabled. If AuthResponse or its staff id is null, the cast to short throws
                // InvalidOperationException, and the catch shows it as a toast.
                Subjects = await AssignmentClient.GetTeacherSubjectsForMarkEntryAsync(ClassId,
                        sectionId: 0,
                        ExamTypeId, ScomsConfig.UserYear, (short)AuthResponse?.EmployeeInfo?.StaffId)
                    .ConfigureAwait(false);
                // This return skips the admin query, but the finally block still runs and clears
                // the spinner.
                return;
            }

            Subjects = await SubjectService.SubjectsForMarkEntryAsync(ClassId, ExamTypeId, ScomsConfig.UserYear)
                .ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, null);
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
    /// Invoked by the subject dropdown. The order matters: ShowStudents and ShowDetailsSpinner are
    /// set first, so the grid area shows a spinner while the marks load. IsOptional is copied from
    /// the chosen subject.
    /// </summary>
    private async Task OnSubjectChangedAsync(DtoForSubjectsWithMark subject)
    {
        try
        {
            ShowStudents = true;
            SelectedSubject = subject;
            ShowDetailsSpinner = true;
            IsOptional = subject.IsOptional;
            await LoadStudentsWithMarksEntryAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, null);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            ShowDetailsSpinner = false;
            // Re-renders after the spinner flag is cleared, even when the load failed, so the grid
            // area never stays stuck on the spinner.
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Only opens the dialog and resets its button. The actual submit happens when the dialog
    /// closes with true.
    /// </summary>
    private void OpenSubmitConfirmation()
    {
        ShowSubmitConfirmation = true;
        PrimaryButtonText = "Save";
        DisablePrimaryBtn = false;
    }

    /// <summary>
    /// Receives the dialog's close result. False means the user dismissed the dialog, so it is
    /// hidden and nothing is sent. On true, the button is locked, the header fields are stamped,
    /// and the record is posted.
    /// </summary>
    private async Task SubmitStudentsMarksAsync(bool status)
    {
        if (!status)
        {
            ShowSubmitConfirmation = false;
            return;
        }

        try
        {
            DisablePrimaryBtn = true;
            ShowSubmitSpinner = true;
            PrimaryButtonText = "Saving...";
            // Assumes a subject's marks were loaded. With BoardMarksEntry null this throws
            // NullReferenceException, which the general catch reports as a toast.
            BoardMarksEntry!.OfficeId = ScomsConfig.OfficeId;
            BoardMarksEntry!.YearId = ScomsConfig.UserYear;
            BoardMarksEntry!.ClassId = ClassId;
            // Both audit fields get the current staff id. The cast throws if no employee staff id
            // is stored, and the error is reported through the catch.
            BoardMarksEntry.CreatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId!;
            BoardMarksEntry.LastUpdatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId!;
            BoardMarksEntry.BoardStudentMarks = StudentsMarks!.ToList();

            // When the subject has no practical full marks, the practical column is not rendered.
            // Every practical mark is forced to 0 here, so values left from earlier edits are not
            // submitted. For example, PracticalFm 0 and a row holding 15 is sent as 0.
            if (BoardMarksEntry.PracticalFm <= 0)
                BoardMarksEntry.BoardStudentMarks.ForEach(x => x.PracticalMark = 0);

            var response = await UgcReportClient.SubmitBoardStudentMarksAsync(BoardMarksEntry).ConfigureAwait(false);
            if (response.IsSuccess)
            {
                // On success the grid is hidden and cleared, so the user must pick a subject again
                // to see the saved marks. On failure the grid and dialog stay open with the
                // server's message shown.
                ShowStudents = false;
                StudentsMarks.Clear();
                ShowSubmitConfirmation = false;
                ToastService.ShowSuccess("Marks updated successfully");
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
            else
            {
                ToastService.ShowError(response.Message);
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, null);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            // Runs on every outcome, including exceptions, so the dialog button is usable again
            // and its label goes back to "Save".
            DisablePrimaryBtn = false;
            PrimaryButtonText = "Save";
            ShowSubmitSpinner = false;
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Runs on each input event of a theory cell. A value above BoardMarksEntry.TheoryFm resets
    /// that row's theory mark to 0. For example, with TheoryFm 75, typing 80 gives an error toast
    /// and 0, while typing 75 is kept.
    /// </summary>
    private async Task OnTheoryMarksInputAsync(decimal marks, DtoForBoardStudentMark studentsMark)
    {
        if (marks > BoardMarksEntry!.TheoryFm)
        {
            ToastService.ShowError("Marks cannot be greater than full marks");
            // The short await yields before the field is reset, so the reset happens after the
            // current input event has been handled.
            await Task.Delay(10).ConfigureAwait(false);
            studentsMark.TheoryMark = 0;
        }
    }

    /// <summary>
    /// Same rule as the theory check, applied against PracticalFm. For example, with PracticalFm
    /// 25, typing 30 resets that row's practical mark to 0.
    /// </summary>
    private async Task OnPracticalMarksInputAsync(decimal marks, DtoForBoardStudentMark studentsMark)
    {
        if (marks > BoardMarksEntry!.PracticalFm)
        {
            ToastService.ShowError("Marks cannot be greater than full marks");
            await Task.Delay(10).ConfigureAwait(false);
            studentsMark.PracticalMark = 0;
        }
    }

    /// <summary>
    /// Accepts one letter from A to F in either case, optionally followed by "+". "A+", "b" and "F"
    /// are kept. "G", "A-" and "A++" clear the grade. An empty string also fails the pattern and is
    /// cleared to empty.
    /// </summary>
    private async Task OnGradeInputAsync(string grade, DtoForBoardStudentMark studentsMark)
    {
        if (grade.Length > 2 || !Regex.IsMatch(grade, @"^[a-fA-F][+]?$"))
        {
            ToastService.ShowError("Invalid grade format. Please enter a valid grade (e.g., A+, B, C, etc.)");
            await Task.Delay(10).ConfigureAwait(false);
            studentsMark.Grade = string.Empty;
        }
    }

    /// <summary>
    /// Toggles the absent flag and clears every mark field in both directions. Unmarking absent
    /// does not bring back earlier marks, and the row starts again from zero.
    /// </summary>
    private static void OnAbsentChanged(DtoForBoardStudentMark studentMark)
    {
        studentMark.Absent = !studentMark.Absent;
        studentMark.TheoryMark = 0;
        studentMark.Gpa = 0;
        studentMark.PracticalMark = 0;
        studentMark.Grade = string.Empty;
    }

    /// <summary>
    /// The submit control is disabled while a save or a student load is running, and also when the
    /// grid has no rows. The `!= true` comparison also covers a grid that has not rendered yet.
    /// </summary>
    private bool DisableMarksSubmitBtn()
    {
        if (DisablePrimaryBtn || ShowDetailsSpinner)
            return true;

        return MarksEntryGridView?.SortedDataSource?.Any() != true;
    }

    /// <summary>
    /// Exports the rows the grid holds in SortedDataSource and the columns from GetExportColumns.
    /// The same title and file name are used for the PDF and the Excel export.
    /// </summary>
    private ExportDto<DtoForBoardStudentMark> PrepareExportGridData()
    {
        var reportData = MarksEntryGridView.SortedDataSource.ToList();
        var exportColumns = MarksEntryGridView.GetExportColumns();
        const string title = "Board Marks Entry Report";
        const string fileName = "Board_Marks_Entry_Report";
        return new ExportDto<DtoForBoardStudentMark>
        {
            Data = reportData,
            Columns = exportColumns,
            Note = title,
            FileName = fileName
        };
    }

    private async Task ExportToPdfAsync()
    {
        var exportData = PrepareExportGridData();
        await ExportService.ExportToPdfAsync(exportData).ConfigureAwait(false);
    }

    private async Task ExportToExcelAsync()
    {
        var exportData = PrepareExportGridData();
        await ExportService.ExportToExcelAsync(exportData).ConfigureAwait(false);
    }

    /// <summary>
    /// Enabled only once the grid exists and has at least one row.
    /// </summary>
    private bool DisableExportBtn() => MarksEntryGridView?.SortedDataSource?.Any() != true;

    /// <summary>
    /// A GPA above 4 resets the row's GPA to 0. For example, 4.2 is rejected, while 4 and 3.6 are
    /// kept.
    /// </summary>
    private async Task OnGpaInputAsync(decimal gpa, DtoForBoardStudentMark marksEntry)
    {
        if (gpa > 4)
        {
            ToastService.ShowError("GPA cannot be greater than 4");
            await Task.Delay(10).ConfigureAwait(false);
            marksEntry.Gpa = 0;
        }
    }

    /// <summary>
    /// Applies the header checkbox to every loaded row. Checking or unchecking both clear all
    /// marks, GPA and grade, just as the per-row toggle does.
    /// </summary>
    private void AllAbsentChecked(bool isChecked)
    {
        AllAbsent = isChecked;
        StudentsMarks.ForEach(x =>
        {
            x.Absent = isChecked;
            x.TheoryMark = 0;
            x.PracticalMark = 0;
            x.Gpa = 0;
            x.Grade = string.Empty;
        });
    }

    /// <summary>
    /// Sets the fail flag on every loaded row and leaves the marks unchanged.
    /// </summary>
    private void AllFailChecked(bool isChecked)
    {
        AllFail = isChecked;
        StudentsMarks.ForEach(x => { x.IsFailed = isChecked; });
    }

    /// <summary>
    /// Layout from top to bottom: the header, an optional saving spinner, then either the page
    /// spinner or the card with the subject controls and student grid. The confirmation dialog is
    /// always rendered, and its visibility comes from ShowSubmitConfirmation.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "mt-1");
        // The header is asked for class and section by teacher, with section selection turned off.
        // A change in selection clears the grid, and the refresh button reloads the subjects
        // through OnHandleRefreshButtonAsync.
        builder.OpenComponent<ExaminationHeadComponent>(2);
        builder.AddComponentParameter(3, "ClassSectionByTeacher", true);
        builder.AddComponentParameter(4, "OnSelectionChanged", EventCallback.Factory.Create(this, ClearGrid));
        builder.AddComponentParameter(5, "EnableSectionSelection", false);
        builder.AddComponentParameter(6, "OnRefresh",
            new Func<short, short, short, short, short, short, string, string, string, string, string,
                List<DtoForStudentClasses>, List<DtoForExamType>, DtoForExamType, Task>(OnHandleRefreshButtonAsync));
        builder.CloseComponent();
        builder.CloseElement();

        // The saving spinner is added on top of the rest of the page rather than replacing it, so
        // the grid stays in place during a submit.
        if (ShowSubmitSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(7);
            builder.AddComponentParameter(8, "Centered", true);
            builder.AddComponentParameter(9, "Label", "Saving Marks...");
            builder.CloseComponent();
        }

        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(10);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "card");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "card-header py-1 px-2");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "d-flex flex-column flex-md-row gap-2");
            // The four helpers write into the same flex row of the card header, in this order:
            // subject, full marks, marks range, toolbar.
            RenderSubjectSelector(builder);
            RenderSubjectFullMarks(builder);
            RenderMarksRange(builder);
            RenderToolbar(builder);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            if (ShowStudents)
                RenderStudentsGrid(builder);
        }

        builder.OpenComponent<ScomsDialog>(197);
        builder.AddComponentParameter(198, "ShowDialog", ShowSubmitConfirmation);
        builder.AddComponentParameter(199, "PrimaryButtonText", PrimaryButtonText);
        builder.AddComponentParameter(200, "DisablePrimaryButton", DisablePrimaryBtn);
        // The dialog reports true or false on close, and that value goes straight to
        // SubmitStudentsMarksAsync.
        builder.AddComponentParameter(201, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitStudentsMarksAsync));
        builder.AddAttribute(202, "Title", (RenderFragment)(title => title.AddContent(203, "Confirmation")));
        builder.AddAttribute(204, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(205, "<p>Are you sure you want to submit the marks?</p>")));
        builder.CloseComponent();
    }

    /// <summary>
    /// The dropdown uses each subject DTO as its own value and shows SubjectName as its text. The
    /// list goes through DistinctBy(SubjectId), so a subject listed more than once shows once,
    /// keeping its first occurrence.
    /// </summary>
    private void RenderSubjectSelector(RenderTreeBuilder builder)
    {
        builder.OpenElement(17, "div");
        builder.OpenComponent<ScomsDropdownList<DtoForSubjectsWithMark, DtoForSubjectsWithMark>>(18);
        builder.AddComponentParameter(19, "Label", "Subject");
        builder.AddComponentParameter(20, "EnableFilter", true);
        builder.AddComponentParameter(21, "GetItemValue",
            new Func<DtoForSubjectsWithMark, DtoForSubjectsWithMark>(item => item));
        builder.AddComponentParameter(22, "GetItemText",
            new Func<DtoForSubjectsWithMark, string>(item => item.SubjectName));
        builder.AddComponentParameter(23, "SelectedValue", SelectedSubject);
        builder.AddComponentParameter(24, "SelectedValueChanged",
            EventCallback.Factory.Create<DtoForSubjectsWithMark>(this, OnSubjectChangedAsync));
        builder.AddComponentParameter(25, "Placeholder", "Subject");
        builder.AddComponentParameter(26, "DataSource", Subjects?.DistinctBy(x => x.SubjectId));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Shows the selected subject's settings once students are visible. Grade-based subjects get a
    /// "Grade" badge in place of the mark boxes. The practical boxes appear only when PracticalFm
    /// is above 0.
    /// </summary>
    private void RenderSubjectFullMarks(RenderTreeBuilder builder)
    {
        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "d-flex gap-2 justify-content-between align-items-center");
        if (ShowStudents)
        {
            if (SelectedSubject?.IsOptional ?? false)
                builder.AddMarkupContent(30, "<div><span class=\"badge brand-background-color\">Optional</span></div>");

            if (SelectedSubject?.IsGrade ?? false)
            {
                builder.AddMarkupContent(31, "<div><span class=\"badge brand-background-color\">Grade</span></div>");
            }
            else
            {
                // These read-only boxes show SelectedSubject's values. The input checks use
                // BoardMarksEntry's full marks instead.
                RenderReadOnlyMarksBox(builder, 32, "Theory (FM)", SelectedSubject!.TheoryFm,
                    value => SelectedSubject.TheoryFm = value);
                RenderReadOnlyMarksBox(builder, 38, "Theory (PM)", SelectedSubject.TheoryPm,
                    value => SelectedSubject.TheoryPm = value);
                if (SelectedSubject.PracticalFm > 0f)
                {
                    RenderReadOnlyMarksBox(builder, 43, "Practical (FM)", SelectedSubject.PracticalFm,
                        value => SelectedSubject.PracticalFm = value);
                    RenderReadOnlyMarksBox(builder, 48, "Practical (PM)", SelectedSubject.PracticalPm,
                        value => SelectedSubject.PracticalPm = value);
                }
            }
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Uses five sequence numbers from the given start (start to start+4). Callers space their
    /// starts so the ranges do not collide, for example 32–36, then 38–42, 43–47 and 48–52.
    /// </summary>
    private void RenderReadOnlyMarksBox(RenderTreeBuilder builder, int sequence, string label, float value,
        Action<float> valueChanged)
    {
        builder.OpenComponent<ScomsNumericTextBox<float>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Label", label);
        builder.AddComponentParameter(sequence + 2, "ReadOnly", true);
        builder.AddComponentParameter(sequence + 3, "Value", value);
        builder.AddComponentParameter(sequence + 4, "ValueChanged", EventCallback.Factory.Create(this, valueChanged));
        builder.CloseComponent();
    }

    /// <summary>
    /// Shows the highest and lowest total (theory plus practical) among the loaded students, only
    /// for mark-based subjects. For example, totals of 40+10 and 25+5 show Max 50 and Min 30. The
    /// boxes are read-only, and their callbacks only update local copies.
    /// </summary>
    private void RenderMarksRange(RenderTreeBuilder builder)
    {
        builder.OpenElement(54, "div");
        builder.AddAttribute(55, "class", "d-flex gap-2 justify-content-between");
        if (StudentsMarks?.Any() == true && SelectedSubject?.IsGrade == false && ShowStudents)
        {
            var minMarks = (float)StudentsMarks.Min(x => x.TheoryMark + x.PracticalMark);
            var maxMarks = (float)StudentsMarks.Max(x => x.TheoryMark + x.PracticalMark);

            builder.OpenComponent<ScomsNumericTextBox<float>>(56);
            builder.AddComponentParameter(57, "Label", "Max Marks");
            builder.AddComponentParameter(58, "LabelClass", "text-success");
            builder.AddComponentParameter(59, "InputClass", "text-success");
            builder.AddComponentParameter(60, "ReadOnly", true);
            builder.AddComponentParameter(61, "Value", maxMarks);
            builder.AddComponentParameter(62, "ValueChanged",
                EventCallback.Factory.Create<float>(this, value => { maxMarks = value; }));
            builder.CloseComponent();

            builder.OpenComponent<ScomsNumericTextBox<float>>(63);
            builder.AddComponentParameter(64, "Label", "Min Marks");
            builder.AddComponentParameter(65, "LabelClass", "text-danger");
            builder.AddComponentParameter(66, "InputClass", "text-danger");
            builder.AddComponentParameter(67, "ReadOnly", true);
            builder.AddComponentParameter(68, "Value", minMarks);
            builder.AddComponentParameter(69, "ValueChanged",
                EventCallback.Factory.Create<float>(this, value => { minMarks = value; }));
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Nothing is rendered unless a marks record with at least one student is loaded and the grid
    /// is visible. The search box and the column chooser are left out on mobile devices.
    /// </summary>
    private void RenderToolbar(RenderTreeBuilder builder)
    {
        if (BoardMarksEntry?.BoardStudentMarks?.Any() != true || !ShowStudents)
            return;

        builder.AddMarkupContent(70, "<div class=\"mx-auto\"></div>");
        builder.OpenElement(71, "div");
        builder.AddAttribute(72, "class", "d-flex gap-1 align-items-end");

        if (!ScomsConfig.IsMobileDevice)
        {
            builder.OpenElement(73, "div");
            builder.AddAttribute(74, "class", "flex-grow-1");
            builder.OpenComponent<ScomsTextBox>(75);
            builder.AddComponentParameter(76, "Placeholder", "Search");
            builder.AddComponentParameter(77, "OnInput",
                EventCallback.Factory.Create<string>(this, e => MarksEntryGridView.Search(e)));
            builder.CloseComponent();
            builder.CloseElement();
        }

        // The action buttons come from the inherited SubMenu. A click is routed through
        // ActionService with the action's Function, and the disabled state is asked for using its
        // Method.
        foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
        {
            builder.OpenComponent<ScomsButton>(78);
            builder.AddComponentParameter(79, "Title", action?.Title);
            builder.AddComponentParameter(80, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddComponentParameter(81, "ButtonClass", action?.ButtonClass);
            builder.AddComponentParameter(82, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this,
                    () => ActionService.HandleActionClick(this, action?.Function)));
            builder.AddComponentParameter(83, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
            builder.AddAttribute(84, "ChildContent", (RenderFragment)(icon =>
            {
                icon.OpenElement(85, "i");
                icon.AddAttribute(86, "class", action?.Icon);
                icon.CloseElement();
            }));
            builder.CloseComponent();
        }

        if (!ScomsConfig.IsMobileDevice)
        {
            builder.OpenElement(87, "div");
            builder.OpenComponent<ScomsButton>(88);
            builder.AddComponentParameter(89, "Title", "Choose Columns");
            builder.AddComponentParameter(90, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => MarksEntryGridView.ShowColumnSelector()));
            builder.AddAttribute(91, "ChildContent", (RenderFragment)(icon =>
                icon.AddMarkupContent(92, "<i class=\"fa fa-table-columns\"></i>")));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// While students are loading, only a spinner is rendered and the grid is skipped. The
    /// reference capture gives the component its grid handle for search, column selection and
    /// export.
    /// </summary>
    private void RenderStudentsGrid(RenderTreeBuilder builder)
    {
        if (ShowDetailsSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(93);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<ScomsGridView<DtoForBoardStudentMark>>(94);
        builder.AddComponentParameter(95, "DataSource", StudentsMarks);
        builder.AddComponentParameter(96, "AllowColumnsSelection", true);
        builder.AddComponentParameter(97, "EmptyMessage", "No mark sheet report available");
        builder.AddComponentParameter(98, "MaxHeight", "60vh");
        builder.AddComponentParameter(99, "EnableSorting", true);
        builder.AddComponentParameter(100, "EnableHover", true);
        builder.AddAttribute(101, "ChildContent", (RenderFragment)(columns =>
        {
            columns.OpenComponent<GridColumns>(102);
            columns.AddAttribute(103, "ChildContent", (RenderFragment)RenderGridColumns);
            columns.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(196,
            value => MarksEntryGridView = (ScomsGridView<DtoForBoardStudentMark>)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Opens a grid column and sets heading, field and sortable flag at sequence to sequence+3. It
    /// leaves the component open, so the caller can add templates before calling CloseComponent.
    /// </summary>
    private static void OpenGridColumn(RenderTreeBuilder builder, int sequence, string heading, string field,
        bool sortable)
    {
        builder.OpenComponent<GridColumn>(sequence);
        builder.AddComponentParameter(sequence + 1, "Heading", heading);
        builder.AddComponentParameter(sequence + 2, "Field", field);
        builder.AddComponentParameter(sequence + 3, "Sortable", sortable);
    }

    private void RenderGridColumns(RenderTreeBuilder builder)
    {
        OpenGridColumn(builder, 104, "Name", "StudentName", true);
        builder.CloseComponent();

        OpenGridColumn(builder, 109, "Board Symbol No.", "BoardSymbolNo", true);
        builder.CloseComponent();

        OpenGridColumn(builder, 114, "Board Reg No.", "BoardRegNo", true);
        builder.CloseComponent();

        OpenGridColumn(builder, 119, "GPA", "Gpa", false);
        builder.AddAttribute(123, "Template", (RenderFragment<object>)GpaTemplate);
        builder.CloseComponent();

        OpenGridColumn(builder, 129, "Grade", "Grade", false);
        builder.AddAttribute(133, "Template", (RenderFragment<object>)GradeTemplate);
        builder.CloseComponent();

        OpenGridColumn(builder, 142, "Theory Marks", "TheoryMark", false);
        builder.AddAttribute(146, "Template", (RenderFragment<object>)TheoryMarkTemplate);
        builder.CloseComponent();

        // The practical column exists only when the loaded record has practical full marks. This
        // matches the zeroing of practical marks on submit.
        if (BoardMarksEntry?.PracticalFm > 0)
        {
            OpenGridColumn(builder, 152, "Practical Marks", "PracticalMark", false);
            builder.AddAttribute(156, "Template", (RenderFragment<object>)PracticalMarkTemplate);
            builder.CloseComponent();
        }

        OpenGridColumn(builder, 162, "Total Marks", "Total", false);
        builder.AddAttribute(166, "Template", (RenderFragment<object>)TotalTemplate);
        builder.CloseComponent();

        OpenGridColumn(builder, 169, "Absent", "Absent", false);
        builder.AddAttribute(173, "HeadingTemplate", (RenderFragment)AllAbsentHeading);
        builder.AddAttribute(178, "Template", (RenderFragment<object>)AbsentTemplate);
        builder.CloseComponent();

        OpenGridColumn(builder, 183, "Fail", "IsFailed", false);
        builder.AddAttribute(187, "HeadingTemplate", (RenderFragment)AllFailHeading);
        builder.AddAttribute(192, "Template", (RenderFragment<object>)FailTemplate);
        builder.CloseComponent();
    }

    /// <summary>
    /// The GPA cell edits the row object directly through ValueChanged. On every input it also runs
    /// the 4-point check, which can reset the value to 0.
    /// </summary>
    private RenderFragment GpaTemplate(object context) => builder =>
    {
        var marksEntry = (context as DtoForBoardStudentMark)!;
        builder.OpenComponent<ScomsNumericTextBox<decimal>>(124);
        builder.AddComponentParameter(125, "OnInput",
            EventCallback.Factory.Create<decimal>(this, e => OnGpaInputAsync(e, marksEntry)));
        builder.AddComponentParameter(126, "Value", marksEntry.Gpa);
        builder.AddComponentParameter(127, "ValueChanged",
            EventCallback.Factory.Create<decimal>(this, value => marksEntry.Gpa = value));
        builder.CloseComponent();
    };

    /// <summary>
    /// The text box limits input to two non-numeric characters. OnGradeInputAsync then applies the
    /// letter-grade pattern and clears anything that does not match.
    /// </summary>
    private RenderFragment GradeTemplate(object context) => builder =>
    {
        var marksEntry = (context as DtoForBoardStudentMark)!;
        builder.OpenComponent<ScomsTextBox>(134);
        builder.AddComponentParameter(135, "EnableCharacterLimit", true);
        builder.AddComponentParameter(136, "MaxCharacterCount", 2);
        builder.AddComponentParameter(137, "BlockNumericCharacter", true);
        builder.AddComponentParameter(138, "OnInput",
            EventCallback.Factory.Create<string>(this, e => OnGradeInputAsync(e, marksEntry)));
        builder.AddComponentParameter(139, "Value", marksEntry.Grade);
        builder.AddComponentParameter(140, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => marksEntry.Grade = value));
        builder.CloseComponent();
    };

    /// <summary>
    /// The theory input becomes read-only for absent rows. Its value is checked against TheoryFm on
    /// every input.
    /// </summary>
    private RenderFragment TheoryMarkTemplate(object context) => builder =>
    {
        var marksEntry = (context as DtoForBoardStudentMark)!;
        builder.OpenComponent<ScomsNumericTextBox<decimal>>(147);
        builder.AddComponentParameter(148, "ReadOnly", marksEntry.Absent);
        builder.AddComponentParameter(149, "OnInput",
            EventCallback.Factory.Create<decimal>(this, e => OnTheoryMarksInputAsync(e, marksEntry)));
        builder.AddComponentParameter(150, "Value", marksEntry.TheoryMark);
        builder.AddComponentParameter(151, "ValueChanged",
            EventCallback.Factory.Create<decimal>(this, value => marksEntry.TheoryMark = value));
        builder.CloseComponent();
    };

    private RenderFragment PracticalMarkTemplate(object context) => builder =>
    {
        var marksEntry = (context as DtoForBoardStudentMark)!;
        builder.OpenComponent<ScomsNumericTextBox<decimal>>(157);
        builder.AddComponentParameter(158, "ReadOnly", marksEntry.Absent);
        builder.AddComponentParameter(159, "OnInput",
            EventCallback.Factory.Create<decimal>(this, e => OnPracticalMarksInputAsync(e, marksEntry)));
        builder.AddComponentParameter(160, "Value", marksEntry.PracticalMark);
        builder.AddComponentParameter(161, "ValueChanged",
            EventCallback.Factory.Create<decimal>(this, value => marksEntry.PracticalMark = value));
        builder.CloseComponent();
    };

    /// <summary>
    /// Shows theory plus practical for the row. For example, 55.5 and 20 show 75.5. If the context
    /// is not a student-mark DTO, the sum is null and nothing is shown.
    /// </summary>
    private static RenderFragment TotalTemplate(object context) => builder =>
    {
        var marksEntry = context as DtoForBoardStudentMark;
        builder.AddContent(167, marksEntry?.TheoryMark + marksEntry?.PracticalMark);
    };

    /// <summary>
    /// This header checkbox reflects AllAbsent and sets every row through AllAbsentChecked.
    /// </summary>
    private void AllAbsentHeading(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsCheckbox>(174);
        builder.AddComponentParameter(175, "Checked", AllAbsent);
        builder.AddComponentParameter(176, "CheckedChanged", EventCallback.Factory.Create<bool>(this, AllAbsentChecked));
        builder.AddComponentParameter(177, "Label", "Absent");
        builder.CloseComponent();
    }

    /// <summary>
    /// The row checkbox ignores the value it is given and calls OnAbsentChanged, which flips the
    /// flag and clears the marks.
    /// </summary>
    private RenderFragment AbsentTemplate(object context) => builder =>
    {
        var marksEntry = (context as DtoForBoardStudentMark)!;
        builder.OpenComponent<ScomsCheckbox>(179);
        builder.AddComponentParameter(180, "Checked", marksEntry.Absent);
        builder.AddComponentParameter(181, "CheckedChanged",
            EventCallback.Factory.Create<bool>(this, () => OnAbsentChanged(marksEntry)));
        builder.CloseComponent();
    };

    /// <summary>
    /// This header checkbox reflects AllFail and copies its state to every row through
    /// AllFailChecked.
    /// </summary>
    private void AllFailHeading(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsCheckbox>(188);
        builder.AddComponentParameter(189, "Checked", AllFail);
        builder.AddComponentParameter(190, "CheckedChanged", EventCallback.Factory.Create<bool>(this, AllFailChecked));
        builder.AddComponentParameter(191, "Label", "Fail");
        builder.CloseComponent();
    }

    /// <summary>
    /// Unlike the absent cell, the fail checkbox stores the value it receives and leaves the marks
    /// unchanged.
    /// </summary>
    private RenderFragment FailTemplate(object context) => builder =>
    {
        var marksEntry = (context as DtoForBoardStudentMark)!;
        builder.OpenComponent<ScomsCheckbox>(193);
        builder.AddComponentParameter(194, "Checked", marksEntry.IsFailed);
        builder.AddComponentParameter(195, "CheckedChanged",
            EventCallback.Factory.Create<bool>(this, value => marksEntry.IsFailed = value));
        builder.CloseComponent();
    };
}
