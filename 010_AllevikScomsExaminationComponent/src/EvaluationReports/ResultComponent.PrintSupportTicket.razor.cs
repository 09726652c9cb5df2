/*
 * Generates a grade-sheet PDF and files a support ticket about failed mark processing. PrintAsync
 * validates the examination setup, fetches the student evaluation, turns its nested JSON into a
 * ResultDto and fills per-student date, picture, year and user fields. It then loads the template
 * detail and passes the data, template master and detail to a JavaScript function whose returned
 * URL opens in the previewer. SendSupportTicketAsync takes the confirmation dialog's answer and
 * sets the dialog's button state around the create call. Both methods report failures through
 * toasts and reset their busy flags in finally blocks.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Client;
using CYRODEX.Shared.General;
using CYRODEX.Shared.Scoms;
using NepDate;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Helper;
using System.Text.Json;

namespace Allevik.Scoms.Examination.Components.EvaluationReports;
public partial class ResultComponent : ComponentBase
{

    private async Task PrintAsync(int masterId)
    {
        try
        {
            ShowPdfSpinner = true;
            var examValidationStatus = await ValidateExaminationSetupAsync().ConfigureAwait(false);

            if (examValidationStatus)
            {
                var examEvaluation = await EvaluationService.GetStudentEvaluationAsync(ExamTypeId, ClassId, SectionId, OfficeId, YearId, true, masterId).ConfigureAwait(false);

                var json = JsonSerializer.Serialize(examEvaluation);
                // Result is cleared first so that, when the response has no result data, a result
                // from an earlier print is not passed on to the PDF generator.
                Result = null;

                // The serialized form of a single entry with null ResultData marks an empty
                // response and is skipped; any other shape is parsed.
                if (json != "[{\"ResultData\":null}]")
                {
                    var resultObject = JsonSerializer.Deserialize<List<ResultJsonObject>>(json);
                    Result = JsonSerializer.Deserialize<ResultDto?>(resultObject?.FirstOrDefault()?.ResultData);
                    // Every student gets the same issue date, which falls back to today's Nepali
                    // date when the setup has no published date.
                    var issueDate = ExaminationSetup?.PublishedDate ?? NepaliDate.Now.ToString();

                    foreach (var data in Result?.Data)
                    {
                        // A non-blank Bikram Sambat birth date is converted to its Gregorian date
                        // in yyyy/MM/dd form; a blank one becomes an empty string.
                        data!.DobAd = string.IsNullOrWhiteSpace(data?.Dob) ? string.Empty : NepaliDate.Parse(data?.Dob).EnglishDate.ToString("yyyy/MM/dd");
                        data.ProfilePicture = string.IsNullOrWhiteSpace(data?.ProfilePicture) ? string.Empty : ScomsConfig.StudentProfilePictureBaseUrl + data?.ProfilePicture;
                        data.IssueDate = issueDate;
                        data.IssueDateAd = NepaliDate.Parse(issueDate).EnglishDate.ToString("yyyy/MM/dd");
                        // The first four characters are taken as the year, so a Gregorian value in
                        // yyyy/MM/dd form yields its yyyy part.
                        data.BsYear = data?.IssueDate?.Substring(0, 4);
                        data.AdYear = data?.IssueDateAd?.Substring(0, 4);
                        data.UserName = AuthResponse?.EmployeeInfo?.DisplayName;
                    }
                }


                var templateDetail = await TemplateDesignClient.GetTemplateDetailByMasterIdAsync(TemplateMaster.MasterId).ConfigureAwait(false);


                // This is true only for a non-null, empty list; a null detail does not stop the
                // print.
                if (templateDetail?.Any() == false)
                {
                    ToastService.ShowError("Grade sheet template is missing, please design the grade sheet template first, or contact with service provider.");
                    return;
                }

                Result?.Data?.ForEach(x =>
                {
                    // GPA is rounded to two decimals before it goes to the template, so 3.456 is
                    // printed as 3.46.
                    x.Gpa = Math.Round(x.Gpa, 2);
                });

                var url = await JSRuntime.InvokeAsync<string>("generateGradeSheetPdf", Result?.Data, TemplateMaster, templateDetail).ConfigureAwait(false);

                Previewer.OpenPreviewer(url, "Grade Sheet");
            }
        }
        catch (HttpRequestException e)
        {
            HandleException.HttpRequestException(e, ToastService);
        }
        catch (JSException ex)
        {
            // JavaScript failures get a fixed message rather than the exception text.
            ToastService.ShowError("Error occurred while generating pdf. Please try again.");
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // The spinner is cleared on every exit path, including a failed validation and the
            // missing-template return.
            ShowPdfSpinner = false;
        }
    }

    internal async Task SendSupportTicketAsync(bool status)
    {
        // A false answer means the dialog was cancelled, so it closes without creating a ticket.
        if (!status)
        {
            ShowSupportTicketConfirmationDialog = false;
            return;
        }

        try
        {
            // The primary button is disabled and relabelled while the request runs, then restored
            // in the finally block.
            DisableSupportTicketDialogPrimaryBtn = true;
            SupportTicketDialogPrimaryBtnText = "Creating...";

            // The description is HTML, with the class and section names looked up by the selected
            // IDs and the phone number taken from the user's office that matches
            // ScomsConfig.OfficeId.
            var data = new DtoForIssueReport()
            {
                IssueTitle = $"Issue on mark processing",
                IssueDescription = $"Mark processing failed for the following exam type: {ExamType?.ExamType} class: {Classes?.FirstOrDefault(x => x.ClassId == ClassId)?.ClassName} section: {AllSections?.FirstOrDefault(x => x.SectionID == SectionId)?.SectionName} and year: {DisplayYear}.<br> Please check the issue and resolve it as soon as possible." +
                $"<br><br><b>Additional Details:<b><br>TenantID: {AuthResponse?.OrgnId}<br>Client Name: {AuthResponse?.TenantOfficesProfile?.OrgnName}<br>UserID: {AuthResponse?.UserId}<br>User Name: {AuthResponse?.FirstName} {AuthResponse?.LastName}<br>User Phone: {AuthResponse?.TenantOfficesProfile?.UserOfficeDetails?.FirstOrDefault(x => x.OfficeId == ScomsConfig.OfficeId)?.PhoneNo}",

                IssuePriority = CYRODEX.Shared.Scoms.IssuePriority.High,
                IssueReporter = new()
                {
                    Id = AuthResponse?.UserId,
                    Name = $"{AuthResponse?.FirstName} {AuthResponse?.LastName}",
                    Email = AuthResponse?.EmailAddress
                },
                IssueCreatedDate = DateTime.UtcNow,
                LastUpdateBy = $"{AuthResponse?.FirstName} {AuthResponse?.LastName}",
                ReportTo = CYRODEX.Shared.Enum.IssueReportTo.Technical
            };

            var issueResponse = await IssueReportClient.CreateIssueAsync(data).ConfigureAwait(false);

            // On failure the dialog stays open, so the user can try again after reading the
            // message.
            if (!issueResponse.IsSuccess)
            {
                ToastService.ShowError(issueResponse.Message);
                return;
            }

            ToastService.ShowSuccess("Ticket has been created successfully");
            ShowSupportTicketConfirmationDialog = false;
        }
        catch (HttpRequestException e)
        {
            HandleException.HttpRequestException(e, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            DisableSupportTicketDialogPrimaryBtn = false;
            SupportTicketDialogPrimaryBtnText = "Create";
        }
    }
}
