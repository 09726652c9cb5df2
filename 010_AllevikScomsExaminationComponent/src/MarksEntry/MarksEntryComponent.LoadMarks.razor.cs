/*
 * Fetches marks for the selected class, section, exam, subject, year and office, then orders and
 * shows them, reporting failures as toasts.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared.Helper;
using System.Net.Http;

namespace Allevik.Scoms.Examination.Components.MarksEntry
{
    public partial class MarksEntryComponent : ComponentBase
    {
        private async Task LoadStudentsWithMarksEntryAsync()
        {
            try
            {
                ShowDetailsSpinner = true;
                // Cleared first so a failed fetch leaves an empty list, not the previous
                // selection's rows.
                StudentsMarks = [];
                StudentMarkEntry = await MarkProcessingClient.GetMarksAsync(ClassId, SectionId, ExamTypeId, SubjectId, YearId, OfficeId,IsOptional, MarksFromEvaluation).ConfigureAwait(false);
                // Roll number then student id gives a fixed base order; a null entry makes the
                // list null.
                StudentsMarks = StudentMarkEntry?.StudentsMarks.OrderBy(x => x.RollNo).ThenBy(x => x.StudentId).ToList();
                MarksSortTypeChanged(MarksSortType);
                // InvokeAsync is used because ConfigureAwait(false) may resume off the renderer's
                // context.
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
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
                ShowDetailsSpinner = false;
            }
        }
    }
}
