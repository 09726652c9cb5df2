/*
 * Holds the bulk-modification component's display flags and student lists, removes stored profile
 * photos, and builds a bus card PDF for a list of students. For PDF generation, each student
 * becomes an ID card record with a QR code and a barcode. The office's default bus card template
 * and its design rows are then fetched. Cards, template and design go to the browser function
 * generateIDCardPdf, whose string result is opened in the previewer. ShowPdfSpinner stays set for
 * the whole run and is cleared however it ends.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.General;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;
using System.Text.Json;

namespace Allevik.Scoms.Students.Components.Setup;

public partial class StudentBulkModificationComponent : ComponentBase
{
    [Parameter] public bool ShowParentEditInActionColumn { get; set; } = true;
    [Parameter] public bool ShowClearButtonOnClassDropdown { get; set; } = true;
    [Parameter] public bool PrintReportInterface { get; set; } = true;
    public List<DtoForStudentInfoDisplayInDashboard> StudentInfoes { get; set; } = [];
    public List<DtoForStudentInfoDisplayInDashboard> FilteredStudentInfoes { get; set; } = [];
    public List<DtoForStudentDetail> StudentInfoesForUpdate { get; set; } = [];
    public StudentBoardNoFilter StudentBoardNoFilter { get; set; } = StudentBoardNoFilter.All;

    /// <summary>
    /// Does nothing for a null or empty picture name. The callback receives the name before the
    /// storage file is deleted, so it has already run even if the deletion then throws.
    /// </summary>
    public async Task RemoveExistingPhoto(DtoForStudentDetail student, EventCallback<string?> callback)
    {
        var existingPhoto = student.ProfilePicture;
        if (!string.IsNullOrEmpty(existingPhoto))
        {
            await callback.InvokeAsync(existingPhoto);
            await StorageClient.RemoveFileAsync(ScomsConfig.StudentProfilePictureBaseUrl + existingPhoto);
        }

    }

    /// <summary>
    /// Same as the overload above, but takes the stored file name directly instead of reading it
    /// from a student.
    /// </summary>
    public async Task RemoveExistingPhoto(string existingPhoto, EventCallback<string?> callback)
    {
        if (!string.IsNullOrEmpty(existingPhoto))
        {
            await callback.InvokeAsync(existingPhoto);
            await StorageClient.RemoveFileAsync(ScomsConfig.StudentProfilePictureBaseUrl + existingPhoto);
        }
    }

    private async Task GenerateIdCardPdf(List<DtoForStudentInfoDisplayInDashboard> studentInfoes)
    {
        ShowPdfSpinner = true;

        try
        {
            var idCards = new List<DtoForIdCard>();

            // Generate barcodes
            foreach (var studentInfo in studentInfoes)
            {
                // A null student or null fields yield empty text in the concatenations, so
                // FatherName or StudentName can be just " ". RollNo and StudentId fall back to 0,
                // and a blank picture gives "" instead of a bare base URL.
                var idCard = new DtoForIdCard
                {
                    BusStopName = studentInfo?.BusStopName,
                    FatherName = studentInfo?.FatherFirstName + " " + studentInfo?.FatherLastName,
                    ClassName = studentInfo?.ClassName,
                    MobileNo = studentInfo?.FatherMobileNo,
                    StudentMobileNo = studentInfo?.StudentMobileNo,
                    ProfilePicture = !string.IsNullOrWhiteSpace(studentInfo?.ProfilePicture)
                        ? ScomsConfig.StudentProfilePictureBaseUrl + studentInfo?.ProfilePicture
                        : "",
                    StudentName = studentInfo?.FirstName + " " + studentInfo?.LastName,
                    RollNo = studentInfo?.RollNo ?? 0,
                    SectionName = studentInfo?.SectionName,
                    StudentId = studentInfo?.StudentId ?? 0,
                    Dob = studentInfo?.Dob,
                    Address = studentInfo?.Address,
                    BloodGroup = studentInfo?.BloodGroup,
                    GroupName = studentInfo?.GroupType,
                    UserName = AuthResponse?.EmployeeInfo?.FirstName + " " + AuthResponse?.EmployeeInfo?.LastName,
                    // Generate QR Code
                    QrCode = QrCodeService.GenerateQrCode(
                                $"Name: {studentInfo?.FirstName} {studentInfo?.LastName}\n" +
                                $"Roll No: {studentInfo?.RollNo}\n" +
                                $"Class: {studentInfo?.ClassName}\n" +
                                $"Section: {studentInfo?.SectionName}\n" +
                                $"Parent's Name: {studentInfo?.FatherFirstName} {studentInfo?.FatherLastName}\n" +
                                $"Mobile: {studentInfo?.FatherMobileNo}\n" +
                                $"Address: {studentInfo?.Address}\n" +
                                $"DOB: {studentInfo?.Dob}"
                            ),
                    BarCode = await BarCodeService.GenerateBarCodeAsync(new BarCode
                    {
                        Value = studentInfo?.StudentId.ToString()
                    })
                };

                idCards.Add(idCard);
            }

            var templateMasters = await TemplateClient.GetTemplateDesignListAsync(ScomsConfig.OfficeId);

            // Takes the first template that is both a bus card type and marked default; other
            // templates are ignored.
            var template = templateMasters.FirstOrDefault(x => x.TemplateType == (int)TemplateType.BusCard && x.IsDefault);

            if (template is null)
            {
                // This return still runs the finally block, so the spinner is cleared.
                ToastService.ShowError(
                    "Bus card template is missing, please design the bus card template first, or contact with service provider.");
                return;
            }

            // A template with a null MasterId makes .Value throw InvalidOperationException, which
            // the general catch turns into an error toast.
            var templateDesign = await TemplateClient.GetTemplateDetailByMasterIdAsync((template?.MasterId)!.Value);

            // A null or empty design list is treated the same as a missing template.
            if (templateDesign?.Any() != true)
            {
                ToastService.ShowError(
                    "Bus card template is missing, please design the bus card template first, or contact with service provider.");
                return;
            }

            // The card list, template and design rows are serialized to the JavaScript function. A
            // null result skips the preview without any message.
            var callResult =
                await JSRuntime.InvokeAsync<string>("generateIDCardPdf", idCards, template!, templateDesign);
            if (callResult is null)
            {
                return;
            }

            // register this PDF for preview
            Previewer.OpenPreviewer(callResult, "Bus Card");
        }
        catch (HttpRequestException ex)
        {
            ToastService.ShowError($"{ex.Message}");
        }
        catch (JSException)
        {
            // Script failures get a fixed message instead of the exception text.
            ToastService.ShowError("Error while generating bus card, please try again.");
        }
        catch (Exception ex)
        {
            ToastService.ShowError($"{ex.Message}");
        }
        finally
        {
            // Reset and re-render happen on success, on each early return and on each caught
            // exception.
            ShowPdfSpinner = false;
            StateHasChanged();
        }
    }
}
