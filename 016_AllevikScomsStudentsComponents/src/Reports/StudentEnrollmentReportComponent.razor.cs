/*
 * Builds a student enrollment report page: on initialization it reads office details from browser
 * local storage, keeps the classes whose type matches the office type, loads the user's offices,
 * and then fetches enrollment rows. Each fetch uses the configured user year with the current
 * office, class and summary type. Each row becomes an ExpandoObject keyed by Program, Class and
 * one column per distinct summary name, and StudentSummaries is collapsed into per-name totals.
 * Office, class and summary-type changes store the new value and refetch through the same refresh
 * method, while a view change refetches only when returning to the grid with a class selected.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Chart;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Dynamic;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.UgcReport;
using Allevik.Scoms.Shared.Services;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Scoms.UgcReport;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using System.Dynamic;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.Reports;

/// <summary>
/// Represents a Blazor component for displaying student enrollment reports.
/// </summary>
public partial class StudentEnrollmentReportComponent : DynamicMenuComponent
{
    #region Dependency Injection
    [Inject] public IMasterDataService MasterDataService { get; set; } = default!;
    [Inject] public IExportService ExportService { get; set; } = default!;
    [Inject] public ILocalStorageService LocalStorageService { get; set; } = default!;
    [Inject] public IUgcReportClient UgcReportClient { get; set; } = default!;
    [Inject] public IToastService ToastService { get; set; } = default!;
    #endregion
    #region Lifecycle Methods

    public List<ExpandoObject> StudentEnrollmentList { get; set; } = default!;
    public List<string> Columns { get; set; } = [];
    private ScomsGridView<ExpandoObject> StudentEnrollmentGridView { get; set; } = default!;
    private StudentSummaryType StudentSummaryType { get; set; } = StudentSummaryType.Overall;
    private bool ShowSpinner { get; set; } = default!;
    /// <summary>
    /// Starts from the configured office and is replaced by OnOfficeChangedAsync before each
    /// refetch.
    /// </summary>
    public short OfficeId { get; set; } = ScomsConfig.OfficeId;
    public List<DtoForUserOffice> UserOffices { get; set; } = default!;
    public DtoForOfficeDetail OfficeDetail { get; set; } = default!;
    public List<DtoForStudentClasses> StudentClasses { get; set; } = default!;
    public ViewType ViewType { get; set; } = ViewType.Grid;
    public List<DtoForStudentSummary> StudentSummaries { get; set; } = [];
    public string ChartTypeName { get; set; } = "bar";
    /// <summary>
    /// Left at zero by default. Switching to the grid view resets a positive value to zero and
    /// refetches, so a class chosen in graph view does not carry over into the grid.
    /// </summary>
    public int ClassId { get; set; }
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            await base.OnInitializedAsync().ConfigureAwait(false);
            OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
            var classes = await MasterDataService.GetClassesAsync().ConfigureAwait(false);
            // Classes are compared by the office's TypeId cast to int, so only classes of the
            // current office type are offered.
            StudentClasses = classes.Where(x => x.TypeId == (int)OfficeDetail.TypeId).ToList();
            UserOffices = await MasterDataService.GetUserOfficesAsync().ConfigureAwait(false);
            await RefreshStudentEnrollmentReportAsync().ConfigureAwait(false);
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

    private async Task RefreshStudentEnrollmentReportAsync()
    {
        try
        {
            ShowSpinner = true;
            // The user year from configuration is cast to int and combined with the current
            // office, class and summary type, so every refresh reflects the latest selections.
            var studentEnrollments = await UgcReportClient.GetStudentEnrollmentReportAsync((int)ScomsConfig.UserYear, OfficeId, ClassId, StudentSummaryType).ConfigureAwait(false);
            // Both lists are cleared first because this method runs on every selection change;
            // without it, columns and summaries from earlier fetches would pile up.
            Columns.Clear();
            StudentSummaries.Clear();
            // Collect all unique StudentSummaries for headers
            foreach (var enrollment in studentEnrollments)
            {
                StudentSummaries.AddRange(enrollment.StudentSummaries);
                // Columns keep first-seen order without duplicates; rows with summaries [A, B] and
                // [B, C] produce columns A, B, C.
                foreach (var summary in enrollment.StudentSummaries.Where(summary => !Columns.Contains(summary.Name)))
                {
                    Columns.Add(summary.Name);
                }
            }
            // Construct a list of ExpandoObjects
            StudentEnrollmentList = [];
            foreach (var enrollment in studentEnrollments)
            {
                dynamic data = new ExpandoObject();
                var dict = (IDictionary<string, object>)data;
                // Dynamically set values for each column based on StudentSummaries
                dict.Add("Program", enrollment.Program);
                dict.Add("Class", enrollment.ClassName);
                foreach (var column in Columns)
                {
                    var matchingSummary = enrollment.StudentSummaries.FirstOrDefault(s => s.Name == column);
                    // A row lacking a column gets 0, so in the example above the first row has C =
                    // 0 and the second A = 0. If a row repeats a name, its first entry wins.
                    dict.Add(column, matchingSummary?.Nos ?? 0);
                }
                StudentEnrollmentList.Add(data);
            }
            // Replaces the flat list with one total per name; A counts of 5 and 3 across two rows
            // become a single A of 8, which feeds the chart.
            StudentSummaries = StudentSummaries.GroupBy(x => x.Name).Select(g => new DtoForStudentSummary
            {
                Name = g.Key,
                Nos = g.Sum(x => x.Nos)
            }).ToList();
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
            // The awaits above use ConfigureAwait(false), so the re-render is sent back through
            // InvokeAsync to run on the component's dispatcher.
            InvokeAsync(StateHasChanged);
        }
    }
    #endregion
    #region Event Handlers
    private async Task IssueStatusChanged(StudentSummaryType studentSummaryType)
    {
        // The new summary type must be stored before the refresh because the fetch reads it from
        // this property.
        StudentSummaryType = studentSummaryType;
        await RefreshStudentEnrollmentReportAsync().ConfigureAwait(false);
    }
    #endregion
    #region  Methods
    private ExportDto<ExpandoObject> PrepareExportGridData()
    {
        return new ExportDto<ExpandoObject>
        {
            Columns = StudentEnrollmentGridView.GetExportColumns(),
            Data = StudentEnrollmentList,
            Note = StudentSummaryType.GetDescription() + " Student Enrollment Report",
            FileName = "StudentEnrollmentReport"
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
    private bool DisableExportBtn()
    {
        // Export is off when the grid has no sorted rows, including before the grid reference
        // exists, or while the graph view is shown.
        return !(StudentEnrollmentGridView?.SortedDataSource?.Any() == true) || ViewType == ViewType.Graph;
    }
    private async Task OnOfficeChangedAsync(short officeId)
    {
        OfficeId = officeId;
        await RefreshStudentEnrollmentReportAsync().ConfigureAwait(false);
    }
    private async Task ViewTypeChangedAsync(ViewType viewType)
    {
        ViewType = viewType;
        // Only the grid path refetches; changing to the graph keeps the current data and class.
        if (ViewType == ViewType.Grid && ClassId > 0)
        {
            ClassId = 0;
            await RefreshStudentEnrollmentReportAsync().ConfigureAwait(false);
        }
    }
    private async Task OnClassChangedAsync(int classId)
    {
        ClassId = classId;
        await RefreshStudentEnrollmentReportAsync().ConfigureAwait(false);
    }
    #endregion
}
