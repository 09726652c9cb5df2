/*
 * Handles the marks entry toolbar: it exports the grid's sorted rows to PDF or Excel through
 * JavaScript functions, decides when the update, transfer and delete buttons are disabled,
 * re-sorts the student list and copies one theory or practical mark into many rows. Click handlers
 * only set dialog flags to true. ExportToPdfAsync and ImportFromEvaluationAsync take the dialog's
 * answer as status and clear the flag on either answer.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Interface;

namespace Allevik.Scoms.Examination.Components.MarksEntry;

public partial class MarksEntryComponent : ComponentBase
{
    private async Task ExportToPdfAsync(bool status)
    {
        if (!status)
        {
            ShowPrintConfirmationDialog = false;
            return;
        }

        // The JavaScript function returns a URL for the generated PDF, which is then opened in the
        // previewer; the subject passed is the one matching SubjectId, or null when none matches.
        PdfUrl = await JSRuntime.InvokeAsync<string>("marksEntry",
            MarksEntryGridView?.SortedDataSource,
            Subjects?.FirstOrDefault(x => x.SubjectId == SubjectId),
            WithMarks,
            ClassName,
            SectionName,
            ExamTypeName,
            OfficeDetail?.Name,
            OfficeDetail?.Address).ConfigureAwait(false);

        ShowPrintConfirmationDialog = false;
        Previewer.OpenPreviewer(PdfUrl, "Pdf Previewer", null!, false);
    }

    private async Task ExportToExcelAsync()
    {
        await JSRuntime.InvokeVoidAsync("marksEntryReport",
            MarksEntryGridView?.SortedDataSource,
            GetFileName(),
            AuthResponse?.TenantOfficesProfile?.OrgnName,
            AuthResponse?.TenantOfficesProfile?.Address)
            .ConfigureAwait(false);
    }

    private string GetFileName()
    {
        // For example, exam type "Final", class "Ten", SectionId 2 and section "A" give
        // "Marks_Entry_Final_Ten_A"; a SectionId of 0 or less drops the section part.
        var fileName = $"Marks_Entry_{ExamTypeName}_{ClassName}";
        if (SectionId > 0)
        {
            fileName += $"_{SectionName}";
        }

        return fileName;
    }

    private bool DisableUpdateBtn()
    {
        if (DisableMarksEntry)
            return true;

        // For a grade subject the button is disabled when every row has a blank grade and RecNo 0;
        // otherwise when every row has zero theory and practical marks and RecNo 0. An empty list
        // disables it, while a null list leaves it enabled.
        return Subjects?.FirstOrDefault(x => x.SubjectId == SubjectId)?.IsGrade == true ?
               StudentsMarks?.All(x => string.IsNullOrWhiteSpace(x.Grade) && x.RecNo == 0) == true :
               StudentsMarks?.All(x => x != null && x.TheoryMark == 0 && x.PracticalMark == 0 && x.RecNo == 0) == true;
    }

    private bool DisableMarksTransferBtn()
    {
        // Any() == false holds only for a non-null empty list, so with a null list the result
        // depends on IsOptional alone.
        return StudentIdsForMarkTransfer?.Any() == false || !IsOptional;
    }

    private bool DisableMarksUpdateBtn()
    {
        return DisablePrimaryBtn || DisableUpdateBtn();
    }

    private bool DisableMarksDeleteBtn()
    {
        // Disabled when every row is published or the list is empty; a null list keeps the button
        // enabled.
        return StudentsMarks?.Any(x => !x.IsPublished) == false;
    }

    private void OnMarksDeleteBtnClicked()
    {
        ShowDeleteConfirmationDialog = true;
    }

    private void OnExportToPdf()
    {
        ShowPrintConfirmationDialog = true;
    }

    private async Task ImportFromEvaluationAsync(bool status)
    {
        if (!status)
        {
            ShowImportMarksFromEvaluationDialog = false;
            return;
        }

        // The flag is set before the students are reloaded.
        MarksFromEvaluation = true;
        ShowImportMarksFromEvaluationDialog = false;
        await LoadStudentsWithMarksEntryAsync().ConfigureAwait(false);
    }

    private void OpenImportFromEvaluationConfirmation()
    {
        ShowImportMarksFromEvaluationDialog = true;
    }

    private void MarksSortTypeChanged(MarksSortType sortType)
    {
        MarksSortType = sortType;

        // Unknown sort types leave the current filtered list unchanged; the default shares the
        // StudentsMarks list instead of copying it.
        FilteredStudentsMarks = sortType switch
        {
            default(MarksSortType) => StudentsMarks,
            MarksSortType.RollNo => StudentsMarks.OrderBy(x => x.RollNo).ToList(),
            MarksSortType.SymbolNo => StudentsMarks.OrderBy(x => x.ExamSymbolNo).ToList(),
            MarksSortType.StudentName => StudentsMarks.OrderBy(x => x.StudentName).ToList(),
            MarksSortType.StudentId => StudentsMarks.OrderBy(x => x.StudentId).ToList(),

            _ => FilteredStudentsMarks
        };
    }

    private void EnterGlobalThMarks()
    {
        // Published rows and theory-absent rows keep their marks, and the global input is reset to
        // 0 afterwards.
        StudentsMarks?
            .Where(x => x != null && !x.IsPublished && !x.ThAbsent)
            .ToList()
            .ForEach(x => x.TheoryMark = GlobalThMarks);

        GlobalThMarks = 0;
    }

    private void EnterGlobalPrMarks()
    {
        // Same as the theory fill, but rows marked practical-absent are skipped.
        StudentsMarks?
            .Where(x => x != null && !x.IsPublished && !x.PrAbsent)
            .ToList()
            .ForEach(x => x.PracticalMark = GlobalPrMarks);
        GlobalPrMarks = 0;
    }
}
