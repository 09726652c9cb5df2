/*
 * Shows the published evaluation dashboard rows for a chosen class, section and exam type, and
 * lets the user issue a grade sheet for one row with a comment. Initialization reads the submenu,
 * a page size from JavaScript, and the year, office and organisation info from local storage. A
 * refresh stores the selected class, section and exam type and loads the rows. The issue button
 * stages one master id and opens the comment dialog, and confirming it sends an issue request
 * built from the stored year, office and selection, then reloads the rows on success.
 */
using CYRODEX.Client.Interface.Examination;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using Blazored.LocalStorage;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Dtos.Auth;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Shared.Helper;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components;
using Allevik.Scoms.Shared.Components.Grid;
using CYRODEX.UI.Components;
using System.Net;

namespace Allevik.Scoms.Examination.Components.IssueEvalutaionReports;

public partial class IssueEvaluationReportComponent : ComponentBase
{
    [Inject] public IJSRuntime JSRuntime { get; set; } = default!;
    [Inject] public IEvaluationService EvaluationService { get; set; } = default!;
    [Inject] public StateContainerService ContainerService { get; set; } = default!;
    [Inject] public NavigationManager NavigationManager { get; set; } = default!;
    [Inject] public IToastService ToastService { get; set; } = default!;
    [Inject] public ILocalStorageService LocalStorageService { get; set; } = default!;
    [Inject] public IPublishedClient PublishedClient { get; set; } = default!;
    /// <summary>
    /// Null until the first refresh or ClearGrid, both of which replace it with an empty list.
    /// </summary>
    public List<DtoForEvaluationDash> EvaluationDashs { get; set; } = null!;

    [Parameter] public short ClassId { get; set; }
    [Parameter] public short ExamTypeId { get; set; }
    [Parameter] public short SectionId { get; set; }
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; } = null!;
    [Parameter] public string MenuUrl { get; set; } = null!;

    /// <summary>
    /// Read once at initialization and sent with both the dashboard query and the issue request.
    /// </summary>
    public short YearId { get; set; }
    public short OfficeId { get; set; }
    public bool ShowSpinner { get; set; }
    public ScomsGridView<DtoForEvaluationDash> GradeSheetGridView { get; set; } = null!;
    public DtosForOrgnAuthResponse AuthResponse { get; set; } = null!;
    public int MasterId { get; set; }
    public int PageSize { get; set; }

    /// <summary>
    /// Dialog state: the primary button shows "Issue" normally and "Issuing..." while a request is
    /// in flight.
    /// </summary>
    private bool ShowIssueCommentDialog { get; set; }
    private string IssueCommentDialogPrimaryBtnText { get; set; }
    private bool DisableIssueCommentDialogPrimaryBtn { get; set; }

    /// <summary>
    /// Holds the single master id staged by OnIssueBtnClicked, sent as MasterIds in the issue
    /// request.
    /// </summary>
    public List<int> MasterIdsForIssue { get; set; } = [];

    public string Comment { get; set; } = null!;
    public DtoForSubMenus SubMenu { get; set; } = null!;

    protected override async Task OnInitializedAsync()
    {
        // Allows one repeat of the whole loading block after an HttpRequestException; a second one
        // is reported and ends the loop, while any other exception is shown as a toast and not
        // retried.
        var hasUnauthorizedRetry = false;
        var retry = false;
        do
        {
            retry = false;
            try
            {
                ShowSpinner = true;
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
                // Needs a JavaScript function named "calculatePageSize" to be available on the
                // page.
                PageSize = await JSRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
                YearId = await LocalStorageService.GetItemAsync<short>("userYear").ConfigureAwait(false);
                OfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                if (hasUnauthorizedRetry)
                {
                    HandleException.HttpRequestException(ex, ToastService);
                    break;
                }

                retry = true;
                hasUnauthorizedRetry = true;
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                ShowSpinner = false;
            }
        } while (retry);
    }

    /// <summary>
    /// Only classId, sectionId and examTypeId are used; the rest of the arguments are ignored here.
    /// </summary>
    public async Task OnHandleRefreshButtonAsync(short levelId, short classId, short sectionId, short examTypeId, short yearId, short groupTypeId, string className,
        string sectionName, string examTypeName, string year, string groupType, List<DtoForStudentClasses> Classes, List<DtoForExamType> ExamTypes, DtoForExamType ExamType)
    {
        ClassId = classId;
        SectionId = sectionId;
        ExamTypeId = examTypeId;
        // Empties the grid first so stale rows are not shown while the new query runs.
        EvaluationDashs = [];
        // Not awaited; InvokeAsync schedules the re-render on the renderer's context, which
        // matters because ConfigureAwait(false) continuations may run outside it.
        InvokeAsync(StateHasChanged);
        await LoadGradeSheetsAsync().ConfigureAwait(false);

        InvokeAsync(StateHasChanged);
    }

    public void ClearGrid() => EvaluationDashs = [];


    private async Task LoadGradeSheetsAsync()
    {
        try
        {
            ShowSpinner = true;
            var evaluationDashs = await EvaluationService.GetEvaluationDashAsync(YearId, OfficeId, ExamTypeId, ClassId, SectionId, false).ConfigureAwait(false);
            // Keeps only rows whose IsPublished is true; for example, if 5 rows come back and 3
            // are published, the grid shows 3.
            EvaluationDashs = evaluationDashs.Where(x => x.IsPublished).ToList();
            ShowSpinner = false;
        }

        catch (HttpRequestException ex)
        {
            // A NotFound response is treated as "no rows" and shows no error; the list keeps
            // whatever it held before this call.
            if (ex.StatusCode is HttpStatusCode.NotFound)
                return;
            HandleException.HttpRequestException(ex, ToastService);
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
    /// Stores the id as a string under "studentId" before navigating, so the value is already set
    /// when navigation starts.
    /// </summary>
    private async Task GoToStudentProfileAsync(int studentId)
    {
        await ContainerService.SetValueAsync("studentId", studentId.ToString()).ConfigureAwait(false);
        NavigationManager.NavigateTo(MenuService.GetApplicationAndMainMenuUrl("students", "studentProfile"));
    }

    private async Task GoToParentProfileAsync(int id)
    {
        await ContainerService.SetValueAsync("parentId", id.ToString()).ConfigureAwait(false);
        NavigationManager.NavigateTo(MenuService.GetApplicationAndMainMenuUrl("students", "parentProfile"));
    }

    /// <summary>
    /// Clears any previously staged id so that each issue request carries exactly this one master
    /// id.
    /// </summary>
    private void OnIssueBtnClicked(int masterId)
    {
        MasterIdsForIssue.Clear();
        MasterIdsForIssue.Add(masterId);

        IssueCommentDialogPrimaryBtnText = "Issue";
        DisableIssueCommentDialogPrimaryBtn = false;
        ShowIssueCommentDialog = true;
    }


    private async Task HandleIssueCommentDialogAsync(bool status)
    {
        // A false status means the dialog was dismissed, so it closes without sending anything.
        if (!status)
        {
            ShowIssueCommentDialog = false;
            return;
        }
        try
        {
            DisableIssueCommentDialogPrimaryBtn = true;
            IssueCommentDialogPrimaryBtnText = "Issuing...";

            var gradeSheetIssue = new DtoForGradeSheetIssue
            {
                OfficeId = OfficeId,
                ClassId = ClassId,
                ExamTypeId = ExamTypeId,
                SectionId = SectionId,
                YearId = YearId,
                MasterIds = MasterIdsForIssue,
                StaffId = AuthResponse?.EmployeeInfo?.StaffId ?? default,
                IssueComments = Comment
            };

            var response = await PublishedClient.GradeSheetIssueAsync(gradeSheetIssue).ConfigureAwait(false);
            // On success the staged id is cleared, the dialog is closed and the grid is reloaded;
            // on failure the dialog stays open and shows the returned message.
            if (response.IsSuccess)
            {
                ToastService.ShowSuccess(response.Message);
                MasterIdsForIssue.Clear();
                ShowIssueCommentDialog = false;
                await LoadGradeSheetsAsync().ConfigureAwait(false);
                return;
            }

            ToastService.ShowError(response.Message, true);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
        }
        finally
        {
            // Runs on every outcome, so the button is usable again after success, failure or an
            // exception.
            DisableIssueCommentDialogPrimaryBtn = false;
            IssueCommentDialogPrimaryBtnText = "Issue";
        }
    }
}
