/*
 * Holds the Blazor component's inputs and its view state: parameters that pick the class, section
 * and exam type, and properties for dialog visibility and titles, spinner flags, the
 * short-evaluation and mark-processing lists, the current student, page size and result. As a
 * partial class part, it declares state only and runs no logic of its own.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Radio;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Services;
using System.Net.Http.Json;

namespace Allevik.Scoms.Examination.Components.EvaluationReports;

public partial class ResultComponent : ComponentBase
{
    #region Parameters

    [Parameter] public short ClassId { get; set; }
    [Parameter] public short ExamTypeId { get; set; }
    [Parameter] public DtoForExamType ExamType { get; set; }
    [Parameter] public short SectionId { get; set; }
    [Parameter] public List<DtoForExamType> ExamTypes { get; set; }

    #endregion

    #region Locals
    public int StudentId { get; set; }

    public bool ShowStudentTransactionDialog { get; set; }
    public string StudentTransactionDialogTitle { get; set; }

    public bool ShowSubjectMarksDialog { get; set; }
    public string ShowSubjectMarksDialogTitle { get; set; }
    public bool ShowSubjectMarksDialogSpinner { get; set; }
    public List<DtoForShortEvaluation> ShortEvaluations { get; set; }
    public List<DtoForShortEvaluation> FilteredShortEvaluations { get; set; }

    /// <summary>
    /// Page size comes from the shared configuration; the null-conditional chain yields 15 instead
    /// when Configuration is null, so the property never starts unset.
    /// </summary>
    public int PageSize { get; set; } = ConfigurationManager.Configuration?.DefaultPageSize ?? 15;
    public ResultDto Result { get; set; }
    public bool ShowMarkProcessingNotificationSpinner { get; set; }
    public List<DtoForMarkProcessing> MarkProcessings { get; set; }

    public ScomsGridView<DtoForMarkProcessing> MarkProcessingsGridView { get; set; }
    /// <summary>
    /// Class and section names start as empty strings rather than null.
    /// </summary>
    public string ClassName { get; set; } = "";
    public string SectionName { get; set; } = "";
    public short ExamTypeIdForNotificationFilter { get; set; } = 0;
    public bool IsBlankMarksPdf { get; set; } = false;
    #endregion
}
