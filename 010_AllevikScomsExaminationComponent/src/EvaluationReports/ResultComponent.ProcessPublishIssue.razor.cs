/*
 * Drives the action side of a grade sheet report page: mark processing, the evaluation filter,
 * selecting rows to publish or issue, the subject marks dialog, Excel export, the mark ledger
 * toggle and refreshing mark processing requests. Each confirmation handler takes a bool from its
 * dialog: false only closes the dialog, while true locks its button, calls a client, shows a
 * toast, reloads via LoadGradeSheetsAsync on success and restores the button in finally. The
 * target is identified by the shared ClassId, SectionId, ExamTypeId, YearId and OfficeId values.
 * Checkbox handlers fill the selection lists that the publish and issue handlers send.
 * RefreshMarkProcessingNotificationsAsync fills MarkProcessings, PassedBy and AttendanceDerived,
 * which MarkDerivationAsync reads.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Shared.Dtos;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Examination;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.Examinations;
using NepDate;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;
using System.Net.Http.Json;
using System.Text.Json;

namespace Allevik.Scoms.Examination.Components.EvaluationReports
{
    public partial class ResultComponent : ComponentBase
    {
        private async Task MarkDerivationAsync(bool status)
        {
            // A false status means the user cancelled, so the dialog closes and no button state is
            // touched.
            if (!status)
            {
                ShowMarkProcessingConfirmationDialog = false;
                return;
            }

            try
            {
                // Both the page button and the dialog button are locked here; every early return
                // below still passes through finally, which unlocks them.
                DisableMarkDerivationBtn = true;
                MarkDerivationBtnText = "Processing...";
                DisableMarkProcessingConfirmationDialogPrimaryBtn = true;
                MarkProcessingConfirmationDialogPrimaryBtnText = "Processing...";

                var isValid = await ValidateExaminationSetupAsync().ConfigureAwait(false);
                // When validation fails the method returns without closing the dialog, so the user
                // stays on it.
                if (!isValid)
                    return;

                // A null ExaminationSetup skips this check. Otherwise a published date earlier
                // than the current Nepali date blocks processing, because results are already out.
                if (ExaminationSetup is not null && NepaliDate.Parse(ExaminationSetup.PublishedDate) < NepaliDate.Now)
                {
                    ToastService.ShowError($"Result has been already published. So mark processing cannot be proceed.");
                    return;
                }

                // Looks for a request on the exact class, section, exam type and year; only a
                // Processing or Pending one blocks a resubmit, so finished or failed requests can
                // be processed again.
                var processedMark = MarkProcessings?.FirstOrDefault(x => x.ClassId == ClassId && x.SectionId == SectionId && x.ExamTypeId == ExamTypeId && x.AyearId == YearId);
                if (processedMark is not null && processedMark.RequestStatus is RequestStatus.Processing or RequestStatus.Pending)
                {
                    ToastService.ShowError($"Mark processing is already submitted for this class, section, exam type and year.");
                    return;
                }

                // Unlike the check above, this one is office-wide for the year: any notification
                // still InProgress blocks a new request, whatever its class, and the dialog is
                // also closed.
                var markProcessingList=await MarkProcessingClient.GetMarkSheetProcessNotifications(YearId, OfficeId).ConfigureAwait(false);
               if(markProcessingList?.Any(x=>x.Status == ProcessingStatus.InProgress) == true)
                {

                    ShowMarkProcessingConfirmationDialog = false;
                    ToastService.ShowWarning($"Mark processing is already in progress, please wait until it completes.");
                    return;
                }

                // PassedBy and AttendanceDerived come from
                // RefreshMarkProcessingNotificationsAsync, which copies them from the latest
                // matching request, or false when there is none.
                var markProcessing = new DtoForMarkProcessing
                {
                    OfficeId = OfficeId,
                    ClassId = ClassId,
                    ExamTypeId = ExamTypeId,
                    SectionId = SectionId,
                    AyearId = YearId,
                    AttendanceDerived = AttendanceDerived,
                    PassedBy = PassedBy,
                    UserId = (short)AuthResponse?.EmployeeInfo?.StaffId,

                };

              var  response = await MarkProcessingClient.MarkProcessingAsync(markProcessing).ConfigureAwait(false);
                if (response.IsSuccess)
                {
                    ToastService.ShowSuccess(response.Message);
                    ShowMarkProcessingConfirmationDialog = false;
                    // The button shows "Refreshing..." while grade sheets reload; finally sets it
                    // back to "Process" after the reload ends.
                    MarkDerivationBtnText = "Refreshing...";
                    await LoadGradeSheetsAsync().ConfigureAwait(false);

                    return;
                }

                ToastService.ShowError(response.Message);
                // The count carries over between calls, so with three earlier failures the fourth
                // and every later one open the support ticket dialog.
                FailedMarkProcessingCount++;
                if(FailedMarkProcessingCount > 3)
                {
                    ShowSupportTicketConfirmationDialog = true;
                }
                return;
            }
            catch (HttpRequestException ex)
            {
                // Transport failures go to the shared handler; any other exception shows its
                // message. In both cases the dialog stays open.
                Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                DisableMarkDerivationBtn = false;
                MarkDerivationBtnText = "Process";
                DisableMarkProcessingConfirmationDialogPrimaryBtn = false;
                MarkProcessingConfirmationDialogPrimaryBtnText = "Yes";
            }
        }
        private async Task GoToStudentProfileAsync(int studentId)
        {
            // The id is stored under a fixed key before navigating, so the value is already in the
            // container by the time the profile page is requested.
            await ContainerService.SetValueAsync("studentId", studentId.ToString()).ConfigureAwait(false);
            NavigationManager.NavigateTo(MenuService.GetApplicationAndMainMenuUrl("students", "studentProfile"));
        }
        private async Task GoToParentProfileAsync(int parentId)
        {
            // Same pattern as the student profile, using the "parentId" key and the parent profile
            // menu entry.
            await ContainerService.SetValueAsync("parentId", parentId.ToString()).ConfigureAwait(false);
            NavigationManager.NavigateTo(MenuService.GetApplicationAndMainMenuUrl("students", "parentProfile"));
        }
        private void OpenFilterBlade()
        {
            // The button text and enabled state are reset on every open, so a blade closed
            // mid-search never reopens locked.
            ShowFilterBlade = true;
            FilterDialogPrimaryBtnText = "Search";
            DisableFilterDialogPrimaryBtn = false;
        }
        private async Task HandleFilterSubmitAsync(bool status)
        {
            if (!status)
            {
                ShowFilterBlade = false;
                return;
            }

            try
            {
                DisableFilterDialogPrimaryBtn = true;
                FilterDialogPrimaryBtnText = "Searching...";
                var response = await EvaluationService.StudentsEvaluationsFilterAsync(EvaluationFilter).ConfigureAwait(false);
                // A null response keeps the rows already shown and only warns; the blade closes
                // either way. On an exception it stays open so the search can be retried.
                if (response is null)
                {
                    ToastService.ShowError($"No record found.");
                }
                else
                {
                    EvaluationDashs = response;
                }
                ShowFilterBlade = false;
            }
            catch (HttpRequestException ex)
            {
                Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                DisableFilterDialogPrimaryBtn = false;
                FilterDialogPrimaryBtnText = "Search";
            }
        }
        private void OnClassChanged(short classId)
        {
            EvaluationFilter.ClassId = classId;
            // The old section belongs to the previous class, so it is reset to 0 and the section
            // list is narrowed to sections whose ClassID matches; a null AllSections leaves
            // FilteredSections null.
            EvaluationFilter.SectionId =(short)0;
            FilteredSections = AllSections?.Where(x => x.ClassID == classId).ToList();
        }
        private void OpenStudentTransactionComponent(int studentId, string studentName)
        {
            // StudentId is set before the dialog is shown so the transaction view opens with the
            // right student; a name X gives the title "X's Transactions".
            StudentId = studentId;
            ShowStudentTransactionDialog = true;
            StudentTransactionDialogTitle = $"{studentName}'s Transactions";
        }
        private void OnPublishCheckboxChanged(bool isChecked, DtoForEvaluationDash evaluationDash)
        {
            // The two lists are kept side by side: each check adds the row's master id and student
            // id, and each uncheck removes one entry of each, so they go into the publish request
            // together.
            if (isChecked)
            {
                MasterIdsForPublish.Add(evaluationDash.MasterId);
                StudentIdsForPublish.Add(evaluationDash.StudentId);
            }
            else
            {
                MasterIdsForPublish.Remove(evaluationDash.MasterId);
                StudentIdsForPublish.Remove(evaluationDash.StudentId);
            }
        }
        private async Task PublishResultAsync(bool status)
        {
            if (!status)
            {
                ShowPublishConfirmationDialog = false;
                return;
            }

            try
            {
                // Only the page button is locked here; the dialog stays open until a publish
                // succeeds.
                DisablePublishBtn = true;
                PublishBtnText = "Publishing...";

                // StaffId falls back to 0 when no employee info is present in the auth response.
                var resultPublish = new DtoForResultPublish
                {
                    OfficeId = OfficeId,
                    ClassId = ClassId,
                    ExamTypeId = ExamTypeId,
                    SectionId = SectionId,
                    YearId = YearId,
                    MasterIds = MasterIdsForPublish,
                    StudentIds = StudentIdsForPublish,
                    StaffId = AuthResponse?.EmployeeInfo?.StaffId??0,
                };

                //publish
                var response = await PublishedClient.PublishResultAsync(resultPublish).ConfigureAwait(false);
                if (response.IsSuccess)
                {
                    ToastService.ShowSuccess(response.Message);
                    // Both the master ids and the student ids are reset after a successful publish
                    // so they are not sent again with the next publish.
                    MasterIdsForPublish = new List<int>();
                    StudentIdsForPublish.Clear();
                    ShowPublishConfirmationDialog = false;
                    await LoadGradeSheetsAsync().ConfigureAwait(false);
                    return;
                }

                // On failure the selections are kept, so the user can retry without checking rows
                // again.
                ToastService.ShowError(response.Message);
            }
            catch (HttpRequestException ex)
            {
                Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                DisablePublishBtn = false;
                PublishBtnText = "Publish";
            }
        }
        private void OnIssueCheckboxChanged(bool isChecked, DtoForEvaluationDash evaluationDash)
        {
            // Issuing uses a single list of master ids; student ids are not tracked for it.
            if (isChecked)
                MasterIdsForIssue.Add(evaluationDash.MasterId);
            else
                MasterIdsForIssue.Remove(evaluationDash.MasterId);
        }
        private async Task IssueResultAsync(bool status)
        {
            if (!status)
            {
                ShowIssueConfirmationDialog = false;
                return;
            }

            try
            {
                // The button is locked before the checks, and the early return below still runs
                // finally.
                DisableIssueBtn = true;
                IssueBtnText = "Issuing...";

                DtoForGradeSheetIssue gradeSheetIssue = new()
                {
                    OfficeId = OfficeId,
                    ClassId = ClassId,
                    ExamTypeId = ExamTypeId,
                    SectionId = SectionId,
                    YearId = YearId,
                    MasterIds = MasterIdsForIssue,
                    StaffId = AuthResponse?.EmployeeInfo?.StaffId??0,
                };

                // A master id of zero or less marks a row with no published result. For example, a
                // selection of 12 and 0 shows the error and nothing is sent, while 12 and 15 go on
                // to the request.
                if (MasterIdsForIssue?.Any(x => x <= 0) == true)
                {
                    ToastService.ShowError("Unpublished result cannot be issued.");
                    return;
                }

                var response = await PublishedClient.GradeSheetIssueAsync(gradeSheetIssue).ConfigureAwait(false);
                if (response.IsSuccess)
                {
                    ToastService.ShowSuccess(response.Message);
                    // A fresh list replaces the selection so the next issue starts empty.
                    MasterIdsForIssue = new List<int>();
                    ShowIssueConfirmationDialog = false;
                    await LoadGradeSheetsAsync().ConfigureAwait(false);
                    return;
                }

                ToastService.ShowError(response.Message);
            }
            catch (HttpRequestException ex)
            {
                Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                DisableIssueBtn = false;
                IssueBtnText = "Issue";
            }
        }
        private void OnClassCheckBoxChanged()
        {
            // Each click flips the flag. Turning it on sets class and section to 0 so the filter
            // covers all classes. Turning it off restores the page's own class and section and
            // narrows sections before the section is set back.
            IsAllClass = !IsAllClass;
            if (IsAllClass)
            {
                EvaluationFilter.ClassId = 0;
                EvaluationFilter.SectionId = 0;
            }
            else
            {
                EvaluationFilter.ClassId = ClassId;
               
                FilteredSections = AllSections?.Where(x => x.ClassID == ClassId).ToList();
                EvaluationFilter.SectionId = SectionId;
            }
        }
        private async Task OpenSubjectMarksDialogAsync(DtoForEvaluationDash evaluationDash)
        {
            // ResultFilter is reset to All before loading, so the pass and fail filter from a
            // previous student does not carry over to the new list.
            ShowSubjectMarksDialog = true;
            MasterId = evaluationDash.MasterId;
            ResultFilter = ResultFilter.All;
            ShowSubjectMarksDialogTitle = $"{evaluationDash.StudentName}'s Subject Marks";
            await LoadSubjectMarksAsync().ConfigureAwait(false);
        }
        private async Task LoadSubjectMarksAsync()
        {
            try
            {
                ShowSubjectMarksDialogSpinner = true;

                // The request always asks for all results; pass and fail filtering is done in
                // memory by OnResultFilterChanged, so FilteredShortEvaluations starts as the full
                // list.
                ShortEvaluations = await EvaluationService.GetShortEvaluationAsync(MasterId, YearId, OfficeId, ExamTypeId, ResultFilter.All).ConfigureAwait(false);
                FilteredShortEvaluations = ShortEvaluations;
            }
            catch (HttpRequestException ex)
            {
                Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // The spinner clears whether the load succeeds or fails; on failure the previous
                // lists remain.
                ShowSubjectMarksDialogSpinner = false;
            }
        }
        private void OnResultFilterChanged(ResultFilter resultFilter)
        {
            ResultFilter = resultFilter;
            // Pass keeps rows whose Result is "P" and Fail keeps "F"; for example results P, F, P
            // give two rows under Pass. Any other filter value keeps the current filtered list,
            // and a null source gives null.
            FilteredShortEvaluations = ResultFilter switch
            {
                ResultFilter.All => ShortEvaluations,
                ResultFilter.Pass => ShortEvaluations?.Where(x => x.Result == "P")?.ToList(),
                ResultFilter.Fail => ShortEvaluations?.Where(x => x.Result == "F")?.ToList(),
                _ => FilteredShortEvaluations
            };
        }
        private async Task ExportEvaluationReportToExcelAsync()
        {
            // In ledger mode the ledger data, class subjects, a detail flag and the organisation
            // name and address go to a JavaScript export function. With Year Y and ClassName C the
            // file name is "MarkLedger_Y_C", without exam type or section.
            if (ShowMarkLedger)
            {
                 string fileName = $"MarkLedger_{Year}_{ClassName}";
                await JSRuntime.InvokeVoidAsync("exportMarkLedgerToExcel", MarkLedgersWrapper, ClassSubjects, ResultLedgerType == ResultLedgerType.Detail, AuthResponse?.TenantOfficesProfile?.OrgnName, AuthResponse?.TenantOfficesProfile?.Address, fileName)
                    .ConfigureAwait(false);
                return;
            }
            // Outside ledger mode the grade sheet grid is exported instead.
            await ExportEvaluationDashToExcelAsync().ConfigureAwait(false);
        }
        /// <summary>
        /// create file name
        /// </summary>
        /// <returns></returns>
        private string GetFileName()
        {
            // With ShowMarkLedger off, Year Y, ExamTypeName E and ClassName C this yields
            // "Evaluation_Report_Y_E_C"; a SectionId above 0 appends "_S" for section name S.
            string defaultFileName = ShowMarkLedger ? "Marks_Ledger" : "Evaluation_Report";
            defaultFileName += $"_{Year}_{ExamTypeName}_{ClassName}";
            if (SectionId > 0)
            {
                defaultFileName = $"{defaultFileName}_{SectionName}";
            }
            return defaultFileName;
        }
        private async Task OnDuesCheckboxChangedAsync(bool withDues)
        {
            // The flag is set before reloading so the reload can use it to decide whether dues are
            // shown in the grid.
            ShowDuesInGrid = withDues;
            await LoadGradeSheetsAsync().ConfigureAwait(false);
        }
        private async Task OnMarkLedgerRadioChangedAsync(bool showMarkLedger)
        {
            // ShowMarkLedger is set before the checks, so the view switches even when the exam
            // type warning returns early; finally clears the spinner on every path.
            ShowMarkLedgerSpinner = true;
            ShowMarkLedger = showMarkLedger;
            try
            {
                if (showMarkLedger)
                {
                    // The ledger can span several exam types, and at least one is required.
                    if (ExamTypeIds?.Any() != true)
                    {
                        ToastService.ShowWarning("Please select at least one exam type.");
                        return;
                    }

                    var bulkGradeSheetTask = EvaluationService.GetStudentEvaluationLedgerAsync(new DtoForMultipleExamLedgerRequest
                    {
                        ExamTypeIds = ExamTypeIds?.ToList(),
                        ClassId = ClassId,
                        SectionId = SectionId,
                        OfficeId = OfficeId,
                        YearId = (int)YearId
                    });
                    var classSubjectsTask = ClassSubjectService.ClassWiseSubjectAsync(ClassId, YearId, OfficeId);
                    // The ledger and the class subjects are fetched at the same time; after
                    // WhenAll both tasks have finished, so reading Result does not block.
                    await Task.WhenAll(bulkGradeSheetTask, classSubjectsTask).ConfigureAwait(false);
                    var bulkGradeSheetResponseMessage = (HttpResponseMessage)bulkGradeSheetTask.Result;
                    ClassSubjects = classSubjectsTask.Result;


                    // The body is read as a loose object and serialized back to a string so it can
                    // be compared with the empty shape and parsed in two steps.
                    var bulkGradeSheet = await bulkGradeSheetResponseMessage.Content.ReadFromJsonAsync<object>().ConfigureAwait(false);
                    var bulkJsonString = JsonSerializer.Serialize(bulkGradeSheet);

                    // This literal is the response for a single entry with no ResultData; in that
                    // case MarkLedgersWrapper keeps its previous value.
                    if (bulkJsonString != "[{\"ResultData\":null}]")
                    {
                        var bulkResultJsonList = JsonSerializer.Deserialize<List<BulkResultJsonObject>>(bulkJsonString);
                        var resultData = bulkResultJsonList?.FirstOrDefault()?.ResultData;
                        // ResultData holds the ledger as nested JSON, so it is deserialized a
                        // second time into the wrapper. Students whose Details are null or empty
                        // are then dropped from the ledger.
                        MarkLedgersWrapper = JsonSerializer.Deserialize<MarkLedgersWrapperDto>(resultData);
                        MarkLedgersWrapper.Data = MarkLedgersWrapper.Data.Where(x => x.Details?.Any() == true).ToList();
                    }
                    return;
                }

                // Switching back to the normal view reruns the component's initialization to
                // reload the grade sheet data.
                await OnInitializedAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowMarkLedgerSpinner = false;
            }
        }

        private async Task RefreshMarkProcessingNotificationsAsync()
        {
            try
            {
                ShowMarkProcessingNotificationSpinner = true;
                // Requests are filtered by the exam type chosen in the notification filter, not by
                // the page's ExamTypeId.
                var markProcessingNotifications = await MarkProcessingClient.MarkProcessingRequestsAsync(YearId, OfficeId, ExamTypeIdForNotificationFilter).ConfigureAwait(false);
                // Ordering newest first makes the FirstOrDefault lookup below pick the latest
                // request for the current selection.
                MarkProcessings = markProcessingNotifications.OrderByDescending(x => x.ProcessedDate).ToList();
                var processedMark = MarkProcessings?.FirstOrDefault(x => x.ClassId == ClassId && x.SectionId == SectionId && x.ExamTypeId == ExamTypeId && x.AyearId == YearId);
                // With no matching request both options fall back to false, and
                // MarkDerivationAsync sends these values.
                PassedBy = processedMark?.PassedBy ?? false;
                AttendanceDerived = processedMark?.AttendanceDerived ?? false;
            }
            catch (HttpRequestException ex)
            {
                Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowMarkProcessingNotificationSpinner = false;
            }
        }
    }
}
