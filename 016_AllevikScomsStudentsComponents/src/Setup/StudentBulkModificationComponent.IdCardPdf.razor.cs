/*
 * Builds student ID cards as one PDF from the students grid's rows, in their sorted order. For
 * each student it fills a card DTO, adds a QR code of the student's details and a barcode of the
 * unique identity, and converts the Nepali date of birth to an AD date. It then loads the office's
 * default student ID-card template and its details. It passes the cards and template to the
 * JavaScript function generateIDCardPdf and opens the returned URL in the previewer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.General;
using CYRODEX.Shared.Scoms;
using NepDate;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;
using CYRODEX.Shared.Enum;

namespace Allevik.Scoms.Students.Components.Setup
{
    public partial class StudentBulkModificationComponent : ComponentBase
    {
        private async Task ExportPdfAsync()
        {
            // The comparison with true stops the export for a null grid, a null data source and an
            // empty one alike.
            if (StudentsGrid?.SortedDataSource?.Any() != true)
            {
                ToastService.ShowError("No student found to generate ID card.");
                return;
            }

            // ToList copies the sorted rows into a new list, so the loop works on the rows as they
            // are at this moment.
            await ExportIdCardsToPdfAsync(StudentsGrid.SortedDataSource.ToList()).ConfigureAwait(false);
        }

        private async Task ExportIdCardsToPdfAsync(List<DtoForStudentInfoDisplayInDashboard> studentInfoes)
        {
            try
            {
                // ShowPdfSpinner is cleared in the finally block, which also runs after the early
                // returns for a missing template.
                ShowPdfSpinner = true;

                List<DtoForIdCard> ids = new List<DtoForIdCard>();

                foreach (var student in studentInfoes)
                {
                    // Joined names become a single space when both parts are null, and RollNo and
                    // StudentId fall back to 0 for a null student.
                    DtoForIdCard idCard = new()
                    {
                        BusStopName = student?.BusStopName,
                        FatherName = $"{student?.FatherFirstName} {student?.FatherLastName}",
                        ClassName = student?.ClassName,
                        MobileNo = student?.FatherMobileNo,
                        StudentMobileNo = student?.StudentMobileNo,
                        ProfilePicture = !string.IsNullOrWhiteSpace(student?.ProfilePicture) ? $"{ScomsConfig.StudentProfilePictureBaseUrl}{student?.ProfilePicture}" : "",
                        StudentName = $"{student?.FirstName} {student?.LastName}",
                        RollNo = student?.RollNo ?? 0,
                        SectionName = student?.SectionName,
                        StudentId = student?.StudentId ?? 0,
                        Dob = student?.Dob,
                        Address = student?.Address,
                        BloodGroup = student?.BloodGroup,
                        GroupName = student?.GroupType,
                        Faculty = student?.Faculty,
                        Program = student?.Program,
                        UserName = $"{AuthResponse?.EmployeeInfo?.FirstName} {AuthResponse?.EmployeeInfo?.LastName}"
                    };

                    // The QR payload has one "Label: value" line per field, and a missing value
                    // leaves only the label on its line.
                    idCard.QrCode = QrCodeService.GenerateQrCode(
                        $"Name: {student?.FirstName} {student?.LastName}\n" +
                        $"Roll No: {student?.RollNo}\n" +
                        $"Class: {student?.ClassName}\n" +
                        $"Section: {student?.SectionName}\n" +
                        $"Parent's Name: {student?.FatherFirstName} {student?.FatherLastName}\n" +
                        $"Mobile: {student?.FatherMobileNo}\n" +
                        $"Address: {student?.Address}\n" +
                        $"DOB: {student?.Dob}");

                    // Each barcode is awaited in turn, so the cards are built one at a time in
                    // grid order.
                    idCard.BarCode = await BarCodeService.GenerateBarCodeAsync(new Allevik.Scoms.Shared.Dtos.BarCode
                    {
                        Value = student?.UniqueIdentity,
                        DisplayValue = false
                    });

                    // Dob is read as a Nepali date. A blank or unparseable value gives an empty
                    // DobAd, and any other value gives its Gregorian date as yyyy/MM/dd.
                    idCard.DobAd = !string.IsNullOrWhiteSpace(idCard.Dob)
                        ? NepaliDate.TryParse(idCard.Dob, out NepaliDate nepaliDate) ? nepaliDate.EnglishDate.ToString("yyyy/MM/dd") : string.Empty
                        : string.Empty;

                    ids.Add(idCard);
                }

                List<TemplateMasterDto> templates = await TemplateClient.GetTemplateDesignListAsync(ScomsConfig.OfficeId).ConfigureAwait(false);
                // Only a template that has the student ID-card type and is marked default is used,
                // and the first such template wins.
                TemplateMasterDto template = templates.FirstOrDefault(x => x.TemplateType == (int)TemplateType.IdCardStudent && x.IsDefault);

                if (template?.MasterId == null)
                {
                    ToastService.ShowError("Id card template is missing, please design the id card template first, or contact with service provider.");
                    return;
                }

                List<TemplateDetailDto> templateDetails = await TemplateClient.GetTemplateDetailByMasterIdAsync(template.MasterId).ConfigureAwait(false);

                // An empty detail list stops the export with the same message as a missing
                // template.
                if (templateDetails?.Any() == false)
                {
                    ToastService.ShowError("Id card template is missing, please design the id card template first, or contact with service provider.");
                    return;
                }

                // The JavaScript function receives the cards, template and details and returns the
                // URL that the previewer opens.
                string pdfUrl = await JSRuntime.InvokeAsync<string>("generateIDCardPdf", ids, template, templateDetails);

                Previewer.OpenPreviewer(pdfUrl, "ID Card");
            }
            catch (HttpRequestException httpEx)
            {
                ToastService.ShowError(httpEx.Message);
            }
            catch (JSException)
            {
                ToastService.ShowError("Error while generating ID card, please try again.");
            }
            catch (Exception exception)
            {
                ToastService.ShowError(exception.Message);
            }
            finally
            {
                ShowPdfSpinner = false;
                // The awaits above use ConfigureAwait(false), so the re-render is sent through
                // InvokeAsync rather than called directly.
                InvokeAsync(StateHasChanged);
            }
        }
    }
}
