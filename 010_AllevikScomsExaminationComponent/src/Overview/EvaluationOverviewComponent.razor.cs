/*
 * Blazor component that shows an academic overview for the current office and year. It reads the
 * office detail from local storage, filters levels and classes by that office's type, and picks
 * the first level, class and active exam type as defaults. Changing the level cascades into a
 * class change, and both class and exam type changes refetch the overview. Fetched reports are
 * grouped by a numeric type code for charting. ShowSpinner is raised around each load and cleared
 * in finally blocks.
 */
using Microsoft.AspNetCore.Components;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Helper;
using Microsoft.JSInterop;
using Blazored.LocalStorage;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Shared.Examination;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Interface;
using CYRODEX.Client.Interface.Auth;

namespace Allevik.Scoms.Examination.Components.Overview;
public partial class EvaluationOverviewComponent : ComponentBase
{
    [Inject] public ISubjectService SubjectService { get; set; }
    [Inject] public IOverviewClient OverviewService { get; set; }
    [Inject] public IMasterDataService MasterDataService { get; set; }
    [Inject] public IToastService ToastService { get; set; }
    [Inject] public ILocalStorageService LocalStorageService { get; set; }
    [Inject] public IExamTypeService ExamTypeService { get; set; }
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; }
    [Parameter] public string MenuUrl { get; set; }
    public bool ShowSpinner { get; set; } = false;
    public AcademicOverView AcademicOverView { get; set; } = new();
    public Dictionary<int, List<DtoForAcademicReport>> GroupExaminationGraph { get; set; }
    public List<DtoForLevels> Levels { get; set; }
    public List<DtoForStudentClasses> Classes { get; set; }
    public List<DtoForStudentClasses> FilteredClasses { get; set; }
    public DtoForOfficeDetail OfficeDetail { get; set; }
    public List<DtoForExamType> ExamTypes { get; set; }
    public short LevelId { get; set; }
    public short ClassId { get; set; }
    public short ExamTypeId { get; set; }
    private List<DtoForSubject> Subjects { get; set; }
    public string SelectedSubject { get; set; }
    public string ChartTypeName { get; set; } = "bar";
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            // The office type read here drives every later level and class filter.
            OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
            var levels = await MasterDataService.GetLevelsAsync().ConfigureAwait(false);
            Levels = levels.Where(x => x.TypeId == OfficeDetail?.TypeId).ToList();
            Classes = await MasterDataService.GetClassesAsync().ConfigureAwait(false);
            await OnLevelChangedAsync((Levels?.FirstOrDefault()?.LevelId).Value).ConfigureAwait(false);
            // Must run after the level cascade, because SubjectsAsync reads the LevelId set by
            // OnLevelChangedAsync.
            Subjects = await SubjectService.SubjectsAsync(LevelId).ConfigureAwait(false);
            SelectedSubject = Subjects?.FirstOrDefault()?.SubjectName;

        }
        catch (HttpRequestException ex)
        {
            // Request failures go to the shared handler, and any other exception is shown as a
            // toast, so initialization never throws to the page.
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
    private async Task RefreshAcademicOverviewAsync()
    {
        try
        {
            ShowSpinner = true;

            // ExamTypeId is 0 when the level has no active exam type, so no request is sent and
            // the previous overview stays. The finally block still clears the spinner after this
            // return.
            if (ExamTypeId <= 0)
            {
                ToastService.ShowError("No exam type available.");
                return;
            }

            // Office and year come from ScomsConfig rather than from component parameters.
            AcademicOverView = await OverviewService.GetOverviewAsync(ScomsConfig.OfficeId, ScomsConfig.UserYear, ExamTypeId, ClassId).ConfigureAwait(false);
            GroupExaminationGraphByExam();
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
    private void GroupExaminationGraphByExam()
    {
        // Reports are grouped under the code from GetTypeCode, and unknown types fall into key 0.
        // For example, reports typed "Grade", "Pass-Fail Ratio" and "Other" produce groups under
        // keys 3, 1 and 0. The groups are then ordered by key before they are collected.
        GroupExaminationGraph = AcademicOverView?.AcademicReports
            .GroupBy(report => GetTypeCode(report.Type))
            .OrderBy(group => group.Key)
            .ToDictionary(
                group => group.Key,
                group => group.ToList()
            );
    }
    /// <summary>
    /// The match is exact and case-sensitive, so any other spelling maps to 0.
    /// </summary>
    private static int GetTypeCode(string type) => type switch
    {
        "Pass-Fail Ratio" => 1,
        "GPA-Wise Ratio" => 2,
        "Grade" => 3,
        _ => 0
    };
    /// <summary>
    /// Changing the level resets both dependent selections. The class becomes the first class of
    /// the same office type and level, or 0 if none. The exam type becomes the first active one, or
    /// 0.
    /// </summary>
    private async Task OnLevelChangedAsync(short levelId)
    {
        LevelId = levelId;
        FilteredClasses = Classes.Where(x => x.TypeId == (int)OfficeDetail.TypeId && x.LevelId == LevelId).ToList();
        ClassId = FilteredClasses.FirstOrDefault()?.ClassId ?? 0;
        ExamTypes = await ExamTypeService.GetAllExamTypesAsync(LevelId).ConfigureAwait(false);
        ExamTypes = ExamTypes.Where(x => x.IsActive).ToList();
        ExamTypeId = (short)(ExamTypes.FirstOrDefault()?.ExamTypeId ?? 0);
        // Delegating to the class handler triggers the single overview refresh for the new
        // defaults.
        await OnClassChangedAsync(ClassId).ConfigureAwait(false);
    }
    private async Task OnClassChangedAsync(short classId)
    {
        ClassId = classId;
        await RefreshAcademicOverviewAsync().ConfigureAwait(false);
    }
    private async Task OnExaminationChangedAsync(short examTypeId)
    {
        ExamTypeId = examTypeId;
        await RefreshAcademicOverviewAsync().ConfigureAwait(false);
    }
    /// <summary>
    /// Returns the icon class, background colour and icon colour for a summary caption. Unmatched
    /// captions fall back to a question-mark icon, black on white.
    /// </summary>
    private static (string IconClass, string BackgroundColor, string IconColor) GetOverviewStyles(string caption)
    {
        return caption switch
        {
            "Total Class" => ("fas fa-chalkboard-teacher", "#E6E6FA", "#4B0082"),
            "Total Exam" => ("fas fa-file-alt", "#FFFACD", "#876c00"),
            "Total Section" => ("fas fa-layer-group", "#a1fff4", "#005248"),
            "Total Group" => ("fas fa-users", "#FFE4B5", "#FF4500"),
            _ => ("fas fa-question-circle", "#FFFFFF", "#000000")
        };
    }
}
