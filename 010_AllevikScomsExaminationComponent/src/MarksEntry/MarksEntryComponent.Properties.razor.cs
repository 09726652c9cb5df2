/*
 * Holds the marks entry component's state as plain properties: the mark entry and subject list,
 * the selected section and subject, the grid reference, button texts and disable flags, and
 * absence and transfer settings. Only ShowExportAction is a component parameter that a parent can
 * set.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Shared.Scoms;
using NepDate;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Constants;
using Allevik.Scoms.Students;
using System.Text.Json;
using Allevik.Scoms.Examination;
using Allevik.Scoms.Examination.Components;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.TextBox;
using Microsoft.AspNetCore.Components.Forms;
using Newtonsoft.Json;
using Allevik.Scoms.Shared.Services;
using Microsoft.AspNetCore.Http;

namespace Allevik.Scoms.Examination.Components.MarksEntry;

public partial class MarksEntryComponent : ComponentBase
{
    #region Properties

    public DtoForStudentMarkEntry StudentMarkEntry { get; set; }

    /// <summary>
    /// Has no initializer, so it is null until assigned, unlike the list and object below.
    /// </summary>
    public List<DtoForSubjectsWithMark> Subjects { get; set; }

    public string SectionName { get; set; }

    public short SubjectId { get; set; }

    public bool IsOptional { get; set; }

    /// <summary>
    /// Defaults to true, so export stays visible unless the parent passes false.
    /// </summary>
    [Parameter] public bool ShowExportAction { get; set; } = true;

    public ScomsGridView<DtoForStudentsMark> MarksEntryGridView { get; set; }

    public bool DisablePrimaryBtn { get; set; } = false;

    public string PrimaryButtonText { get; set; } = "Save";

    public bool ShowDetailsSpinner { get; set; } = false;
    public bool DisableDeleteBtn { get; set; } = false;
    public string DeleteBtnText { get; set; } = "Delete";

    public bool IsMobileDevice { get; set; }
    public bool DisableMarksEntry { get; set; }
    /// <summary>
    /// Starts as an empty list, so ids can be added or counted without a null check.
    /// </summary>
    public List<int> StudentIdsForMarkTransfer { get; set; } = new();
    public DtoForMoveSubjectMark MoveSubjectMark { get; set; } = new();
    public bool AllThAbsent { get; set; } = false;
    public bool AllPrAbsent { get; set; } = false;
    public bool WithMarks { get; set; } = true;

    #endregion
}
