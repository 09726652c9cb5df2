/*
 * Holds the state and small handlers for a Blazor results page: button labels and disable flags,
 * filter values, and lists of master and student ids chosen for publishing or issuing. The search
 * methods pass text to grid views, and the one-line methods either set a field or open a dialog
 * through a flag. The two render methods build a button label and a notification badge with
 * RenderTreeBuilder.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.General;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Enums;

namespace Allevik.Scoms.Examination.Components.EvaluationReports;

public partial class ResultComponent: ComponentBase
{
    public List<DtoForEvaluationDash> EvaluationDashs { get; set; } = [];
    public string MarkDerivationBtnText { get; set; } = "Process";
    public bool DisableMarkDerivationBtn { get; set; } = false;
    public bool AttendanceDerived { get; set; } = false;
    /// <summary>
    /// Starts as the Value of the first ScomsConfig.PassedBy entry.
    /// </summary>
    public bool PassedBy { get; set; } = ScomsConfig.PassedBy.FirstOrDefault().Value;
    /// <summary>
    /// Returns true only when a dash with that MasterId exists and is unpublished. A null list or
    /// an unknown id gives null, which is not equal to false, so the result is false.
    /// </summary>
    bool IsUnpublished(int x) => EvaluationDashs?.FirstOrDefault(y => y.MasterId == x)?.IsPublished == false;

    public DtoForEvaluationFilter EvaluationFilter { get; set; } = new();
    public void Search(string searchText)
    {
        MultiMarkLedgerGridView.Search(searchText);
    }
    public List<int> MasterIdsForPublish { get; set; } = [];
    public List<int> MasterIdsForIssue { get; set; } = [];
    public List<int> StudentIdsForPublish { get; set; } = [];
    public string PublishBtnText { get; set; } = "Publish";
    public string IssueBtnText { get; set; } = "Issue";
    public ResultFilter ResultFilter { get; set; } = ResultFilter.Enrolled;
    public string SupportTicketDialogPrimaryBtnText { get; set; } = "Create";
    public bool DisableSupportTicketDialogPrimaryBtn { get; set; } = false;
    public IEnumerable<short> ExamTypeIds { get; set; } = [];
    public void OnSearch(string e)
    {
        GradeSheetGridView.Search(e);
    }

    bool IsSelectedClass(DtoForStudentClasses x) => x.ClassId == ClassId;
    bool IsSelectedSection(DtoForStudentSection x) => x.SectionID == SectionId;

    void SetPassedBy(bool value) => PassedBy = value;
    void SetAttendanceDerived(bool value) => AttendanceDerived = value;
    void SetTemplateMaster(TemplateMasterDto value) => TemplateMaster = value;
    void SetResultLedgerType(ResultLedgerType value) => ResultLedgerType = value;

    /// <summary>
    /// Exports with the fixed argument 0.
    /// </summary>
    Task ExportToPdf() => ExportToPdfAsync(0);
    void OpenPublishConfirmationDialog() => ShowPublishConfirmationDialog = true;
    void OpenIssueConfirmationDialog() => ShowIssueConfirmationDialog = true;
    /// <summary>
    /// Passes true to the shared change handler.
    /// </summary>
    Task OnMarkLedgerRadioSelectedAsync() => OnMarkLedgerRadioChangedAsync(true);

    void RenderMarkDerivationBtnContent(RenderTreeBuilder builder)
    {
        // Sequence numbers 0 to 3 stay fixed for each call site so Blazor can diff renders. The
        // Bootstrap classes hide the label below the md breakpoint, so small screens see only the
        // icon.
        builder.AddMarkupContent(0, "<i class=\"fas fa-bars-progress\"></i> ");
        builder.OpenElement(1, "span");
        builder.AddAttribute(2, "class", "d-none d-md-inline");
        builder.AddContent(3, MarkDerivationBtnText);
        builder.CloseElement();
    }

    void RenderMarkProcessingNotification(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<i class=\"fa fa-bell\"></i>");
        // A count of zero or less shows only the bell. The hidden span gives screen readers a text
        // label.
        if (MarkProcessingCompletedCount > 0)
        {
            builder.OpenElement(1, "span");
            builder.AddAttribute(2, "class", "position-absolute top-0 start-100 translate-middle badge rounded-pill bg-danger");
            builder.AddContent(3, MarkProcessingCompletedCount);
            builder.AddMarkupContent(4, "<span class=\"visually-hidden\">Mark Processing Failure</span>");
            builder.CloseElement();
        }
    }
}
