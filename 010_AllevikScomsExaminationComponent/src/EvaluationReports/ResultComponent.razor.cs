/*
 * Drives a Blazor page for examination result reports. On start it loads office, year, section,
 * role and template data from local storage and services. Each filter refresh then reloads a
 * grade-sheet grid and the mark-processing notifications. Refresh copies the chosen class, section
 * and exam type into component state, and the grade-sheet load, validation and export read those
 * shared fields rather than taking arguments. PDF export sends the server's bytes to a browser
 * preview function through JS interop, and the boolean flags set here decide which dialogs,
 * buttons and spinners the markup shows.
 */
using System.Text.RegularExpressions;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Notification;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.General;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.Examinations;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Examination.Components.EvaluationReports;

public partial class ResultComponent : ComponentBase
{
    #region [Dependency Injection Zone]

    [Inject] public IClassSubjectService ClassSubjectService { get; set; }

    [Inject] public IExaminationSetupClient ExaminationSetupClient { get; set; }

    [Inject] public AuthenticationStateProvider AuthenticationStateProvider { get; set; }

    [Inject] public IAuthService AuthService { get; set; }

    [Inject] public IExportService ExportService { get; set; }

    [Inject] public HttpClient HttpClient { get; set; }

    [Inject] public IPreviewer Previewer { get; set; }

    [Inject] public IJSRuntime JSRuntime { get; set; }

    [Inject] public IEvaluationService EvaluationService { get; set; }

    [Inject] public StateContainerService ContainerService { get; set; }

    [Inject] public NavigationManager NavigationManager { get; set; }

    [Inject] public IMarkProcessingClient MarkProcessingClient { get; set; }

    [Inject] public IToastService ToastService { get; set; }

    [Inject] public ILocalStorageService LocalStorageService { get; set; }

    [Inject] public IPublishedClient PublishedClient { get; set; }

    [Inject] public IIssueReportClient IssueReportClient { get; set; }

    [Inject] public ITemplateDesignClient TemplateDesignClient { get; set; }

    #endregion [Dependency Injection Zone]

    #region [Getter/Setter Property Zone]

    #region [For Class Wise Dropdown]

    public List<DtoForClassSubject> ClassSubjects { get; set; }

    /// <summary>
    /// Set by the filter refresh and passed, with SectionId, ExamTypeId, YearId and OfficeId, to
    /// the grade-sheet, validation and export service calls.
    /// </summary>
    public short ClassId { get; set; }

    public short ExamTypeId { get; set; }

    public DtoForExamType ExamType { get; set; }

    public short SectionId { get; set; }

    public List<DtoForStudentClasses> Classes { get; set; }

    public List<DtoForExamType> ExamTypes { get; set; }
    #endregion
    
    [Parameter] public Guid SubMenuId { get; set; }

    [Parameter] public string ApplicationUrl { get; set; }

    [Parameter] public string MenuUrl { get; set; }

    /// <summary>
    /// Read from the userYear local-storage entry during initialization; it also selects the entry
    /// in Years that DisplayYear is built from.
    /// </summary>
    public short YearId { get; set; }

    public short OfficeId { get; set; }

    public bool ShowSpinner { get; set; }

    /// <summary>
    /// Raised while a PDF export runs and cleared once the export ends.
    /// </summary>
    public bool ShowReprocessingSpinner { get; set; }

    public ScomsGridView<DtoForEvaluationDash> GradeSheetGridView { get; set; }

    /// <summary>
    /// Built once during initialization from the year entry matching YearId, in the form
    /// "&lt;year&gt;B.S. (&lt;year&gt;A.D.)".
    /// </summary>
    public string DisplayYear { get; set; }

    public List<DtoForYear> Years { get; set; }

    public List<DtoForStudentSection> AllSections { get; set; }

    /// <summary>
    /// Sections from AllSections whose ClassID equals the filter's class, computed once during
    /// initialization.
    /// </summary>
    public List<DtoForStudentSection> FilteredSections { get; set; }

    #region [Filter Blade Zone]

    public bool ShowFilterBlade { get; set; }

    public string FilterDialogPrimaryBtnText { get; set; }

    public bool DisableFilterDialogPrimaryBtn { get; set; }

    #endregion [Filter Blade Zone]

    #region [Student Transaction Dialog Zone]

    public int StudentId { get; set; }

    public bool ShowStudentTransactionDialog { get; set; }

    public string StudentTransactionDialogTitle { get; set; }

    #endregion [Student Transaction Dialog Zone]

    public DtosForOrgnAuthResponse AuthResponse { get; set; }

    #region [Publish & Issue Confirmation Dialog Zone]

    public bool DisablePublishBtn { get; set; }

    public bool DisableIssueBtn { get; set; }

    public bool ShowPublishConfirmationDialog { get; set; }

    public bool ShowIssueConfirmationDialog { get; set; }

    #endregion [Publish & Issue Confirmation Dialog Zone]

    #region [Subject Marks Dialog Zone]

    public bool IsAllClass { get; set; }

    public bool ShowSubjectMarksDialog { get; set; }

    public string ShowSubjectMarksDialogTitle { get; set; }

    public bool ShowSubjectMarksDialogSpinner { get; set; }

    #endregion [Subject Marks Dialog Zone]

    #region [Subject Marks Dialog Grid Zone]

    public List<DtoForShortEvaluation> ShortEvaluations { get; set; }

    public List<DtoForShortEvaluation> FilteredShortEvaluations { get; set; }

    public DtoForOfficeDetail OfficeDetail { get; set; }

    public int MasterId { get; set; }

    /// <summary>
    /// Row count returned by the browser's calculatePageSize function at startup.
    /// </summary>
    public int PageSize { get; set; }

    #endregion [Subject Marks Dialog Grid Zone]

    /// <summary>
    /// Reset to zero by ClearGrid together with the grid rows.
    /// </summary>
    public int FailedMarkProcessingCount { get; set; }

    #region [Support Ticket Dialog Zone]

    public bool ShowSupportTicketConfirmationDialog { get; set; }

    #endregion

    public bool ShowPdfSpinner { get; set; }

    public DtoForSubMenus SubMenu { get; set; }

    public List<TemplateMasterDto> TemplateMasters { get; set; }

    public TemplateMasterDto TemplateMaster { get; set; }

    #region [Result Print Zone]

    public ResultDto Result { get; set; }

    public MarkLedgersWrapperDto MarkLedgersWrapper { get; set; }

    public bool ShowMarkLedger { get; set; }

    public ResultLedgerType ResultLedgerType { get; set; } 

    #endregion

    public bool ShowDuesInGrid { get; set; }

    #region [Mark Processing Zone]

    public bool ShowMarkProcessingConfirmationDialog { get; set; }

    public bool DisableMarkProcessingConfirmationDialogPrimaryBtn { get; set; }

    public string MarkProcessingConfirmationDialogPrimaryBtnText { get; set; }

    public bool ShowMarkProcessingNotificationDialog { get; set; }

    public bool ShowMarkProcessingNotificationSpinner { get; set; }

    public List<DtoForMarkProcessing> MarkProcessings { get; set; }

    public ScomsGridView<DtoForMarkProcessing> MarkProcessingsGridView { get; set; }

    /// <summary>
    /// Number of loaded mark-processing entries whose status is Completed, recomputed after each
    /// refresh.
    /// </summary>
    public int MarkProcessingCompletedCount { get; set; }

    public string Year { get; set; }

    public string ClassName { get; set; }

    public string SectionName { get; set; }

    public string ExamTypeName { get; set; }

    /// <summary>
    /// True when every loaded grade-sheet row is published; an empty result also yields true,
    /// because All holds on an empty sequence.
    /// </summary>
    public bool IsAllPublished { get; set; }

    public bool IsAllIssued { get; set; }

    #region [Individual Mark Processing Zone]
    public bool ShowIndividualMarkProcessingConfirmation { get; set; }

    public bool DisableIndividualMarkProcessingConfirmationPrimaryBtn { get; set; }

    public string IndividualMarkProcessingConfirmationPrimaryBtnText { get; set; }

    public DtoForMarkProcessing IndividualMarkProcessing { get; set; }
    #endregion

    #endregion [Mark Processing Zone]

    /// <summary>
    /// Receives the same exam type as ExamTypeId on each refresh.
    /// </summary>
    public short ExamTypeIdForNotificationFilter { get; set; }

    public DtoForExaminationSetup ExaminationSetup { get; set; }

    #region [Bulk Mark Ledger]
    public ScomsGridView<MarkLedgersDto> MultiMarkLedgerGridView { get; set; }

    public bool ShowMarkLedgerSpinner { get; set; }

    #endregion

    #region [UI Ledger]
    /// <summary>
    /// Set by ExportToPdfAsync when it takes the confirmation branch instead of exporting directly.
    /// </summary>
    public bool ShowPdfConfirmation { get; set; }

    public bool IsBlankMarksPdf { get; set; } 
    #endregion

    /// <summary>
    /// Role names from the authentication claims; ValidateExaminationSetupAsync lets "Orgn Admin"
    /// and "School Admin" pass whatever the setup lookup returns.
    /// </summary>
    public List<string> Roles { get; set; }

    #endregion [Getter/Setter Property Zone]

    #region [OnInitializedAsync Zone]

    protected override async Task OnInitializedAsync()
    {
        // Allows a single retry: the first HttpRequestException sets both flags and loops again,
        // and the second shows an error toast and breaks out. Any other exception shows its
        // message and ends the loop without retrying.
        var hasUnauthorizedRetry = false;
        var retry = false;
        do
        {
            // Cleared at the top of each pass so that only a new HttpRequestException can cause
            // another pass.
            retry = false;

            try
            {
                ShowSpinner = true;

                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
                OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);

                PageSize = await JSRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);

                YearId = await LocalStorageService.GetItemAsync<short>("userYear").ConfigureAwait(false);

                OfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);

                Years = await LocalStorageService.GetItemAsync<List<DtoForYear>>("years").ConfigureAwait(false);

                Roles = await AuthService.GetRolesFromClaimAsync(AuthenticationStateProvider).ConfigureAwait(false);

                var officeDetails = await LocalStorageService
                    .GetItemAsync<DtoForOfficeDetail>("officeDetails")
                    .ConfigureAwait(false);

                // A missing officeDetails entry throws here, and the general catch reports it. If
                // Years is null or has no entry for YearId, the null parts interpolate as empty
                // and the text becomes "B.S. (A.D.)".
                if (officeDetails.TypeId == AcademicOfficeType.HighSchoolOffice)
                    DisplayYear = $"{Years?.FirstOrDefault(x => x.AyearId == YearId)?.SYear}B.S. ({Years?.FirstOrDefault(x => x.AyearId == YearId)?.Sadyear}A.D.)";
                else
                    DisplayYear = $"{Years?.FirstOrDefault(x => x.AyearId == YearId)?.CYear}B.S. ({Years?.FirstOrDefault(x => x.AyearId == YearId)?.Cadyear}A.D.)";

                AllSections = await LocalStorageService.GetItemAsync<List<DtoForStudentSection>>("studentSections").ConfigureAwait(false);

                // Seeds the shared filter with the current selection and with All for both the
                // result and publish filters.
                EvaluationFilter = new DtoForEvaluationFilter()
                {
                    YearId = YearId,
                    OfficeId = OfficeId,
                    ClassId = ClassId,
                    SectionId = SectionId,
                    ExamTypeId = ExamTypeId,
                    ResultFilter = ResultFilter.All,
                    PublishFilter = PublishFilterType.All
                };

                FilteredSections = AllSections?.Where(x => x.ClassID == EvaluationFilter.ClassId).ToList();

                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

                TemplateMasters = await TemplateDesignClient.GetTemplateDesignListAsync(ScomsConfig.OfficeId, "").ConfigureAwait(false);
                  // Only grade-sheet templates are kept. The default one is the first with
                  // IsDefault set, and it stays null when none is marked.
                  if (TemplateMasters?.Any() == true)
                {
                    TemplateMasters = TemplateMasters?.Where(x => x.TemplateType == (short)TemplateType.GradeSheet).ToList();
                    TemplateMaster = TemplateMasters?.FirstOrDefault(x => x.TemplateType == (short)TemplateType.GradeSheet && x.IsDefault);
                }
            }
            catch (HttpRequestException httpRequestException)
            {
                if (hasUnauthorizedRetry)
                {
                    HandleException.HttpRequestException(httpRequestException, ToastService);

                    // The break still runs the finally block, so the spinner is cleared on this
                    // path as well.
                    break;
                }

                retry = true;

                hasUnauthorizedRetry = true;
            }
            catch (Exception exception)
            {
                ToastService.ShowError(exception.Message);
            }
            finally
            {
                // Runs after every pass, so the spinner is also cleared before a retry starts.
                ShowSpinner = false;
            }
        } while (retry);
    }

    #endregion [OnInitializedAsync Zone]

    #region [OnHandleRefreshButtonAsync Zone]

    /// <summary>
    /// Invoked with the values chosen in the filter. It stores the class, section, exam type and
    /// their display names, and empties the grid so old rows are not shown while new data loads. It
    /// then loads grade sheets and notifications concurrently and counts the completed processing
    /// entries.
    /// </summary>
    public async Task OnHandleRefreshButtonAsync(short levelId, short classId, short sectionId, short examTypeId, short yearId, short groupTypeId, string className, string sectionName, string examTypeName, string year, string groupType, List<DtoForStudentClasses> classes, List<DtoForExamType> examTypes, DtoForExamType examType)
    {
        try
        {
            ShowSpinner = true;

            ClassId = classId;
            SectionId = sectionId;
            ExamTypeId = examTypeId;
            ExamTypeIdForNotificationFilter = examTypeId;
            Classes = classes;
            ExamTypes = examTypes;
            ExamType = examType;
            Year = year;
            ClassName = className;
            SectionName = sectionName;
            ExamTypeName = examTypeName;
            // Each refresh loads the grid without dues.
            ShowDuesInGrid = false;

            EvaluationDashs = new List<DtoForEvaluationDash>();
            ExamTypeIds = new short[] { examTypeId };
            InvokeAsync(StateHasChanged);

            // Both loads run at once, and WhenAll waits for both. Each method handles its own
            // exceptions, so one failing does not stop the other.
            var tasks = new List<Task>() { LoadGradeSheetsAsync(), RefreshMarkProcessingNotificationsAsync() };
            await Task.WhenAll(tasks).ConfigureAwait(false);

            // For example, five loaded entries of which three are Completed give 3; a null list
            // gives 0.
            MarkProcessingCompletedCount = MarkProcessings?.Count(x => x.RequestStatus == RequestStatus.Completed) ?? 0;

            InvokeAsync(StateHasChanged);
        }
        catch (HttpRequestException httpRequestException)
        {
            HandleException.HttpRequestException(httpRequestException, ToastService);
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
        }
        finally
        {
            ShowSpinner = false;
        }
    }
    #endregion [OnHandleRefreshButtonAsync Zone]

    /// <summary>
    /// Fetches the class-wise setup for the current year, class and exam type and stores it in
    /// ExaminationSetup. Admin roles always get true. Other users get false only when the setup is
    /// missing, either as a null result or an HTTP 404, and each false comes with an error toast.
    /// Any other HTTP error or exception is shown as a toast but still returns true.
    /// </summary>
    private async Task<bool> ValidateExaminationSetupAsync()
    {
        try
        {
            ExaminationSetup = await ExaminationSetupClient.GetClassWiseExaminationSetupAsync(YearId, ClassId, ExamTypeId)
                .ConfigureAwait(false);

            // The setup has already been fetched and stored at this point, so admins still get
            // ExaminationSetup filled when the call succeeds.
            if (Roles.Contains("Orgn Admin") || Roles.Contains("School Admin"))
            {
                return true;
            }

            // Check if examination setup is null
            if (ExaminationSetup == null)
            {
                ToastService.ShowError(
                    "Mark entry examination setup is incomplete. Please configure the examination setup in the configuration section of the Academic Management System before entering data.");
                return false;
            }
        }
        catch (HttpRequestException httpRequestException)
        {
            if (Roles.Contains("Orgn Admin") || Roles.Contains("School Admin"))
            {
                return true;
            }

            if (httpRequestException.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                ToastService.ShowError(
                    "Mark entry examination setup is incomplete. Please configure the examination setup in the configuration section of the Academic Management System before entering data.");
                return false;
            }

            HandleException.HttpRequestException(httpRequestException, ToastService);
        }
        catch (Exception exception)
        {
            if (Roles.Contains("Orgn Admin") || Roles.Contains("School Admin"))
            {
                return true;
            }

            ToastService.ShowError(exception.Message);
        }

        return true;
    }


    /// <summary>
    /// Empties the grid rows and resets the failed-processing count.
    /// </summary>
    public void ClearGrid()
    {
        EvaluationDashs = new List<DtoForEvaluationDash>();
        FailedMarkProcessingCount = 0;
    }

    /// <summary>
    /// Fills EvaluationDashs for the current year, office, exam type, class and section. It then
    /// derives the all-published and all-issued flags that the publish and issue controls depend
    /// on.
    /// </summary>
    private async Task LoadGradeSheetsAsync()
    {
        try
        {
            ShowSpinner = true;
            // The previous ledger and result are cleared first, so stale print data is not shown
            // beside the new rows.
            ShowMarkLedger = false;
            Result = new ResultDto();

            EvaluationDashs = await EvaluationService.GetEvaluationDashAsync(YearId, OfficeId, ExamTypeId, ClassId, SectionId, ShowDuesInGrid)
                .ConfigureAwait(false);

            IsAllPublished = EvaluationDashs.All(x => x.IsPublished);
            IsAllIssued = EvaluationDashs.All(x => x.IsIssued);

            ShowSpinner = false;
        }
        catch (HttpRequestException httpRequestException)
        {
            // A 404 is treated as "no rows" and returns without a toast, so EvaluationDashs keeps
            // the value it had before the call.
            if (httpRequestException.StatusCode == System.Net.HttpStatusCode.NotFound)
                return;

            HandleException.HttpRequestException(httpRequestException, ToastService);
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
        }
        finally
        {
            ShowSpinner = false;
        }
    }

    #region [ExportToPdfAsync Zone]

    /// <summary>
    /// On a successful export the bytes are streamed to the browser's previewPdf function. Any
    /// non-success result shows a warning and returns early. The reprocessing spinner is cleared
    /// on every path, including that return and an exception.
    /// </summary>
    public async Task ExportToPdfAsync(int masterId)
    {
        var pattern = @"MarkLedger|ResultLedger|DueDetails";

        var match = Regex.Match(masterId.ToString(), pattern);

        if (match.Success && masterId == 61) {
            ShowPdfConfirmation = true;
        }
        else {
            ShowReprocessingSpinner = true;
            try
            {

            (byte[] bytes, RequestResult? result) = await ExportService.ExportToPdfAsync(masterId, YearId, OfficeId, ExamTypeId, ClassId, SectionId).ConfigureAwait(false);

            if (result != RequestResult.Success)
            {
                ToastService.ShowWarning("No Data Found to Print");

                return;
            }

            // Both using declarations dispose their objects when the method leaves, which is after
            // the awaited previewPdf call has read the stream.
            using var memoryStream = new MemoryStream(bytes);

            using var streamRef = new DotNetStreamReference(memoryStream);

            await JSRuntime.InvokeVoidAsync("previewPdf", streamRef);
            }
            finally
            {
                ShowReprocessingSpinner = false;
            }
        }

        Thread.Sleep(1000);
        ShowReprocessingSpinner = false;
    }
    #endregion

    /// <summary>
    /// Opens the mark-processing confirmation dialog with its primary button enabled and labelled
    /// "Yes", resetting whatever state a previous use left.
    /// </summary>
    private void OpenMarkDerivationConfirmationDialog()
    {
        ShowMarkProcessingConfirmationDialog = true;
        DisableMarkProcessingConfirmationDialogPrimaryBtn = false;
        MarkProcessingConfirmationDialogPrimaryBtnText = "Yes";
    }
}
