/*
 * Declares the result component's inputs: the properties marked [Parameter] are set by the parent
 * component through Blazor attributes, while the two grid view properties carry no attribute and
 * so are not set that way.
 */
using Microsoft.AspNetCore.Components;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using CYRODEX.Shared;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;
using System.Text.Json;

namespace Allevik.Scoms.Examination.Components.EvaluationReports;

public partial class ResultComponent
{
    [Parameter] public List<DtoForClassSubject> ClassSubjects { get; set; }
    /// <summary>
    /// Has no [Parameter] attribute, so Blazor never assigns it from parent attributes.
    /// </summary>
    public ScomsGridView<DtoForEvaluationDash> GradeSheetGridView { get; set; }
    [Parameter] public int StudentId { get; set; }
    [Parameter] public int MasterId { get; set; }
    [Parameter] public ResultDto Result { get; set; }
    [Parameter] public ResultLedgerType ResultLedgerType { get; set; }
    [Parameter] public string ClassName { get; set; }
    [Parameter] public string SectionName { get; set; }
    [Parameter] public bool IsAllPublished { get; set; }
    [Parameter] public bool IsAllIssued { get; set; }
    /// <summary>
    /// Like the grade sheet grid view, this is not a parameter.
    /// </summary>
    public ScomsGridView<MarkLedgersDto> MultiMarkLedgerGridView { get; set; }
}
