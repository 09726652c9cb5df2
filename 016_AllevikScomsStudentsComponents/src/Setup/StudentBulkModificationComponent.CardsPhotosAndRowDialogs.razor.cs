/*
 * Builds ID card, admit card and bus card PDFs, assigns sequential symbol, registration or EMIS
 * numbers to grid rows, uploads and bulk-downloads student photos, and opens or closes the row
 * dialogs of the student bulk-modification grid. The bulk card entry points take their rows from
 * the grid's sorted data or the filtered list, and the single-row variants wrap one student in a
 * list. The admit and bus export helpers fetch the office's default template of the matching type,
 * map students to card DTOs, and ask a JavaScript function for a PDF URL that the previewer then
 * opens. ShowPdfSpinner, ShowProfilePictureSpinner and the dialog flags are shared with the
 * markup, and row edits are reported through OnGridRowChanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Examination;
using CYRODEX.Shared.General;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System.Net.Http.Headers;
using System.Text.Json;
using Microsoft.AspNetCore.Components.Authorization;

namespace Allevik.Scoms.Students.Components.Setup;

public partial class StudentBulkModificationComponent : ComponentBase
{
    /// <summary>
    /// Reads FilteredStudentInfoes, so ID cards follow the no-transportation filter rather than the
    /// grid's sort order; any export exception is shown as a toast instead of escaping.
    /// </summary>
    public async Task GenerateIdCardsAsync()
    {
        if (FilteredStudentInfoes == null || FilteredStudentInfoes.Count == 0)
        {
            ToastService?.ShowError("No student found to generate PDF.");
            return;
        }
        try
        {
            await ExportIdCardsToPdfAsync(FilteredStudentInfoes);
        }
        catch (Exception ex)
        {
            ToastService?.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Single-row variant with no try/catch of its own, so exceptions from the export reach the
    /// caller.
    /// </summary>
    private async Task GenerateIdCardAsync(DtoForStudentInfoDisplayInDashboard studentInfo)
    {
        List<DtoForStudentInfoDisplayInDashboard> studentInfos = [studentInfo];
        await ExportIdCardsToPdfAsync(studentInfos).ConfigureAwait(false);
    }

    /// <summary>
    /// An exam type is required because the routine lookup and the exam type passed to the PDF
    /// script are both keyed on ExamTypeId.
    /// </summary>
    public async Task GenerateAdmitCardsAsync()
    {
        if (ExamTypeId <= 0)
        {
            ToastService?.ShowError("Please select exam type to generate admit card.");
            return;
        }

        if (StudentsGrid!.SortedDataSource is null || !StudentsGrid.SortedDataSource.Any())
        {
            ToastService?.ShowError("No student found to generate Admit card.");
            return;
        }

        // The spread copies the grid's sorted rows into a new list, so the cards come out in the
        // order currently shown.
        await ExportAdmitCardsToPdfAsync([.. StudentsGrid.SortedDataSource]).ConfigureAwait(false);
    }

    private async Task GenerateAdmitCardAsync(DtoForStudentInfoDisplayInDashboard studentInfo)
    {
        List<DtoForStudentInfoDisplayInDashboard> studentInfos = [studentInfo];
        await ExportAdmitCardsToPdfAsync(studentInfos).ConfigureAwait(false);
    }
    /// <summary>
    /// The default admit-card template for the office is looked up first; reading MasterId with
    /// `!.Value` requires such a template to exist, otherwise the resulting exception is reported
    /// by the general catch below.
    /// </summary>
    private async Task ExportAdmitCardsToPdfAsync(List<DtoForStudentInfoDisplayInDashboard> studentInfoes)
    {
        try
        {
            ShowPdfSpinner = true;
            List<TemplateMasterDto> templateMasters = await TemplateClient!.GetTemplateDesignListAsync(ScomsConfig.OfficeId).ConfigureAwait(false);
            TemplateMasterDto? templateMaster = templateMasters.FirstOrDefault(x => x.TemplateType == (short)TemplateType.AdmitCard && x.IsDefault);
            List<TemplateDetailDto>? templateDetails = await TemplateClient.GetTemplateDetailByMasterIdAsync((templateMaster?.MasterId)!.Value).ConfigureAwait(false);
            // This comparison is true only for a non-null, empty list; a null result does not stop
            // the export here.
            if (templateDetails?.Any() == false)
            {
                ToastService?.ShowError("Admit card template is missing, please design the admit card template first, or contact with service provider.");
                return;
            }

            // Routines are loaded for the selected exam type and class within the user's working
            // year, and every card shares the same routine list.
            List<ExamRoutineDto> examRoutines = await ExamRoutineService!.ExamRoutineListAsync(ScomsConfig.OfficeId, ScomsConfig.UserYear, ExamTypeId, ClassId).ConfigureAwait(false);
            // UTC start and end times are converted to local time and formatted as, for example,
            // "9:00 AM"; Time joins them as "9:00 AM - 12:00 PM". Each routine must have both
            // times set, because `.Value` is read.
            List<ExamRoutineForPdfDto>? examRoutinesForAdmitCard = examRoutines?.Select(x => new ExamRoutineForPdfDto
            {
                SubjectName = x?.SubjectName,
                StartTime = TimeZoneHelper.GetLocalTimeFromUtc((x?.StartTime)!.Value).ToString("h:mm tt"),
                ETime = TimeZoneHelper.GetLocalTimeFromUtc((x?.eTime)!.Value).ToString("h:mm tt"),
                Time = TimeZoneHelper.GetLocalTimeFromUtc((x?.StartTime)!.Value).ToString("h:mm tt") + " - " + TimeZoneHelper.GetLocalTimeFromUtc((x?.eTime)!.Value).ToString("h:mm tt"),
                BsDate = x?.BsDate
            })?.ToList();

            // Class joins the class and group names with two spaces; a blank picture falls back to
            // the default image, otherwise the stored relative file name is prefixed with the
            // profile picture base URL. IssueDate is today's BS date.
            List<DtoForAdmitCard>? admitCards = studentInfoes?.Select<DtoForStudentInfoDisplayInDashboard, DtoForAdmitCard>(x => new DtoForAdmitCard
            {
                StudentName = x.Name,
                Class = $"{x.ClassName}  {x.GroupName}",
                RollNo = x.RollNo,
                SymbolNo = x.SymbolNo,
                FatherName = x.FatherName,
                ProfilePictureSign = x.ProfilePictureSign,
                ProfilePicture = string.IsNullOrWhiteSpace(x.ProfilePicture) ? ScomsConfig.DefaultUserImage : $"{ScomsConfig.StudentProfilePictureBaseUrl}{x.ProfilePicture}",
                Address = x.Address,
                OfficeCode = x.OfficeCode,
                OfficeName = x.SchoolName,
                UserYear = x.UserYear,
                IssueDate = NepaliDateHelper.GenerateBsDate(DateTime.Now)
            }).ToList();

            // The script receives the cards, the selected exam type object (null if no match), the
            // routines and the template; it returns the URL that the previewer opens.
            string? pdfUrl = await JSRuntime!.InvokeAsync<string>("generateAdmitCardPdf", admitCards, ExamTypes!.FirstOrDefault(x => x.ExamTypeId == ExamTypeId), examRoutinesForAdmitCard, templateMaster, templateDetails);
            Previewer!.OpenPreviewer(pdfUrl!, "Admit Cards");
        }
        catch (HttpRequestException httpRequestException)
        {
            ToastService?.ShowError(httpRequestException.Message);
        }
        catch (JSException)
        {
            // JavaScript failures are reported with a fixed message rather than the script's own
            // error text.
            ToastService?.ShowError("Error while generating admit card, please try again.");
        }
        catch (Exception ex)
        {
            ToastService?.ShowError(ex.Message);
        }
        finally
        {
            // Runs on every path, including the early return for a missing template. The re-render
            // goes through InvokeAsync because the awaits above use ConfigureAwait(false) and may
            // resume off the renderer's context.
            ShowPdfSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Unlike admit cards, no exam type is needed; rows again come from the grid's sorted data.
    /// </summary>
    public async Task GenerateBusCardsAsync()
    {
        if (StudentsGrid!.SortedDataSource is null || !StudentsGrid.SortedDataSource.Any())
        {
            ToastService?.ShowError("No student found to generate Bus card.");
            return;
        }

        await ExportBusCardsToPdfAsync([.. StudentsGrid.SortedDataSource]).ConfigureAwait(false);
    }

    private async Task GenerateBusCardAsync(DtoForStudentInfoDisplayInDashboard studentInfo)
    {
        List<DtoForStudentInfoDisplayInDashboard> studentInfos = [studentInfo];
        await ExportBusCardsToPdfAsync(studentInfos).ConfigureAwait(false);
    }

    /// <summary>
    /// Same template flow as admit cards, but this check rejects both a null and an empty detail
    /// list.
    /// </summary>
    private async Task ExportBusCardsToPdfAsync(List<DtoForStudentInfoDisplayInDashboard> studentInfoes)
    {
        try
        {
            ShowPdfSpinner = true;
            List<TemplateMasterDto> templateMasters = await TemplateClient!.GetTemplateDesignListAsync(ScomsConfig.OfficeId);
            TemplateMasterDto? templateMaster = templateMasters.FirstOrDefault(x => x.TemplateType == (short)TemplateType.BusCard && x.IsDefault);
            List<TemplateDetailDto>? templateDetails = await TemplateClient!.GetTemplateDetailByMasterIdAsync((templateMaster?.MasterId)!.Value);

            if (templateDetails is null || !templateDetails.Any())
            {
                ToastService?.ShowError("Bus card template is missing, please design the bus card template first, or contact with service provider.");
                return;
            }

            // Each card pairs the printable data with a CacheUpdates record holding the student
            // ids and the photo file name. Both are passed to the script together.
            List<DtoForBusCard>? busCards = studentInfoes?.Select(x => new DtoForBusCard
            {
                PrintData = new DtoForBusCardPdf
                {
                    Email =  x.Email,
                    ProfilePictureSign = x.ProfilePictureSign,
                    StudentName = x.Name,
                    Class = $"{x.ClassName}  {x.GroupName}",
                    Section = x.SectionName,
                    BusStop = x.BusStopName,
                    RollNo = x.RollNo,
                    ProfilePicture = string.IsNullOrWhiteSpace(x.ProfilePicture) ? ScomsConfig.DefaultUserImage : $"{ScomsConfig.StudentProfilePictureBaseUrl}{x.ProfilePicture}",
                    ExpiryDate = string.IsNullOrWhiteSpace(x.ValidTill) ? "No transportation" : x.ValidTill,
                    OfficeCode = x.OfficeCode,
                    PrimaryContact = x.PrimaryContact.ToString(),
                    PrimaryContactNum = x.PrimaryContactNum
                },
                CacheUpdates = new DtoForPhotoUpdate
                {
                    StudentId = x.StudentId,
                    PhotoFileName = x.ProfilePicture,
                    Id = x.Id
                }
            }).ToList();

            string pdfUrl = await JSRuntime!.InvokeAsync<string>("generateBusCardPdf", busCards, templateMaster, templateDetails);
            Previewer!.OpenPreviewer(
                           pdfUrl,
                          "Bus Cards"
                       );
            // The count is the number of rows passed in, for example 1 when called from
            // GenerateBusCardAsync.
            ToastService?.ShowSuccess($"Bus card generated of {busCards!.Count} students.");


        }
        catch (HttpRequestException httpRequestException)
        {
            ToastService?.ShowError(httpRequestException.Message);
        }
        catch (JSException)
        {
            ToastService?.ShowError("Error while generating bus card, please try again.");
        }
        catch (Exception ex)
        {
            ToastService?.ShowError(ex.Message);
        }
        finally
        {
            ShowPdfSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Resets the prefix, suffix and start number so a previous run's values do not carry into a
    /// new dialog session.
    /// </summary>
    private void OpenGenerateSymbolNoDialog()
    {
        SymbolNoStartingFrom = 0;
        SymbolNoPrefix = string.Empty;
        SymbolNoSuffix = string.Empty;
        ShowGenerateSymbolNoDialog = true;
    }

    /// <summary>
    /// status is false on cancel; numbers are only generated on confirmation.
    /// </summary>
    private void HandleGenerateSymbolNoDialog(bool status)
    {
        if (!status)
        {
            ShowGenerateSymbolNoDialog = false;
            return;
        }

        GenerateSymbolNo();
        ShowGenerateSymbolNoDialog = false;
    }

    /// <summary>
    /// Numbers every row in the grid's sorted order, writing into the field chosen by
    /// StudentBoardNoFilter and advancing SymbolNoStartingFrom once per row, so afterwards it holds
    /// the next free number. Example: with prefix "A", start 7 and suffix "X", the rows get
    /// "A-00007-X", then "A-00008-X".
    /// </summary>
    private void GenerateSymbolNo()
    {
        foreach (var studentRow in StudentsGrid?.SortedDataSource!)
        {
            switch (StudentBoardNoFilter)
            {
                case StudentBoardNoFilter.SymNo:
                    string symbolNoGridValue = string.Empty;
                    if (!string.IsNullOrWhiteSpace(SymbolNoPrefix))
                    {
                        symbolNoGridValue += $"{SymbolNoPrefix}-";
                    }
                    // Symbol numbers are zero-padded to five digits, so 7 becomes "00007"; a
                    // larger number keeps all its digits.
                    symbolNoGridValue += $"{SymbolNoStartingFrom:00000}";
                    if (!string.IsNullOrWhiteSpace(SymbolNoSuffix))
                    {
                        symbolNoGridValue += $"-{SymbolNoSuffix}";
                    }
                    studentRow.SymbolNo = symbolNoGridValue;
                    SymbolNoStartingFrom = SymbolNoStartingFrom + 1;
                    break;
                case StudentBoardNoFilter.RegNo:
                    string regNoGridValue = string.Empty;
                    if (!string.IsNullOrWhiteSpace(SymbolNoPrefix))
                    {
                        regNoGridValue += $"{SymbolNoPrefix}-";
                    }
                    regNoGridValue += $"{SymbolNoStartingFrom:00000}";
                    if (!string.IsNullOrWhiteSpace(SymbolNoSuffix))
                    {
                        regNoGridValue += $"-{SymbolNoSuffix}";
                    }
                    studentRow.RegNo = regNoGridValue;
                    SymbolNoStartingFrom = SymbolNoStartingFrom + 1;
                    break;
                case StudentBoardNoFilter.IemisNo:
                    string emisNoGridValue = string.Empty;
                    if (!string.IsNullOrWhiteSpace(SymbolNoPrefix))
                    {
                        emisNoGridValue += $"{SymbolNoPrefix}-";
                    }
                    // EMIS numbers are not padded, so start 7 with prefix "A" gives "A-7".
                    emisNoGridValue += $"{SymbolNoStartingFrom}";
                    if (!string.IsNullOrWhiteSpace(SymbolNoSuffix))
                    {
                        emisNoGridValue += $"-{SymbolNoSuffix}";
                    }
                    studentRow.EmisNo = emisNoGridValue;
                    SymbolNoStartingFrom = SymbolNoStartingFrom + 1;
                    break;
            }
            // Each row is reported whether or not the switch changed it, for example when the
            // filter matches none of the three cases.
            OnGridRowChanged(studentRow);
        }
    }

    /// <summary>
    /// Disabled when the filtered list is null or empty.
    /// </summary>
    private bool DisableGenerateSymbolNoEntryBtn() => FilteredStudentInfoes?.Any() != true;

    /// <summary>
    /// A BusStopId of zero or less counts as no assigned stop; clearing the checkbox reassigns the
    /// full list itself rather than a copy.
    /// </summary>
    private void OnNoTransportationChecked(bool noTransportation)
    {
        NoTransportation = noTransportation;
        FilteredStudentInfoes = noTransportation ?
            StudentInfoes.Where(x => x.BusStopId <= 0).ToList() :
            StudentInfoes;
    }

    /// <summary>
    /// Uploads a captured photo given as a data URL. The text after the first comma is decoded as
    /// base64, so a value without a comma throws and is reported by the general catch.
    /// </summary>
    private async Task OnCaptureAsync(string fileUrl, DtoForStudentInfoDisplayInDashboard student)
    {
        try
        {
            ShowProfilePictureSpinner = true;
            // Taken before the upload so the old file can be removed only after the new one is
            // accepted.
            var existingPhoto = student.ProfilePicture;
            var imageBytes = Convert.FromBase64String(fileUrl.Split(',')[1]);
            MultipartFormDataContent dataContext = [];
            StreamContent fileContent = new(new MemoryStream(imageBytes));
            // The content type is fixed to JPEG and the file name is built from the student id,
            // for example "S_42.jpg".
            fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse("image/jpeg");
            dataContext.Add(content: fileContent, name: "\"files\"", fileName: "S_" + student.StudentId + ".jpg");
            DtoForFileUpload uploadRequest = new()
            {
                RequestFor = FileRequestFor.StudentPicture,
                SubRequestType = FileSubRequestType.Single,
                Value = student.StudentId.ToString()
            };
            // The JSON metadata goes in its own "uploadRequest" form part and tells the storage
            // service which student the picture belongs to.
            dataContext.Add(new StringContent(JsonSerializer.Serialize(uploadRequest)), "uploadRequest");
            Response response = await StorageClient!.UploadFileAsync(dataContext).ConfigureAwait(false);
            if (response.IsSuccess)
            {
                if (!string.IsNullOrWhiteSpace(existingPhoto))
                {
                    // The old file is deleted in the background and not awaited, so a failed
                    // delete does not affect the upload result shown to the user.
                    _ = Task.Run(async () =>
                    {
                        await ScomsHelper.DeleteFileAsync(StorageClient, existingPhoto, ScomsConfig.StudentProfilePictureBaseUrl);
                    });
                }
                student.ProfilePicture = response?.MediaUrl;
                // Stores the path relative to the base URL, the same form the card and download
                // code prefix again.
                student.ProfilePicture = response?.MediaUrl!.Replace(ScomsConfig.StudentProfilePictureBaseUrl, "");
                InvokeAsync(StateHasChanged);
                ToastService?.ShowSuccess("Profile picture uploaded successfully!");
                return;
            }
            ToastService?.ShowError(response.Message!);
        }
        catch (HttpRequestException httpRequestEx)
        {
            HandleException.HttpRequestException(httpRequestEx, ToastService);
        }
        catch (Exception ex)
        {
            ToastService?.ShowError(ex.Message);
        }
        finally
        {
            ShowProfilePictureSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// async void, so the caller cannot await it; every exception is handled inside.
    /// </summary>
    private async void UploadProfilePictureAsync(InputFileChangeEventArgs e, DtoForStudentInfoDisplayInDashboard student)
    {
        try
        {
            ShowProfilePictureSpinner = true;
            var existingPhoto = student.ProfilePicture;
            // 10,240,000 bytes; a larger file fails while its stream is read during the upload and
            // is reported by the general catch.
            const int maxFileSize = 10240000;
            // Up to ten files are accepted by the picker read, but only the first is uploaded.
            var file = e.GetMultipleFiles(maximumFileCount: 10)!.FirstOrDefault();
            MultipartFormDataContent dataContext = [];
            StreamContent fileContent = new(file!.OpenReadStream(maxFileSize));
            // Unlike camera capture, the content type and file name are the ones the browser
            // reports for the chosen file.
            fileContent.Headers.ContentType = new MediaTypeHeaderValue(file.ContentType);
            dataContext.Add(content: fileContent, name: "\"files\"", fileName: file.Name);
            DtoForFileUpload uploadRequest = new()
            {
                RequestFor = FileRequestFor.StudentPicture,
                SubRequestType = FileSubRequestType.Single,
                Value = student.StudentId.ToString()
            };
            dataContext.Add(new StringContent(JsonSerializer.Serialize(uploadRequest)), "uploadRequest");
            Response response = await StorageClient!.UploadFileAsync(dataContext).ConfigureAwait(false);
            if (response.IsSuccess)
            {
                if (!string.IsNullOrWhiteSpace(existingPhoto))
                {
                    _ = Task.Run(async () =>
                    {
                        await ScomsHelper.DeleteFileAsync(StorageClient, existingPhoto, ScomsConfig.StudentProfilePictureBaseUrl);
                    });
                }
                student.ProfilePicture = response?.MediaUrl;
                student.ProfilePicture = response?.MediaUrl!.Replace(ScomsConfig.StudentProfilePictureBaseUrl, "");
                InvokeAsync(StateHasChanged);
                ToastService?.ShowSuccess("Profile picture upload successfully!");
                return;
            }
            ToastService?.ShowError(response.Message!);
        }
        catch (HttpRequestException httpRequestEx)
        {
            HandleException.HttpRequestException(httpRequestEx, ToastService);
        }
        catch (Exception ex)
        {
            ToastService?.ShowError(ex.Message);
        }
        finally
        {
            ShowProfilePictureSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// ParentId is read with `.Value`, so the row must carry a parent id.
    /// </summary>
    private void OpenParentEntryForm(DtoForStudentInfoDisplayInDashboard studentInfo)
    {
        ShowParentEntryForm = true;
        ParentId = (studentInfo?.ParentId)!.Value;
    }

    /// <summary>
    /// Downloads every student with a photo from StudentInfoes, ignoring the no-transportation
    /// filter, as full URLs into one named folder.
    /// </summary>
    private async Task DownloadImagesAsync()
    {
        ShowDownloadSpinner = true;
        await Task.Run(async () =>
        {
            var imgUrls = StudentInfoes!.Where(x => !string.IsNullOrWhiteSpace(x.ProfilePicture)).Select(x => ScomsConfig.StudentProfilePictureBaseUrl + x.ProfilePicture).ToList();
            await JsInteropService!.DownloadBulkFromUrls(imgUrls, GenerateFolderName()).ConfigureAwait(false);
        }).ConfigureAwait(false);
        ShowDownloadSpinner = false;
    }

    /// <summary>
    /// Appends the selected class, section and group names in that order. For example, class "Ten"
    /// and section "A" give "StudentProfilePictures__Ten_A"; the double underscore comes from the
    /// trailing underscore in the base name, and a lookup that finds nothing adds a bare "_".
    /// </summary>
    private string GenerateFolderName()
    {
        string folderName = "StudentProfilePictures_";
        if (ClassId > 0)
        {
            folderName += "_" + Classes.FirstOrDefault(x => x.ClassId == ClassId)?.ClassName;
        }
        if (SectionId > 0)
        {
            folderName += "_" + Sections.FirstOrDefault(x => x.SectionID == SectionId)?.SectionName;
        }
        if (GroupId > 0)
        {
            folderName += "_" + GroupTypes.FirstOrDefault(x => x.GroupID == GroupId)?.GroupType;
        }
        return folderName;
    }

    /// <summary>
    /// Opens the edit dialog for this student; the dialog reads StudentId.
    /// </summary>
    private void OpenStudentEntry(DtoForStudentInfoDisplayInDashboard student)
    {
        ShowStudentEditFormDialog = true;
        StudentId = student.StudentId;
    }

    /// <summary>
    /// Cancel only closes the dialog; on save the list is reloaded so the grid shows the edited
    /// values.
    /// </summary>
    private async Task OnStudentDialogSubmitAsync(bool status)
    {
        if (!status)
        {
            ShowStudentEditFormDialog = false;
            return;
        }
        ShowStudentEditFormDialog = false;
        await RefreshStudentInfoesAsync().ConfigureAwait(false);
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Updates the row in place and reports it like the other grid edits.
    /// </summary>
    private void PrimaryContactChanged(PrimaryContact primaryContact, DtoForStudentInfoDisplayInDashboard studentInfo)
    {
        studentInfo.PrimaryContact = primaryContact;
        OnGridRowChanged(studentInfo);
    }
}
