/*
 * Lets the user pick a level, class, section and exam type, then loads the students' evaluation
 * marks for that choice and shows them in a grid with one column group per subject. Start-up loads
 * the levels, classes and sections before any filter runs, because the filters read those lists
 * and OfficeDetail. A level change resets class and section to their first entries, reloads the
 * exam types, and then triggers one marks fetch through the exam-type handler. The fetched
 * EvaluationReport drives the grid header, the grid rows and both exports. PDF export fills the
 * office's default evaluation template through a script call, and Excel export passes the rows to
 * another script.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.Examinations;
using CYRODEX.UI.Components.Interface;
using Newtonsoft.Json;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Examination.Components.EvaluationReports;

public class EvaluationReportComponent : ComponentBase
{
    #region Injections

    [Inject] public IExportService ExportService { get; set; }
    [Inject] public IMasterDataService MasterDataService { get; set; }
    [Inject] public IPreviewer Previewer { get; set; }
    [Inject] public ILocalStorageService LocalStorageService { get; set; }
    [Inject] public ITemplateDesignClient TemplateDesignClient { get; set; }
    [Inject] public IExamTypeService ExamTypeService { get; set; }
    [Inject] public IJSRuntime JsRuntime { get; set; }
    [Inject] public IToastService ToastService { get; set; }
    [Inject] public IEvaluationService EvaluationService { get; set; }

    #endregion

    #region Parameters

    [Parameter] public Guid SubMenuId { get; set; }

    [Parameter] public string ApplicationUrl { get; set; }

    [Parameter] public string MenuUrl { get; set; }

    #endregion

    #region Variables

    public DtoForSubMenus SubMenu { get; set; }
    public bool ShowSubmitConfirmationDialog { get; set; }
    public bool DisableSubmitConfirmationDialogPrimaryBtn { get; set; }
    public string SubmitConfirmationDialogPrimaryBtnText { get; set; }
    public DtoForOfficeDetail OfficeDetail { get; set; }

    public List<DtoForStudentClasses> Classes { get; set; }
    public List<DtoForStudentClasses> FilteredClasses { get; set; }

    public List<DtoForExamType> ExamTypes { get; set; }
    public List<DtoForLevels> Levels { get; set; }
    /// <summary>
    /// The selected filter ids; 0 stands for no selection when a filtered list turns out empty.
    /// </summary>
    public short LevelId { get; set; }
    public short ClassId { get; set; }
    public short ExamTypeId { get; set; }
    public int SectionId { get; set; }
    public List<DtoForStudentSection> Sections { get; set; }
    public List<DtoForStudentSection> FilteredSections { get; set; }
    public bool ShowSpinner { get; set; } = false;
    public DtosForOrgnAuthResponse AuthResponse { get; set; }
    public ScomsGridView<StudentExamDto> EvaluationsGridView { get; set; }
    /// <summary>
    /// Filled by OpenEvaluationDetails, together with Columns, for the details blade of a single
    /// student.
    /// </summary>
    public List<Dictionary<string, object>> EvaluationDetails { get; set; }
    public bool ShowEvaluationDetailsBlade { get; set; }
    private List<string> Columns { get; set; }
    public int PageSize { get; set; }
    public string StudentNameForDialogTitle { get; set; }
    public bool ShowPdfSpinner { get; set; }
    /// <summary>
    /// Key in each subject dictionary of DetailData that holds the subject's name. Every other key
    /// in that dictionary is a mark column, and every dictionary must contain this key, or the
    /// indexers in the grid builders throw KeyNotFoundException.
    /// </summary>
    private const string SubjectNameKey = "SubjectName";
    /// <summary>
    /// The single source for the grid, its dynamic header, the row builder and both exports;
    /// RefreshEvaluationsAsync replaces it on each reload.
    /// </summary>
    public EvaluationReportDto EvaluationReport { get; set; }

    #endregion

    #region Lifecycle Events

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // While this is true, BuildRenderTree draws only the spinner, so the toolbar and grid
            // are hidden until loading ends.
            ShowSpinner = true;
            SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
            PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
            // Both values come from browser local storage. OfficeDetail must be present, because
            // its TypeId filters the levels here and the classes in OnLevelChangedAsync.
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
            OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);

            var levels = await MasterDataService.GetLevelsAsync().ConfigureAwait(false);
            Levels = levels.Where(x => x.TypeId == OfficeDetail.TypeId).ToList();

            Classes = await MasterDataService.GetClassesAsync().ConfigureAwait(false);
            Sections = await MasterDataService.GetSectionsAsync().ConfigureAwait(false);

            // Starts the filter cascade with the first level, or 0 when none match the office
            // type. That choice then selects the first class, section and active exam type, and
            // loads the marks.
            await OnLevelChangedAsync(Levels?.FirstOrDefault()?.LevelId ?? 0).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            // HTTP failures go to the shared handler along with the toast service; any other
            // failure shows its message as a toast.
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

    #endregion

    #region Rendering

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // RefreshEvaluationsAsync also sets ShowSpinner, so every reload swaps the whole toolbar
        // and grid for the spinner until the fetch finishes.
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.CloseComponent();
            return;
        }

        // Sequence numbers are fixed per source position, not per item. Inside loops the same
        // numbers repeat, which lets Blazor's diffing match elements between renders.
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "card mt-1");
        builder.AddAttribute(3, "style", "border-top: 3px solid #002a5c");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "card-header py-1 px-2");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "d-flex gap-1 align-items-md-end");

        // A null SubMenu renders no action buttons instead of throwing.
        foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
        {
            builder.OpenComponent<ScomsButton>(8);
            builder.AddComponentParameter(9, "Title", action.Title);
            builder.AddComponentParameter(10, "ButtonClass", action.ButtonClass);
            builder.AddComponentParameter(11, "TooltipPosition", TooltipPosition.Bottom);
            // The click passes the component and the action's Function to ActionService.
            // IsDisabled is worked out on each render from the action's Method.
            builder.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
            builder.AddComponentParameter(13, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.OpenElement(15, "i");
                childBuilder.AddAttribute(16, "class", action?.Icon);
                childBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "d-flex gap-1");

        // Choosing a level reruns the whole cascade through OnLevelChangedAsync, which resets
        // class, section and exam type.
        builder.OpenComponent<ScomsDropdownList<short, DtoForLevels>>(19);
        builder.AddComponentParameter(20, "EnableFilter", true);
        builder.AddComponentParameter(21, "Label", "Level");
        builder.AddComponentParameter(22, "GetItemValue", new Func<DtoForLevels, short>(item => item.LevelId));
        builder.AddComponentParameter(23, "GetItemText", new Func<DtoForLevels, string>(item => item.LevelName));
        builder.AddComponentParameter(24, "SelectedValue", LevelId);
        builder.AddComponentParameter(25, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnLevelChangedAsync));
        builder.AddComponentParameter(26, "Placeholder", "Level");
        builder.AddComponentParameter(27, "DataSource", (IEnumerable<DtoForLevels>)Levels);
        builder.CloseComponent();

        builder.OpenComponent<ScomsDropdownList<short, DtoForStudentClasses>>(29);
        builder.AddComponentParameter(30, "EnableFilter", true);
        builder.AddComponentParameter(31, "DataSource", (IEnumerable<DtoForStudentClasses>)FilteredClasses);
        builder.AddComponentParameter(32, "Label", "Class");
        builder.AddComponentParameter(33, "SelectedValue", ClassId);
        // A class change picks that class's first section, which in turn reloads the marks.
        builder.AddComponentParameter(34, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnClassChangedAsync));
        builder.AddComponentParameter(35, "GetItemText", new Func<DtoForStudentClasses, string>(item => item.ClassName));
        builder.AddComponentParameter(36, "GetItemValue", new Func<DtoForStudentClasses, short>(item => item.ClassId));
        builder.AddComponentParameter(37, "Placeholder", "Class");
        builder.CloseComponent();

        builder.CloseElement();

        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "d-flex gap-1");

        builder.OpenComponent<ScomsDropdownList<int, DtoForStudentSection>>(41);
        builder.AddComponentParameter(42, "EnableFilter", true);
        builder.AddComponentParameter(43, "Label", "Section");
        builder.AddComponentParameter(44, "GetItemValue", new Func<DtoForStudentSection, int>(item => item.SectionID));
        builder.AddComponentParameter(45, "GetItemText", new Func<DtoForStudentSection, string>(item => item.SectionName));
        builder.AddComponentParameter(46, "SelectedValue", SectionId);
        builder.AddComponentParameter(47, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnSectionChangedAsync));
        builder.AddComponentParameter(48, "Placeholder", "Section");
        builder.AddComponentParameter(49, "DataSource", (IEnumerable<DtoForStudentSection>)FilteredSections);
        builder.CloseComponent();

        builder.OpenComponent<ScomsDropdownList<short, DtoForExamType>>(51);
        builder.AddComponentParameter(52, "EnableFilter", true);
        builder.AddComponentParameter(53, "Label", "Exam Type");
        builder.AddComponentParameter(54, "GetItemValue", new Func<DtoForExamType, short>(item => (short)item.ExamTypeId));
        builder.AddComponentParameter(55, "GetItemText", new Func<DtoForExamType, string>(item => item.ExamType));
        builder.AddComponentParameter(56, "SelectedValue", ExamTypeId);
        builder.AddComponentParameter(57, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnExamTypeChangedAsync));
        builder.AddComponentParameter(58, "Placeholder", "Exam Types");
        // A null ExamTypes list is passed through as a null source.
        builder.AddComponentParameter(59, "DataSource", ExamTypes?.Where(x => x.IsActive));
        builder.CloseComponent();

        builder.CloseElement();

        builder.AddMarkupContent(60, "<div class=\"mx-auto\"></div>");

        builder.OpenElement(61, "div");
        builder.AddAttribute(62, "class", "flex-grow-1 flex-md-grow-0");
        builder.OpenComponent<ScomsTextBox>(63);
        builder.AddComponentParameter(64, "Placeholder", "Search");
        // Search is handed to the captured grid instance, which becomes available once the grid
        // below has rendered.
        builder.AddComponentParameter(65, "OnInput", EventCallback.Factory.Create<string>(this, (string e) => EvaluationsGridView.Search(e)));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<ScomsGridView<StudentExamDto>>(66);
        builder.AddComponentParameter(67, "DataSource", (IEnumerable<StudentExamDto>)EvaluationReport?.Data);
        builder.AddComponentParameter(69, "Height", "65vh");
        builder.AddComponentParameter(71, "Id", "EvaluationGridView");
        // The header and body templates both compute their subject list from EvaluationReport in
        // the same way, so the header columns and the row cells line up.
        builder.AddComponentParameter(73, "HeadingTemplate", (RenderFragment)BuildEvaluationGridHeader);
        builder.AddComponentParameter(85, "BodyTemplate", (RenderFragment<StudentExamDto>)BuildEvaluationGridRow);
        // Keeps a reference to the rendered grid so the search box can call Search on it.
        builder.AddComponentReferenceCapture(96, value => EvaluationsGridView = (ScomsGridView<StudentExamDto>)value);
        builder.CloseComponent();
    }

    private void BuildEvaluationGridHeader(RenderTreeBuilder builder)
    {
        // Distinct subject names across all students, in the order first seen, for example Math
        // then Science. This order sets the left-to-right order of the subject column groups.
        var subjects = EvaluationReport?.Data?.SelectMany(x => x.DetailData ?? Enumerable.Empty<Dictionary<string, string>>())
                                              .Select(d => d[SubjectNameKey])
                                              .Distinct() ?? Array.Empty<string>();

        builder.OpenElement(74, "tr");
        builder.AddMarkupContent(75, "<th class=\"sticky-col\">Student Name</th>");
        builder.AddMarkupContent(76, "<th>Roll No.</th>");
        foreach (var subject in subjects)
        {
            // Each subject's column span is taken from the first dictionary found for that
            // subject, minus its SubjectName key. For example, {SubjectName, Theory, Practical}
            // gives 3 - 1 = 2. When no dictionary is found the span is null, and GetValueOrDefault
            // turns it into 0.
            var columnCount = EvaluationReport?.Data?.SelectMany(x => x.DetailData ?? Enumerable.Empty<Dictionary<string, string>>())
                                                     .FirstOrDefault(d => d[SubjectNameKey] == subject)?.Keys.Count - 1;

            builder.OpenElement(77, "th");
            builder.AddAttribute(78, "class", "text-center");
            builder.AddAttribute(79, "colspan", columnCount.GetValueOrDefault());
            builder.AddContent(80, subject);
            builder.CloseElement();
        }
        builder.CloseElement();

        // The second header row, which holds the individual mark column names, is built only when
        // there are rows to label.
        if (EvaluationReport?.Data?.Count > 0)
        {
            builder.OpenElement(81, "tr");
            // Two empty cells keep the mark names aligned under the subjects, past the Student
            // Name and Roll No. columns.
            builder.AddMarkupContent(82, "<th class=\"sticky-col\"></th>\n                    <th></th>");
            foreach (var subject in subjects)
            {
                // Uses the same first-found dictionary as the span above, so the number of names
                // here matches that subject's colspan.
                var keys = EvaluationReport?.Data?.SelectMany(x => x.DetailData ?? Enumerable.Empty<Dictionary<string, string>>())
                                                  .FirstOrDefault(d => d[SubjectNameKey] == subject)?.Keys
                                                  .Where(k => k != SubjectNameKey) ?? Array.Empty<string>();

                foreach (var key in keys)
                {
                    builder.OpenElement(83, "th");
                    builder.AddContent(84, key);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
        }
    }

    private RenderFragment BuildEvaluationGridRow(StudentExamDto context) => builder =>
    {
        // A student with null or empty DetailData gets no table row at all.
        if (context?.DetailData?.Any() is not true)
        {
            return;
        }

        builder.OpenElement(86, "tr");
        builder.OpenElement(87, "td");
        builder.AddAttribute(88, "class", "sticky-col");
        builder.AddContent(89, context.StudentName);
        builder.CloseElement();
        builder.OpenElement(91, "td");
        builder.AddContent(92, context.RollNo);
        builder.CloseElement();

        var subjects = EvaluationReport?.Data?.SelectMany(x => x.DetailData ?? Enumerable.Empty<Dictionary<string, string>>())
                                              .Select(d => d[SubjectNameKey])
                                              .Distinct() ?? Array.Empty<string>();

        foreach (var subject in subjects)
        {
            // Finds this student's dictionary for the subject; its mark values are written in that
            // dictionary's key order.
            var subjectDetail = context.DetailData.FirstOrDefault(x => x[SubjectNameKey] == subject);
            if (subjectDetail != null)
            {
                foreach (var key in subjectDetail.Keys.Where(k => k != SubjectNameKey))
                {
                    builder.OpenElement(93, "td");
                    builder.AddContent(94, subjectDetail[key] ?? "");
                    builder.CloseElement();
                }
            }
            else
            {
                // When the student has no entry for the subject, the row is padded with as many
                // empty cells as the header span. In the Theory and Practical example that is two
                // cells, so later subjects stay aligned.
                var emptyColumnCount = (EvaluationReport?.Data?.SelectMany(x => x.DetailData ?? Enumerable.Empty<Dictionary<string, string>>())
                                                               .FirstOrDefault(d => d[SubjectNameKey] == subject)?.Keys.Count - 1).GetValueOrDefault();
                for (var i = 0; i < emptyColumnCount; i++)
                {
                    builder.AddMarkupContent(95, "<td></td>");
                }
            }
        }

        builder.CloseElement();
    };

    #endregion

    #region Methods

    /// <summary>
    /// Rebuilds the dependent filters for the new level. Classes match both the office type and the
    /// level, and sections match the first class. With no classes, ClassId becomes 0, so no
    /// sections match and SectionId also becomes 0.
    /// </summary>
    private async Task OnLevelChangedAsync(short levelId)
    {
        try
        {
            LevelId = levelId;
            FilteredClasses = Classes.Where(x => x.TypeId == (int)OfficeDetail.TypeId && x.LevelId == LevelId).ToList();
            ClassId = FilteredClasses?.FirstOrDefault()?.ClassId ?? 0;
            FilteredSections = Sections.Where(x => x.ClassID == ClassId).ToList();
            SectionId = FilteredSections?.FirstOrDefault()?.SectionID ?? 0;
             
            // Exam types are fetched per level, and only the active ones are kept for selection.
            ExamTypes = await ExamTypeService.GetAllExamTypesAsync(LevelId).ConfigureAwait(false);
            ExamTypes = ExamTypes.Where(x => x.IsActive)
                                 .ToList();

            // This call produces the single marks reload for a level change; the default section
            // is set directly above rather than through OnSectionChangedAsync.
            await OnExamTypeChangedAsync((short)(ExamTypes?.FirstOrDefault()?.ExamTypeId ?? 0)).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
    }

    private async Task OnClassChangedAsync(short classId)
    {
        ClassId = classId;
        FilteredSections = Sections.Where(x => x.ClassID == ClassId).ToList();
        await OnSectionChangedAsync(FilteredSections?.FirstOrDefault()?.SectionID ?? 0).ConfigureAwait(false);
    }

    /// <summary>
    /// Needs no try block of its own, because RefreshEvaluationsAsync catches its own exceptions.
    /// </summary>
    private async Task OnSectionChangedAsync(int sectionId)
    {
        SectionId = sectionId;
        await RefreshEvaluationsAsync().ConfigureAwait(false);
    }

    private async Task OnExamTypeChangedAsync(short examTypeId)
    {
        try
        {
            ExamTypeId = examTypeId;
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
    }

    /// <summary>
    /// Fetches the marks for the current class, section and exam type, scoped by ScomsConfig's year
    /// and office. Each record's DetailData arrives as a JSON string and is deserialized into a
    /// list of subject dictionaries, which the grid builders read.
    /// </summary>
    private async Task RefreshEvaluationsAsync()
    {
        try
        {
            ShowSpinner = true;
            var evaluations = await EvaluationService.GetStudentEvaluationMarksAsync(ClassId,
                SectionId,
                ExamTypeId,
                ScomsConfig.UserYear,
                ScomsConfig.OfficeId).ConfigureAwait(false);

            // When the service returns null, Data is null and the grid receives an empty source.
            EvaluationReport = new EvaluationReportDto
            {
                Data = evaluations?.Data.Select(evaluation => new StudentExamDto
                {
                    StudentId = evaluation.StudentId,
                    StudentName = evaluation.StudentName,
                    ClassName = evaluation.ClassName,
                    SectionName = evaluation.SectionName,
                    RollNo = evaluation.RollNo,
                    ExamType = evaluation.ExamType,
                    DetailData = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(evaluation.DetailData)
                }).ToList()
            };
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
            // After ConfigureAwait(false) this code may not run on the renderer's context.
            // InvokeAsync moves the re-render there, so the finished data or the cleared spinner
            // shows up.
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Opens the submit confirmation dialog with its primary button reset to an enabled "Yes".
    /// </summary>
    private void OnEvaluationSubmit()
    {
        ShowSubmitConfirmationDialog = true;
        SubmitConfirmationDialogPrimaryBtnText = "Yes";
        DisableSubmitConfirmationDialogPrimaryBtn = false;
    }

    /// <summary>
    /// Deserializes one student's DetailData with object values for the details blade. A null
    /// result closes the blade and shows a toast.
    /// </summary>
    private void OpenEvaluationDetails(EvaluationDto evaluation)
    {
        ShowEvaluationDetailsBlade = true;
        StudentNameForDialogTitle = evaluation?.StudentName;
        EvaluationDetails = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(evaluation?.DetailData);

        if (EvaluationDetails is null)
        {
            ShowEvaluationDetailsBlade = false;
            ToastService.ShowError("No evaluation details found");
            return;
        }

        // Columns is the union of keys across all detail rows in first-seen order. For example,
        // rows {A,B} and {B,C} give A, B, C.
        Columns = EvaluationDetails.SelectMany(data => data.Keys).Distinct().ToList();
    }

    public async Task ExportEvaluationsToPdfAsync()
    {
        try
        {
            ShowPdfSpinner = true;
            var evaluations = EvaluationReport?.Data;
            // An empty report list stops here with a toast, before any template is fetched.
            if (evaluations?.Count <= 0)
            {
                ToastService.ShowError("No evaluations found to export");
                return;
            }

            await ExportToPdfAsync(evaluations).ConfigureAwait(false);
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
            ShowPdfSpinner = false;
        }
    }

    /// <summary>
    /// Wraps one student's row in a one-item list, so single and bulk exports share
    /// ExportToPdfAsync.
    /// </summary>
    public async Task ExportEvaluationToPdfAsync(StudentExamDto evaluation)
    {
        try
        {
            ShowPdfSpinner = true;
            var evaluations = new List<StudentExamDto>
            {
                evaluation
            };

            await ExportToPdfAsync(evaluations).ConfigureAwait(false);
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
            ShowPdfSpinner = false;
        }
    }

    /// <summary>
    /// Sets and clears ShowPdfSpinner itself and catches its own errors, so the callers' finally
    /// blocks only repeat the reset.
    /// </summary>
    private async Task ExportToPdfAsync(List<StudentExamDto> evaluations)
    {
        try
        {
            ShowPdfSpinner = true;
            // The office's default evaluation template must have a ReceiptTemplate. Without one,
            // export stops with a toast and no script runs.
            var evaluationTemplate = await TemplateDesignClient.GetDefaultTemplateAsync(ScomsConfig.OfficeId, TemplateType.Evaluation, "").ConfigureAwait(false);
            if (evaluationTemplate?.ReceiptTemplate?.Any() is not true)
            {
                ToastService.ShowError("Evaluation template is missing, please design the evaluation template first, or contact with service provider.");
                return;
            }

            // The script receives the rows and both template parts and returns HTML, which opens
            // in the previewer titled "Grade Sheet".
            var htmlContent = await JsRuntime.InvokeAsync<string>("generateEvaluationPdf", evaluations,
                                                            evaluationTemplate?.TemplateMaster,
                                                            evaluationTemplate?.ReceiptTemplate).ConfigureAwait(false);
            Previewer.OpenPreviewer(htmlContent,
                                    "Grade Sheet");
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
            ShowPdfSpinner = false;
        }
    }

    /// <summary>
    /// Export stays disabled while either spinner is showing, or when the report is null or has no
    /// rows (a null count is treated as 0).
    /// </summary>
    private bool DisableExportBtn()
    {
        if (ShowSpinner || ShowPdfSpinner || (EvaluationReport?.Data?.Count ?? 0) <= 0)
        {
            return true;
        }

        return false;
    }

    private async Task ExportToExcelAsync()
    {
        // Expects EvaluationReport to be set; the rows, the subject key, the file name and the
        // organisation's name and address all go to the script.
        await JsRuntime.InvokeVoidAsync("exportEvaluationReport", EvaluationReport.Data, SubjectNameKey, GetFileName() , AuthResponse?.TenantOfficesProfile?.OrgnName, AuthResponse?.TenantOfficesProfile?.Address).ConfigureAwait(false);
    }

    /// <summary>
    /// Builds the export name from the display names of the current selections. For example, class
    /// "Ten", section "A" and exam "Final" give "EvaluationReport_Ten_A_Final". A selection with no
    /// match adds nothing between its underscores.
    /// </summary>
    private string GetFileName()
    {
        var sectionName = Sections.FirstOrDefault(x => x.SectionID == SectionId)?.SectionName;
        var className = Classes.FirstOrDefault(x => x.ClassId == ClassId)?.ClassName;
        var examType = ExamTypes.FirstOrDefault(x => x.ExamTypeId == ExamTypeId)?.ExamType;
        return $"EvaluationReport_{className}_{sectionName}_{examType}";
    }

    #endregion
}
