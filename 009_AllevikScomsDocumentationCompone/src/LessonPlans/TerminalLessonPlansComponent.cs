/*
 * Handles sorting and export for a grid of terminal lesson plans. A sort event is copied into the
 * grid's sort state and the lesson-plan filter, then the list is reloaded. Export reads its rows
 * and columns from the grid view. When only one page is loaded, export first fetches the whole
 * result set, lets the grid render it, reads it, and then puts the original page back. Both
 * methods share the filter and the TerminalLessonPlans list.
 */
namespace Allevik.Scoms.Documentation.Components.LessonPlans;
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using CYRODEX.UI.Components.Interface;

public partial class TerminalLessonPlansComponent:ComponentBase
{
    /// <summary>
    /// Replaced with a new instance on each export call, and that instance is what the export
    /// method returns.
    /// </summary>
    private Allevik.Scoms.Shared.Interface.ExportDto<CYRODEX.Shared.Dtos.Students.Academic.DtoForTerminalLessonPlan> ExportDto { get; set; }

    /// <summary>
    /// A field name with no match keeps the previous SortBy, but SortType is still updated. So
    /// sorting an unmapped column descending sends the old sort field with the new direction.
    /// </summary>
    private async Task OnLessonPlanSortAsync(Allevik.Scoms.Shared.Components.Grid.ScomsGridView<CYRODEX.Shared.Dtos.Students.Academic.DtoForTerminalLessonPlan>.GridSort gridSort)
    {
        GridSort.SortingMode = gridSort.SortingMode;
        GridSort.Field = gridSort.Field;
        TerminalLessonPlanFilter.SortBy = gridSort.Field switch
        {
            nameof(CYRODEX.Shared.Dtos.Students.Academic.DtoForTerminalLessonPlan.ClassName) => CYRODEX.Shared.Dtos.Students.Academic.TerminalLessonPlanSortBy.ClassName,
            nameof(CYRODEX.Shared.Dtos.Students.Academic.DtoForTerminalLessonPlan.SectionName) =>  CYRODEX.Shared.Dtos.Students.Academic.TerminalLessonPlanSortBy.SectionName,
            nameof(CYRODEX.Shared.Dtos.Students.Academic.DtoForTerminalLessonPlan.GroupName) =>  CYRODEX.Shared.Dtos.Students.Academic.TerminalLessonPlanSortBy.GroupName,
            nameof(CYRODEX.Shared.Dtos.Students.Academic.DtoForTerminalLessonPlan.SubjectName) => CYRODEX.Shared.Dtos.Students.Academic.TerminalLessonPlanSortBy.SubjectName,
            nameof(CYRODEX.Shared.Dtos.Students.Academic.DtoForTerminalLessonPlan.TeacherName) => CYRODEX.Shared.Dtos.Students.Academic.TerminalLessonPlanSortBy.TeacherName,
            nameof(CYRODEX.Shared.Dtos.Students.Academic.DtoForTerminalLessonPlan.ExamTypeName) => CYRODEX.Shared.Dtos.Students.Academic.TerminalLessonPlanSortBy.ExamTypeName,
            nameof(CYRODEX.Shared.Dtos.Students.Academic.DtoForTerminalLessonPlan.Lesson) => CYRODEX.Shared.Dtos.Students.Academic.TerminalLessonPlanSortBy.Lesson,
            nameof(CYRODEX.Shared.Dtos.Students.Academic.DtoForTerminalLessonPlan.ProjectWork) => CYRODEX.Shared.Dtos.Students.Academic.TerminalLessonPlanSortBy.ProjectWork,
            nameof(CYRODEX.Shared.Dtos.Students.Academic.DtoForTerminalLessonPlan.Experiment) => CYRODEX.Shared.Dtos.Students.Academic.TerminalLessonPlanSortBy.Experiment,
            nameof(CYRODEX.Shared.Dtos.Students.Academic.DtoForTerminalLessonPlan.EstimatedPeriod) => CYRODEX.Shared.Dtos.Students.Academic.TerminalLessonPlanSortBy.EstimatedPeriod,
            _ =>TerminalLessonPlanFilter.SortBy
        };
        // Any mode other than Ascending or Descending, such as a cleared sort, maps to None.
        TerminalLessonPlanFilter.SortType = gridSort.SortingMode switch
        {
            Allevik.Scoms.Shared.Components.Grid.Enum.SortingMode.Ascending=>CYRODEX.Shared.Enum.SortType.Ascending,
            Allevik.Scoms.Shared.Components.Grid.Enum.SortingMode.Descending=>CYRODEX.Shared.Enum.SortType.Descending,
            _=>CYRODEX.Shared.Enum.SortType.None
        };
        // Runs only after SortBy and SortType are both set, so the reload uses the new pair
        // together.
        await RefreshLessonPlansAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Errors are caught and shown as a toast, and the DTO is still returned. After a failure,
    /// Data, Columns or FileName may be unset.
    /// </summary>
    private async Task<Allevik.Scoms.Shared.Interface.ExportDto<CYRODEX.Shared.Dtos.Students.Academic.DtoForTerminalLessonPlan>> PrepareExportDataAsync()
    {
        ExportDto = new Allevik.Scoms.Shared.Interface.ExportDto<CYRODEX.Shared.Dtos.Students.Academic.DtoForTerminalLessonPlan>();
        
        try
        {
            // Turned off in finally, so it clears whether or not the fetch succeeds.
            ShowExportSpinner = true;
            // Keeps the page the grid is showing, so it can be restored after the full list has
            // been read.
            var pageRows = TerminalLessonPlans;
            // TotalCount is read from the first row. With 230 total and 25 rows loaded, 230 > 25
            // and the full set is fetched. A null or empty list gives a null comparison, which is
            // false, so nothing is fetched and the loaded rows are exported.
            if (TerminalLessonPlans?.FirstOrDefault()?.TotalCount > TerminalLessonPlans?.Count())
            {
                // Asks for one page as large as the whole result set, so a total of 230 gives
                // PageSize 230 and PageNumber 1. These values go on a copy of the filter, so the
                // grid's page size and page stay as they were for later reloads.
                var exportFilter = new CYRODEX.Shared.Dtos.Students.Academic.TerminalLessonPlanFilter
                {
                    OfficeId = TerminalLessonPlanFilter.OfficeId,
                    TeacherId = TerminalLessonPlanFilter.TeacherId,
                    ClassId = TerminalLessonPlanFilter.ClassId,
                    SectionId = TerminalLessonPlanFilter.SectionId,
                    GroupId = TerminalLessonPlanFilter.GroupId,
                    ExamTypeId = TerminalLessonPlanFilter.ExamTypeId,
                    SubjectId = TerminalLessonPlanFilter.SubjectId,
                    GlobalSearch = TerminalLessonPlanFilter.GlobalSearch,
                    SortBy = TerminalLessonPlanFilter.SortBy,
                    SortType = TerminalLessonPlanFilter.SortType,
                    PageSize=TerminalLessonPlans?.FirstOrDefault()?.TotalCount??0,
                    PageNumber = 1
                };
                // Overwrites the bound list with every row, temporarily.
                TerminalLessonPlans =await LessonPlanClient.GetTerminalLessonPlansAsync(exportFilter).ConfigureAwait(false);
                // The grid takes the whole list only when it renders, so it renders before its
                // rows are read below.
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
            // Reading the grid's sorted source makes the export follow the grid's current order.
            // It is null if the grid view reference is not set.
            ExportDto.Data = TerminalLessonPlansGridView?.SortedDataSource?.ToList();
            // The grid gets back the page it showed; the render in finally draws it again.
            TerminalLessonPlans = pageRows;
            // Columns also come from the grid, so the export matches what the grid defines.
            ExportDto.Columns = TerminalLessonPlansGridView?.GetExportColumns();
            ExportDto.FileName = "Terminal_Lesson_Plans";
            ExportDto.Note = "Terminal Lesson Plans Report";
        }
        catch (Exception e)
        {
            // Only the message is shown and the exception is not rethrown, so callers cannot tell
            // that the export failed.
            ToastService.ShowError(e.Message);
        }
        finally
        {
            ShowExportSpinner = false;
            // Hides the spinner and redraws the grid after success or failure.
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
        return ExportDto;
    }
    
}
