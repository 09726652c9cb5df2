/*
 * Runs mark reprocessing, builds publish and issue selections, checks GPA filter input, handles
 * the notification dialog, and produces PDF and Excel exports for the result view. Whole-section
 * reprocessing is one call in MarksReprocessingAsync. Single-student reprocessing takes two steps:
 * ReprocessStudentMarks builds IndividualMarkProcessing and opens a confirmation, then
 * SubmitIndividualMarkProcessingAsync checks the setup, the role and the publish date, and
 * requires an existing section-level processing record before it calls the client. Both exports
 * share PrepareEvaluationDashExportData, whose row shape follows its column list.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using NepDate;
using Newtonsoft.Json;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Microsoft.JSInterop;
using CYRODEX.UI.Components.Interface;

namespace Allevik.Scoms.Examination.Components.EvaluationReports
{
    public partial class ResultComponent : ComponentBase
    {
        #region Filter Component

        #region Mark Reprocessing

        /// <summary>
        /// The int ids are narrowed to short in the request, so callers must pass values within
        /// short range.
        /// </summary>
        private async Task MarksReprocessingAsync(Guid requestId, int classId, int examTypeId, 
            int sectionId, short aYearId)
        {
            try
            {
                // The spinner is raised before any work starts, and the finally block clears it on
                // every path, including the early return after a failed response.
                ShowReprocessingSpinner = true;
                // If AuthResponse, EmployeeInfo or StaffId is null, the cast to short throws, and
                // the general catch below shows that as an error toast.
                var markProcessing = new DtoForMarkProcessing
                {
                    RequestId = requestId,
                    OfficeId = OfficeId,
                    ClassId = (short)classId,  
                    ExamTypeId = (short)examTypeId,
                    SectionId = (short)sectionId,
                    AyearId = aYearId,
                    AttendanceDerived = AttendanceDerived,
                    PassedBy = PassedBy,
                    UserId = (short)AuthResponse?.EmployeeInfo?.StaffId!
                };
                
                var response = await MarkProcessingClient.MarkProcessingAsync(markProcessing).ConfigureAwait(false);
                // A failed response shows its message and returns before the notification refresh,
                // so the list only reloads after a success.
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message, true);
                    return;
                }
                
                ToastService.ShowSuccess(response.Message);
                await RefreshMarkProcessingNotificationsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException httpEx)
            {
                // The HTTP-specific catch comes before the general one, so network failures go
                // through the shared helper instead of a raw message toast.
                HandleException.HttpRequestException(httpEx, ToastService);
            }
            catch(Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                ShowReprocessingSpinner = false;
            }
        }

        #endregion
        
        #endregion
        
        #region UI Component

        private async Task OpenMarkProcessingNotificationDialogAsync()
        {
            try
            {
                // The dialog and its spinner are shown before the load starts, so the dialog
                // appears while notifications are still loading.
                ShowMarkProcessingNotificationDialog = true;
                ShowMarkProcessingNotificationSpinner = true;
                await RefreshMarkProcessingNotificationsAsync().ConfigureAwait(false);
                // Counts only requests whose status is Processed, for example 5 records with 3
                // processed gives 3, and a null list gives 0; if the refresh throws, the count is
                // left unchanged.
                MarkProcessingCompletedCount = MarkProcessings?.Count(x => 
                    x.RequestStatus == RequestStatus.Processed) ?? 0;
            }
            catch (HttpRequestException httpEx)
            {
                HandleException.HttpRequestException(httpEx, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                ShowMarkProcessingNotificationSpinner = false;
            }
        }

        private void ReprocessStudentMarks(DtoForEvaluationDash evaluation)
        {
            // The request takes the current filter values and only the StudentId from the clicked
            // row; nothing is sent until the user confirms.
            IndividualMarkProcessing = new DtoForMarkProcessing
            {
                OfficeId = OfficeId,
                ClassId = ClassId,
                ExamTypeId = ExamTypeId,
                SectionId = SectionId,
                AyearId = YearId,
                AttendanceDerived =  AttendanceDerived,
                PassedBy =  PassedBy,
                UserId =  (short)AuthResponse?.EmployeeInfo?.StaffId!,
                StudentId = evaluation.StudentId
            };
            OpenIndividualMarkProcessingConfirmation();
        }

        private void OpenIndividualMarkProcessingConfirmation()
        {
            // Resets the primary button text and enabled state, which a previous submission may
            // have left changed.
            ShowIndividualMarkProcessingConfirmation = true;
            IndividualMarkProcessingConfirmationPrimaryBtnText = "Yes";
            DisableIndividualMarkProcessingConfirmationPrimaryBtn = false;
        }

        private async Task SubmitIndividualMarkProcessingAsync(bool status)
        {
            // A false status means the user declined, so the dialog closes without any server
            // call.
            if (!status)
            {
                ShowIndividualMarkProcessingConfirmation = false;
                return;
            }
            try
            {
                // The button is disabled while the call runs so it cannot be submitted twice; the
                // finally block restores it on every exit.
                IndividualMarkProcessingConfirmationPrimaryBtnText = "Processing...";
                DisableIndividualMarkProcessingConfirmationPrimaryBtn = true;
                var validated = await ValidateExaminationSetupAsync().ConfigureAwait(false);
                // When validation fails the method returns silently and the confirmation stays
                // open.
                if (!validated) return;
                // Users holding neither admin role are blocked once the published date is earlier
                // than today, while either admin role proceeds regardless; with no
                // ExaminationSetup the date check is skipped, and a null Roles throws into the
                // general catch.
                if (!Roles!.Contains("Orgn Admin") 
                    && !Roles.Contains("School Admin") 
                    && (ExaminationSetup != null
                        && NepaliDate.Parse(ExaminationSetup.PublishedDate) < NepaliDate.Now))
                {
                    ToastService.ShowError("Result has been already published. So mark processing cannot be proceed.", true);
                    return;
                }
                // Individual processing needs a prior section-level record for the same class,
                // section, exam type and year, and its IsCh value is copied into the request.
                var processedMark = MarkProcessings?.FirstOrDefault(x => 
                    x.ClassId == ClassId
                    && x.SectionId == SectionId
                    && x.ExamTypeId == ExamTypeId
                    && x.AyearId == YearId
                );
                // This is null both when no record matches and when MarkProcessings itself is
                // null.
                if (processedMark == null)
                {
                    ToastService.ShowError($"Mark processing is not yet done for the class: {ClassName}, " +
                                           $"section: {SectionName}, exam type: {ExamTypeName} and year: {Year}. " +
                                           $"Please process the marks first.", true);
                    return;
                }
                
                // UserId is read again at submit time, and the request is flagged as coming from
                // the UI.
                IndividualMarkProcessing!.UserId = (short)AuthResponse?.EmployeeInfo?.StaffId!;
                IndividualMarkProcessing.IsUiRequest = true;
                IndividualMarkProcessing.IsCh = processedMark.IsCh;
                
                var response = await MarkProcessingClient.MarkProcessIndividualStudentAsync(IndividualMarkProcessing).ConfigureAwait(false);
                
                // The dialog closes only after the server call returns, so an exception thrown
                // earlier leaves it open.
                ShowIndividualMarkProcessingConfirmation = false;
                if(!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message, true);
                    return;
                }
                
                ToastService.ShowSuccess(response.Message);
                // The notification refresh and the grade sheet reload run concurrently, and an
                // exception from either reaches the catch blocks below.
                var tasks = new List<Task>
                {
                    RefreshMarkProcessingNotificationsAsync(),
                    LoadGradeSheetsAsync()
                };
                await Task.WhenAll(tasks).ConfigureAwait(false);
            }
            catch (HttpRequestException httpEx)
            {
                HandleException.HttpRequestException(httpEx, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                IndividualMarkProcessingConfirmationPrimaryBtnText = "Yes";
                DisableIndividualMarkProcessingConfirmationPrimaryBtn = false;
            }
        }
        
        #region Search Filter

        private async Task OnFromGpaInput(decimal value, FilterType filterType)
        {
            // The 4.0 cap does not apply to the tabulation GPA filter; for any other filter, 4.5
            // shows an error and resets FromGpa to 0.
            if (value > 4m && filterType != FilterType.TabulationGpa)
            {
                ToastService.ShowError("Gpa cannot be greater than 4", true);
                await Task.Delay(10).ConfigureAwait(false);
                EvaluationFilter.GpaFilter.FromGpa = 0;
                return;
            }

            EvaluationFilter.GpaFilter.FromGpa = value;
        }
        
        private async Task OnToGpaInput(decimal value)
        {
            // Unlike the lower bound, the upper bound has no filter-type exemption, so any value
            // above 4 resets ToGpa to 0.
            if (value > 4m)
            {
                ToastService.ShowError("Gpa cannot be greater than 4", true);
                await Task.Delay(10).ConfigureAwait(false);
                EvaluationFilter.GpaFilter.ToGpa = 0;
                return;
            }

            EvaluationFilter.GpaFilter.ToGpa = value;
        }
        
        #endregion

        #region Publish & Issue Logic

        private void AllPublishedCheckChanged(bool isChecked)
        {
            IsAllPublished = isChecked;
            // Both lists are cleared first, so unchecking empties the selection and re-checking
            // never duplicates ids.
            MasterIdsForPublish.Clear();
            StudentIdsForPublish.Clear();
            if (!isChecked) return;
            // Only unpublished rows are selected, and both lists use the same filter in the same
            // order, so their entries line up; for example, 10 rows with 4 published gives 6
            // entries in each.
            MasterIdsForPublish.AddRange(
                EvaluationDashs
                    .Where(x => !x.IsPublished)
                    .Select(x => x.MasterId)
            );
            StudentIdsForPublish.AddRange(
                EvaluationDashs
                    .Where(x => !x.IsPublished)
                    .Select(x => x.StudentId)
            );
        }

        private void AllIssuedCheckChanged(bool isChecked)
        {
            IsAllIssued = isChecked;
            // Issuing tracks only master ids, taken from rows not yet issued.
            MasterIdsForIssue.Clear();
            if (!isChecked) return;
            MasterIdsForIssue.AddRange(
                EvaluationDashs
                    .Where(x => !x.IsIssued)
                    .Select(x => x.MasterId)
            );
        }

        #endregion

        #region Notification Dialog

        private async Task OnNotificationExamTypeChangedAsync(short examTypeId)
        {
            // The chosen exam type is stored before the refresh runs.
            ExamTypeIdForNotificationFilter = examTypeId;
            await RefreshMarkProcessingNotificationsAsync().ConfigureAwait(false);
        }

        private async Task OnNotificationPanelCloseAsync(bool arg)
        {
            // Closing the panel reloads grade sheets so the grid reflects any processing finished
            // meanwhile; the argument is not used.
            ShowMarkProcessingNotificationDialog = false;
            await LoadGradeSheetsAsync().ConfigureAwait(false);
        }

        #endregion

        #region Pdf & Excel Exports

        private async Task OpenMarksLedgerPdfConfirmationAsync()
        {
            // Without the ledger view, the dashboard PDF is exported directly and no confirmation
            // is shown.
            if (!ShowMarkLedger)
            {
                await ExportEvaluationDashToPdfAsync().ConfigureAwait(false);
                return;
            }
            ShowPdfConfirmation = true;
            // The confirmation opens with the blank-marks option set by default.
            IsBlankMarksPdf = true;
        }
        
        private async Task ExportMarksLedgerAsync(bool status)
        {
            if (!status)
            {
                // Declining just closes the confirmation without generating anything.
                ShowPdfConfirmation = false;
                return;
            }

            ShowPdfConfirmation = false;
            
            // The PDF is built by the JavaScript function marksLedgerPdf, which receives the flag
            // inverted from IsBlankMarksPdf and gets "All Sections" when SectionId is 0 or below;
            // it returns a URL that goes to the previewer.
            string pdfUrl = await JSRuntime.InvokeAsync<string>(
                "marksLedgerPdf", [
                    MarkLedgersWrapper?.Data, 
                    ClassSubjects, 
                    !IsBlankMarksPdf,
                    ResultLedgerType == ResultLedgerType.Everest,
                    OfficeDetail?.Name,
                    OfficeDetail?.Address,
                    OfficeDetail?.PhoneNo,
                    ClassName,
                    ExamTypeName,
                    SectionId > 0 ? SectionName: "All Sections"
                ]
            ).ConfigureAwait(false);
            Previewer.OpenPreviewer(pdfUrl, "Marks Ledger");
        }
        
        private async Task ExportEvaluationDashToPdfAsync()
        {

            // The PDF and Excel exports share the same prepared columns and rows; only the Excel
            // export passes a file name.
            var (columns, data) = PrepareEvaluationDashExportData();
            await ExportService.ExportToPdfAsync(
                columns,
                data
            ).ConfigureAwait(false);
        }
        
        private async Task ExportEvaluationDashToExcelAsync()
        {
            var (columns, data) = PrepareEvaluationDashExportData();
            await ExportService.ExportToExcelAsync(
                columns,
                data,
                GetFileName()
            ).ConfigureAwait(false);
        }

        #endregion
        
        #region Filter Properties
        
        private void OnExamTypeChanged(IEnumerable<short> examIds)
        {
            // Only stores the selection; nothing reloads here.
            ExamTypeIds = examIds;
        }

        #endregion
        
        #endregion
        
        #region Helpers
        
        private (List<string> columns, List<object> data) PrepareEvaluationDashExportData()
        {
            // There are 19 headers matching the 19 projected properties position for position, so
            // adding or moving a column means changing the projection at the same index.
            var columns = new List<string>
            {
                "Student Name", 
                "Class", 
                "Section", 
                "Mobile No", 
                "Roll No", 
                "Parent's Name", 
                "Total Marks",
                "Percentage",
                "Gpa",
                "Result",
                "Fail No",
                "R. Class",
                "R. Sec",
                "S. Days",
                "P. Days",
                "Published",
                "Issued",
                "Due Amt",
                "Thres. Amt"
            };

            // Rows come from the grid's sorted source, so exports follow the order currently
            // shown; if the grid or its source is null, data is null and the null-forgiving
            // operator on return only silences the warning.
            var data = GradeSheetGridView?.SortedDataSource?
                .Select(x => new
                {
                    x.StudentName,
                    x.ClassName,
                    x.SectionName,
                    x.MobileNo,
                    x.RollNo,
                    x.ParentName,
                    x.TotalMarks,
                    x.Percentage,
                    x.AGpa,
                    x.Result,
                    x.FailNo,
                    x.RankClass,
                    x.RankSec,
                    x.SchoolDays,
                    x.PresentDays,
                    Published = x.IsPublished ? "Published" : "Not published",
                    Issued = x.IsIssued ? "Issued" : "Not issued",
                    x.DueAmount,
                    x.ThresholdAmount,
                })
                .ToList<object>();

            return (columns, data)!;
        }
        
        #endregion
    }
}
