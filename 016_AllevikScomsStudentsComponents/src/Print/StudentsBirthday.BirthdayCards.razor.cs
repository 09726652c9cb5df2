/*
 * Builds printable birthday cards for one student or a list of students. Each student record
 * becomes a BirthdayDto with a combined name, a Gregorian date of birth, a full photo URL and
 * today's Nepali date as the issue date. The office's default birthday-card template and these
 * DTOs go to a browser-side script, which returns PDF data that opens in the previewer. Any
 * failure becomes a toast, and the PDF spinner flag is reset on every path.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using NepDate;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Persona;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using System.Net.Http;
using Microsoft.JSInterop;
using CYRODEX.UI.Components.Interface;

namespace Allevik.Scoms.Students.Components.Print
{
    public partial class StudentsBirthday : ComponentBase
    {
        /// <summary>
        /// Puts the single student into a one-item list so that per-student printing uses the same
        /// PDF path as bulk printing.
        /// </summary>
        private async Task GenerateBirthdayCardAsync(DtoForStudentInfo studentInfo)
        {
            List<DtoForStudentInfo> studentInfos = new() { studentInfo };
            await ExportBirthdayCardsToPdfAsync(studentInfos).ConfigureAwait(false);
           
        }

        private async Task ExportBirthdayCardsToPdfAsync(List<DtoForStudentInfo> studentInfo)
        {
            try
            {
                ShowPdfSpinner = true;
                // Loads the office's default template of the BirthdayCard type; its
                // ReceiptTemplate and TemplateMaster parts both go to the script below.
                var templateResp = await TemplateClient.GetDefaultTemplateAsync(ScomsConfig.OfficeId, CYRODEX.Shared.Enum.TemplateType.BirthdayCard).ConfigureAwait(false);
                // The check stops only when ReceiptTemplate exists and is empty. If the response
                // or ReceiptTemplate is null, the comparison gives false and generation continues.
                if (templateResp?.ReceiptTemplate?.Any() == false)
                {
                    ToastService.ShowError("Birthday card template is missing, please design the birthday card template first, or contact with service provider.");
                    return;
                }
                else
                {
                    List<BirthdayDto>? listData = new List<BirthdayDto>();

                    foreach (var item in studentInfo)
                    {
                        // String concatenation treats a null first or last name as empty, so "Ram"
                        // with a null last name becomes "Ram " with a trailing space. Dob is kept
                        // as the Nepali date string and also converted to its Gregorian date as
                        // yyyy/MM/dd. A blank Dob or Photo gives an empty value instead of a parse
                        // or URL.
                        BirthdayDto dto = new()
                        {
                            StudentId = item.StudentId,
                            StudentName = item.FirstName + " " + item.LastName,
                            ClassName = item.ClassName,
                            SectionName = item.SectionName,
                            RollNo = item.RollNo,
                            Dob = item.Dob,
                            DobAd = string.IsNullOrWhiteSpace(item.Dob) ? string.Empty : NepaliDate.Parse(item.Dob).EnglishDate.ToString("yyyy/MM/dd"),
                            ProfilePicture = string.IsNullOrWhiteSpace(item.Photo) ? string.Empty : ScomsConfig.StudentProfilePictureBaseUrl + item.Photo,
                            IssuedDate = NepaliDate.Now.ToString(),
                        };
                        listData.Add(dto);
                    }

                    // The script receives the card data, the template master and the receipt
                    // template, and its string result is handed straight to the previewer.
                    var pdfData = await JsRuntime.InvokeAsync<string>("generateBirthdayCardPdf", listData, templateResp?.TemplateMaster, templateResp?.ReceiptTemplate);
                    Previewer.OpenPreviewer(pdfData, "Birthday Card");
                }
            }
            catch (JSException)
            {
                ToastService.ShowError("Error while generating birthday card, please try again.");
            }
            catch (HttpRequestException ex)
            {
                ToastService.ShowError(ex.Message);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowPdfSpinner = false;
                // Asks for a re-render through the component's dispatcher so the spinner
                // disappears even if the awaits above resumed on another context.
                InvokeAsync(StateHasChanged);
            }

        }
    }
}
