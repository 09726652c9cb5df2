/*
 * Shows a dialog in which the user fills in a student's certificate, submits it, and then sees the
 * saved certificate as a PDF preview. OnInitializedAsync loads organisation info, templates,
 * years, classes and, when needed, the student and an existing certificate. It then loads or
 * builds the Certificate object that every form field binds to. The dialog's close callback,
 * SubmitCertificateAsync, sends Certificate to the server, reads the saved record back by id and
 * passes it to GenerateCertificateAsync, which fills a template through the JavaScript function
 * generateCertificatePdf. Picking a board type fetches that board's description text, and errors
 * are shown as toasts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.General;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.StringHelper;
using CYRODEX.UI.Components.Interface;
using NepDate;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Calendar;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.Print
{
    /// <summary>
    /// Runs in one of two modes chosen by Id. Id greater than 0 edits the certificate with that id.
    /// Any other value builds a new certificate from StudentMain and StudentDetails.
    /// </summary>
    public class CertificateGenerationEntryForm : ComponentBase
    {
        [Inject]
        public IStudentInfoesClient StudentInfoesClient { get; set; } = default!;

        [Inject]
        public IMasterDataService MasterDataService { get; set; } = default!;

        [Inject]
        public IPreviewer Previewer { get; set; } = default!;

        [Inject]
        public IStorageClient StorageClient { get; set; } = default!;

        [Inject]
        public IJSRuntime JsRuntime { get; set; } = default!;

        [Inject]
        public IExamTypeService ExamTypeService { get; set; } = default!;

        [Inject]
        public ILocalStorageService LocalStorageService { get; set; } = default!;

        /// <summary>
        /// Invoked with false when the dialog is dismissed, and with true after the server reports
        /// a successful save.
        /// </summary>
        [Parameter]
        public EventCallback<bool> OnDialogClose { get; set; }

        /// <summary>
        /// When greater than 0, OnInitializedAsync fetches the student itself and overwrites
        /// StudentMain and StudentDetails. Otherwise the caller must supply both for a new
        /// certificate, because the new Certificate's ids are copied from them.
        /// </summary>
        [Parameter]
        public int StudentId { get; set; }

        [Inject]
        public ITemplateDesignClient TemplateDesignClient { get; set; } = default!;

        [Inject]
        public IToastService ToastService { get; set; } = default!;

        /// <summary>
        /// EmisNo on the PDF comes from here, not from the certificate record, so it is blank when
        /// this is null.
        /// </summary>
        [Parameter]
        public DtoForStudentMain StudentMain { get; set; } = default!;

        [Parameter]
        public DtoForStudentDetail StudentDetails { get; set; } = default!;

        [Inject]
        public ICertificateDescriptionsClient CertificateDescriptionsClient { get; set; } = default!;

        [Parameter]
        public string Address { get; set; } = default!;

        /// <summary>
        /// Id of an existing certificate to edit. It also picks the button and title text in
        /// OnInitializedAsync.
        /// </summary>
        [Parameter]
        public int Id { get; set; }

        [Parameter]
        public bool UploadDocument { get; set; } = false;

        [Inject]
        public ICertificateClient CertificateClient { get; set; } = default!;

        /// <summary>
        /// Set while a submit is in flight so the primary button cannot be pressed twice.
        /// BuildRenderTree ORs it with the required-field checks.
        /// </summary>
        public bool DisableCertificateEntryPanelPrimaryBtn { get; set; }

        public string CertificateEntryPanelPrimaryBtnText { get; set; } = default!;

        public string CertificateEntryPanelTitleText { get; set; } = default!;

        /// <summary>
        /// True while OnInitializedAsync loads data. BuildCertificateForm draws only a spinner
        /// while it is set.
        /// </summary>
        public bool ShowCertificatePanelSpinner { get; set; }

        /// <summary>
        /// The one object that every form field reads and writes through its change callback, and
        /// the object SubmitCertificateAsync sends. It is null until OnInitializedAsync assigns it,
        /// and stays null if loading or building it throws.
        /// </summary>
        public DtoForCertificateDash Certificate { get; set; }

        public DtosForOrgnAuthResponse? AuthResponse { get; set; }

        /// <summary>
        /// Holds only templates with TemplateType 2. Their MasterId values are the choices for
        /// Certificate.Type.
        /// </summary>
        public List<TemplateMasterDto> Templates { get; set; } = default!;

        public List<DtoForYear> Years { get; set; } = default!;

        public List<DtoForExamType> ExamTypes { get; set; } = default!;

        /// <summary>
        /// True while GenerateCertificateAsync builds the PDF, and reset in its finally block.
        /// </summary>
        public bool ShowPdfSpinner { get; set; }
        /// <summary>
        /// Multipart body created fresh on each UploadDocumentAsync call.
        /// </summary>
        public MultipartFormDataContent DataContent { get; set; } = default!;
        /// <summary>
        /// Used to find a class's LevelId for the exam-type lookup, and as the Passed Class
        /// choices.
        /// </summary>
        public List<DtoForStudentClasses> Classes { get; set; }

        /// <summary>
        /// Loads in a fixed order: button and title text, organisation info, templates, years and
        /// classes, the student, then the certificate and its exam types. The exam-type lookup
        /// needs Classes and either the certificate or StudentDetails, so those must come first.
        /// Setting the spinner flag before the first await lets the first render, which Blazor
        /// makes when the method first yields, show only the spinner.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Example: Id 5 gives "Update" and "Update Certificate"; Id 0 gives "Generate" and
                // "Generate Certificate".
                CertificateEntryPanelPrimaryBtnText = Id > 0 ? "Update" : "Generate";
                CertificateEntryPanelTitleText = Id > 0 ? "Update Certificate" : "Generate Certificate";
                ShowCertificatePanelSpinner = true;
                // Reads organisation and signed-in employee info stored under the local storage
                // key "orgnInfo". The StaffId, OrgnId and address format used later come from it,
                // and it is null if the key is absent.
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                DisableCertificateEntryPanelPrimaryBtn = false;
                Templates = (await TemplateDesignClient.GetTemplateDesignListAsync(ScomsConfig.OfficeId).ConfigureAwait(false)).Where(x => x.TemplateType == 2).ToList();
                Years = await MasterDataService.GetYearsAsync().ConfigureAwait(false);
                Classes = await MasterDataService.GetClassesAsync().ConfigureAwait(false);
                // The student's first detail row becomes StudentDetails. A student with no detail
                // rows leaves it null.
                if (StudentId > 0)
                {
                    StudentMain = await StudentInfoesClient.GetStudentInfoAsync(StudentId).ConfigureAwait(false);
                    // Replaces the title set above in both modes whenever a student id is given.
                    CertificateEntryPanelTitleText = $"Generate Certificate for {StudentMain?.FirstName} {StudentMain?.LastName}";
                    StudentDetails = StudentMain?.StudentDetails?.FirstOrDefault()!;
                }
                if (Id > 0)
                {
                    Certificate = await CertificateClient.GetCertificateAsync(Id).ConfigureAwait(false);
                    // Exam types depend on the level of the certificate's class. The class is
                    // found in Classes by ClassId and its LevelId is passed on. If no class
                    // matches, casting the null result throws and the general catch shows the
                    // message.
                    ExamTypes = await ExamTypeService.GetAllExamTypesAsync((short)Classes.FirstOrDefault(x => x.ClassId == Certificate?.ClassId)?.LevelId!).ConfigureAwait(false);
                    // Only active exam types are kept.
                    ExamTypes = ExamTypes.Where(x => x.IsActive).ToList();
                }
                else
                {
                    // Prefills a new certificate from the student. The issue date is today's UTC
                    // date converted to a Nepali date string. YearBs is that Nepali year and
                    // YearAd is the year of the matching English date. The address is composed
                    // from the parent's zone, district, VDC, ward and tole using the office's
                    // AddressFormatting, or 0 when that is unknown. The casts on StudentID,
                    // AdmYearID and ClassId throw if no student or detail row was loaded; the
                    // catch turns this into a toast and Certificate stays null. Type is preset to
                    // 2 and is read later as a template MasterId.
                    Certificate = new DtoForCertificateDash()
                    {
                        Type = 2,
                        IssuedDate = Extensions.ToNepaliDate(DateTime.UtcNow).ToString(),
                        StudentId = (int)StudentMain?.StudentID!,
                        AdmYearId = (short)StudentMain?.AdmYearID!,
                        RegNo = StudentDetails?.RegNo,
                        SymbolNo = StudentDetails?.SymbolNo,
                        ClassId = (short)StudentDetails?.ClassId!,
                        YearBs = DateTime.UtcNow.ToNepaliDate().Year.ToString(),
                        YearAd = DateTime.UtcNow.ToNepaliDate().EnglishDate.Year.ToString(),
                        Address = AddressHelper.GenerateAddress(StudentMain?.Parent?.ZoneName, StudentMain?.Parent?.DistrictName, StudentMain?.Parent?.VdcName, StudentMain?.Parent?.WardNo.ToString(), StudentMain?.Parent?.Tole, AuthResponse?.TenantOfficesProfile?.AddressFormatting ?? 0),
                        FirstName = StudentMain?.FirstName,
                        LastName = StudentMain?.LastName,
                        EmisNo = StudentMain?.EmisNo,
                    };
                    // Same level lookup as in edit mode, but keyed on the student's current class.
                    ExamTypes = await ExamTypeService.GetAllExamTypesAsync((short)Classes.FirstOrDefault(x => x.ClassId == StudentDetails?.ClassId)?.LevelId!).ConfigureAwait(false);
                    ExamTypes = ExamTypes.Where(x => x.IsActive).ToList();
                }
            }
            catch (HttpRequestException ex)
            {
                // HttpRequestException goes to the shared HandleException helper. All other
                // exceptions show their message.
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                // Runs on success and failure, so the spinner never stays up.
                ShowCertificatePanelSpinner = false;
                // The awaits above use ConfigureAwait(false), so this code may not run on the
                // renderer's context. InvokeAsync queues StateHasChanged onto it; the returned
                // task is not awaited.
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Close handler of the dialog: status false means dismissed, true means the primary button
        /// was pressed. On success the certificate is saved, read back, rendered to a PDF preview
        /// and the dialog closed with true. On failure the error is toasted and the dialog stays
        /// open for another try.
        /// </summary>
        private async Task SubmitCertificateAsync(bool status)
        {
            // Dismissal skips all saving and only tells the owner with false.
            if (!status)
            {
                await OnDialogClose.InvokeAsync(false).ConfigureAwait(false);
                return;
            }
            try
            {
                // Disabling the button first keeps a second press from sending a duplicate request
                // while this one runs.
                DisableCertificateEntryPanelPrimaryBtn = true;
                CertificateEntryPanelPrimaryBtnText = "Generating...";
                // UserId and OfficeId are filled at submit time from the stored employee info and
                // the config. If no StaffId is stored, the cast of null throws and the general
                // catch shows it.
                Certificate.UserId = (short)AuthResponse?.EmployeeInfo?.StaffId!;
                Certificate.OfficeId = (int)ScomsConfig.OfficeId;
                // The same call is made in both modes; only the contents of Certificate differ.
                var response = await CertificateClient.GenerateCertificateAsync(Certificate).ConfigureAwait(false);
                if (response.IsSuccess)
                {
                    ToastService.ShowSuccess("Certificate generated successfully.");
                    // The PDF is made from the record read back by its new id rather than from the
                    // form object. The form never fills fields the PDF uses, such as StudentName,
                    // FatherName, RefNo or Gender. A CertificateId of 0 or less skips the PDF but
                    // still closes the dialog.
                    if(response.CertificateId > 0)
                    {
                        var certificate = await CertificateClient.GetCertificateAsync(response.CertificateId).ConfigureAwait(false);
                        await GenerateCertificateAsync(certificate).ConfigureAwait(false);
                    }
                    // GenerateCertificateAsync catches its own errors, so a PDF failure still
                    // reaches here and closes the dialog with true. InvokeAsync brings the
                    // callback back onto the renderer's context after the ConfigureAwait(false)
                    // awaits.
                    await InvokeAsync(() => OnDialogClose.InvokeAsync(true)).ConfigureAwait(false);
                    return;
                }
                // Reached only when the server reports failure. The dialog stays open with the
                // entered values.
                ToastService.ShowError(response.Message, true);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                // Runs on every path, including success, so the text goes back to "Generate"
                // whichever mode the form was opened in.
                DisableCertificateEntryPanelPrimaryBtn = false;
                CertificateEntryPanelPrimaryBtnText = "Generate";
            }
        }

        /// <summary>
        /// Bound to the Board Type dropdown. The fetched description is written into BoardDesc and
        /// replaces any text typed in the Description box. A null response clears it, which keeps
        /// the primary button disabled until text is entered.
        /// </summary>
        private async Task OnBoardTypeChangedAsync(BoardType boardType)
        {
            try
            {
                // Stored before the fetch, so the selection is kept even if the description
                // request fails.
                Certificate.BoardType = boardType;
                var certificateDescription = await CertificateDescriptionsClient.GetCertificateDescriptionAsync(boardType).ConfigureAwait(false);
                Certificate.BoardDesc = certificateDescription?.Descriptions;
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
        }
        /// <summary>
        /// Turns a saved certificate record into the flat CertificateDto the template script
        /// expects. It picks the template whose MasterId equals the record's Type, loads its
        /// detail, and asks JavaScript to lay out the PDF, which then opens in the previewer. A
        /// missing template or detail stops with an error toast before any JavaScript call.
        /// ProfilePicture is the configured base URL plus the stored file name, or empty when there
        /// is none.
        /// </summary>
        private async Task GenerateCertificateAsync(DtoForCertificateDash certificate)
        {
            ShowPdfSpinner = true;
            try
            {
                // Gender drives the wording. The title and pronoun fields test for Male and
                // otherwise use the female form, while SonDaughter tests for Female and otherwise
                // uses "son". Example: Male gives "Mr.", "He", "his" and "son"; Female gives
                // "Miss", "She", "her" and "daughter". BoardType is the enum name in upper case,
                // and ParentName joins the parents as "father / mother". DobAd reads Dob as a
                // Nepali date and prints its English date as yyyy/MM/dd, or is empty when Dob is
                // blank. A Dob that cannot be parsed throws and is toasted.
                var data = new CertificateDto
                {
                    RefNo = certificate?.RefNo.ToString(),
                    IssuedDate = certificate?.IssuedDate,
                    StudentName = certificate?.StudentName,
                    FatherName = certificate?.FatherName,
                    MotherName = certificate?.MotherName,
                    Address = certificate?.Address,
                    ExamType = certificate?.ExamType,
                    BoardDesc = certificate?.BoardDesc,
                    RegNo = certificate?.RegNo,
                    SymbolNo = certificate?.SymbolNo,
                    TranscriptNo = certificate?.TranscriptNo,
                    PerGpa = certificate?.PerGpa.ToString(),
                    Division = certificate?.PDivision,
                    AdmissionYear = certificate?.AdmissionYear,
                    PassedYear = certificate?.PassedYear,
                    YearAd = certificate?.YearAd,
                    YearBs = certificate?.YearBs,
                    Character = certificate?.ChaDetail,
                    ClassName = certificate?.ClassName,
                    MissMaster = certificate?.Gender == GenderTypes.Male ? "Mr." : "Miss",
                    SheHe = certificate?.Gender == GenderTypes.Male ? "He" : "She",
                    LowerSheHe = certificate?.Gender == GenderTypes.Male ? "he" : "she",
                    HerHis = certificate?.Gender == GenderTypes.Male ? "His" : "Her",
                    LowerHerHis = certificate?.Gender == GenderTypes.Male ? "his" : "her",
                    HerHim = certificate?.Gender == GenderTypes.Male ? "Him" : "Her",
                    SonDaughter = certificate?.Gender == GenderTypes.Female ? "daughter" : "son",
                    Dob = certificate?.Dob,
                    BoardType = certificate?.BoardType.ToString().ToUpper(),
                    ParentName = $"{certificate?.FatherName} / {certificate?.MotherName}",
                    PrintDate = DateTime.UtcNow.ToNepaliDate().ToString(default(DateFormats), default(Separators), true),
                    EmisNo = StudentMain?.EmisNo,
                    DobAd = string.IsNullOrWhiteSpace(certificate?.Dob) ? string.Empty : NepaliDate.Parse(certificate?.Dob!).EnglishDate.ToString("yyyy/MM/dd"),
                    ProfilePicture = string.IsNullOrWhiteSpace(certificate?.ProfilePicture) ? string.Empty : $"{ScomsConfig.StudentProfilePictureBaseUrl}{certificate?.ProfilePicture}"
                };
                // The template list is fetched again here rather than taken from Templates. It is
                // matched on MasterId against Type, the value chosen in the Certificate Type
                // dropdown.
                var template = (await TemplateDesignClient.GetTemplateDesignListAsync(ScomsConfig.OfficeId).ConfigureAwait(false)).FirstOrDefault(x => x.MasterId == certificate?.Type);
                if (template == null)
                {
                    ToastService.ShowError($"Certificate template is missing, please design the certificate template first, or contact with service provider.", true);
                    return;
                }
                var templateDetail = await TemplateDesignClient.GetTemplateDetailByMasterIdAsync(template.MasterId).ConfigureAwait(false);
                if (templateDetail == null)
                {
                    ToastService.ShowError($"Certificate template details are missing, please design the certificate template first, or contact with service provider.", true);
                    return;
                }
                // The three objects are passed to the script as JSON arguments. The string it
                // returns goes to the previewer unchanged.
                var base64 = await JsRuntime.InvokeAsync<string>("generateCertificatePdf", data, template, templateDetail);
                string pdf = base64;
                Previewer.OpenPreviewer(pdf, "Certificate");
                data = null;
                template = null;
                pdf = null;
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                ShowPdfSpinner = false;
            }
        }
        /// <summary>
        /// Uploads a PDF given as a data URL string to storage as a student certificate document.
        /// Splitting on ',' keeps the part after the first comma, so
        /// "data:application/pdf;base64,&lt;payload&gt;" yields the payload. Input without a comma
        /// throws an index error, which the general catch toasts.
        /// </summary>
        private async Task UploadDocumentAsync(string pdfBase64)
        {
            try
            {
                var pdfBytes = Convert.FromBase64String(pdfBase64.Split(',')[1]);
                DataContent = new();
                // The MemoryStream wraps the decoded array rather than copying it.
                var content = new StreamContent(new MemoryStream(pdfBytes, 0, pdfBytes.Length, true, true));
                content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/pdf");
                // Each upload gets a new GUID file name, so two uploads never share a name. The
                // part name is passed with literal quotes.
                DataContent.Add(content, "\"files\"", $"{Guid.NewGuid()}.pdf");

                // Value is the student id as text. CreatedBy and UpdatedBy are both the stored
                // StaffId, and the cast throws if it is missing.
                var fileUpload = new DtoForFileUpload
                {
                    RequestFor = FileRequestFor.Student_Document,
                    SubRequestType = FileSubRequestType.Student_Certificate,
                    Value = StudentMain?.StudentID.ToString(),
                    Description = "Certificate",
                    OfficeId = ScomsConfig.OfficeId,
                    YearId = ScomsConfig.UserYear,
                    UpdatedBy = (short)AuthResponse?.EmployeeInfo?.StaffId!,
                    CreatedBy = (short)AuthResponse?.EmployeeInfo?.StaffId!,
                    TenantId = AuthResponse?.OrgnId.ToString()
                };
                // The metadata travels as a JSON string part named "uploadRequest" next to the
                // file part.
                DataContent.Add(new StringContent(JsonSerializer.Serialize(fileUpload)), "uploadRequest");
                var result = await StorageClient.UploadFileAsync(DataContent).ConfigureAwait(false);
                // On failure the server message is shown and the success toast is skipped.
                if (!result.IsSuccess)
                {
                    ToastService.ShowError(result.Message, true);
                    return;
                }
                ToastService.ShowSuccess($"Document added successfully!");
                pdfBytes = null;
                content = null;
                fileUpload = null;
                result = null;
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
        }

        /// <summary>
        /// Renders one always-open ScomsDialog whose body is BuildCertificateForm. The sequence
        /// numbers are fixed literals so the diffing matches frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Recomputed on every render, so the button enables as soon as the last required value
            // is present. Required values are the issue date, a Type and BoardType above 0, the
            // address and the board description. With Certificate null the lifted comparisons are
            // false, but IsNullOrWhiteSpace(null) is true, so the button stays disabled.
            var disablePrimaryButton = DisableCertificateEntryPanelPrimaryBtn
                || string.IsNullOrWhiteSpace(Certificate?.IssuedDate)
                || Certificate?.Type <= 0
                || Certificate?.BoardType <= 0
                || string.IsNullOrWhiteSpace(Certificate?.Address)
                || string.IsNullOrWhiteSpace(Certificate?.BoardDesc);

            builder.OpenComponent<ScomsDialog>(0);
            builder.AddComponentParameter(1, "ShowDialog", true);
            builder.AddComponentParameter(2, "PrimaryButtonText", CertificateEntryPanelPrimaryBtnText);
            builder.AddComponentParameter(3, "Width", "1000px");
            builder.AddComponentParameter(4, "DisablePrimaryButton", disablePrimaryButton);
            // The dialog reports its close through this bool, which SubmitCertificateAsync reads
            // as submit or dismiss.
            builder.AddComponentParameter(5, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitCertificateAsync));
            // The title is a RenderFragment, so it re-reads CertificateEntryPanelTitleText on each
            // render.
            builder.AddAttribute(6, "Title", (RenderFragment)(title => title.AddContent(7, CertificateEntryPanelTitleText)));
            builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildCertificateForm);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the form grid. Each input writes its value straight into Certificate through its
        /// change callback, and nothing is sent until the dialog is submitted.
        /// </summary>
        private void BuildCertificateForm(RenderTreeBuilder builder)
        {
            // While loading, only the spinner is drawn, so no field binds to a half-loaded
            // Certificate.
            if (ShowCertificatePanelSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.CloseComponent();
                return;
            }

            // Certificate is null when loading or building it failed. The dialog then shows an
            // empty body and the button stays disabled.
            if (Certificate == null)
            {
                return;
            }

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "row");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "mb-1 col-md-3");
            builder.AddMarkupContent(5, "<label class=\"scoms-label\">Issue Date<span class=\"text-danger\">*</span></label>");
            builder.OpenComponent<DatePickerComponent>(6);
            builder.AddComponentParameter(7, "SelectedDate", Certificate.IssuedDate);
            builder.AddComponentParameter(8, "OnSelect", EventCallback.Factory.Create<string>(this, date => Certificate.IssuedDate = date));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "mb-1 col-md-3");
            // The value is the template's MasterId, stored in Certificate.Type.
            // GenerateCertificateAsync later uses it to pick the template for the PDF.
            builder.OpenComponent<ScomsDropdownList<int, TemplateMasterDto>>(11);
            builder.AddComponentParameter(12, "Label", "Certificate Type");
            builder.AddComponentParameter(13, "EnableFilter", true);
            builder.AddComponentParameter(14, "EnableRequiredSymbol", true);
            builder.AddComponentParameter(15, "DataSource", (IEnumerable<TemplateMasterDto>)Templates);
            builder.AddComponentParameter(16, "GetItemValue", new Func<TemplateMasterDto, int>(item => item.MasterId));
            builder.AddComponentParameter(17, "GetItemText", new Func<TemplateMasterDto, string>(item => item.TemplateName));
            builder.AddComponentParameter(18, "Placeholder", "Certificate Type");
            builder.AddComponentParameter(19, "SelectedValue", Certificate.Type);
            builder.AddComponentParameter(20, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, value => Certificate.Type = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "mb-1 col-md-3");
            // Items are the enum member names. Each is parsed back to BoardType for the value, and
            // its text comes from EnumHelper.GetDescription.
            builder.OpenComponent<ScomsDropdownList<BoardType, string>>(23);
            builder.AddComponentParameter(24, "EnableFilter", true);
            builder.AddComponentParameter(25, "Label", "Board Type");
            builder.AddComponentParameter(26, "EnableRequiredSymbol", true);
            builder.AddComponentParameter(27, "SelectedValue", Certificate.BoardType);
            // Unlike the other fields, this callback also fetches the board description (see
            // OnBoardTypeChangedAsync).
            builder.AddComponentParameter(28, "SelectedValueChanged", EventCallback.Factory.Create<BoardType>(this, OnBoardTypeChangedAsync));
            builder.AddComponentParameter(29, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(BoardType)));
            builder.AddComponentParameter(30, "GetItemValue", new Func<string, BoardType>(item => Enum.Parse<BoardType>(item)));
            builder.AddComponentParameter(31, "GetItemText", new Func<string, string>(item => EnumHelper.GetDescription(Enum.Parse<BoardType>(item))));
            builder.AddComponentParameter(32, "Placeholder", "Board Type");
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "mb-1 col-md-3");
            // Changing the class here leaves ExamTypes as they were loaded for the class used at
            // start-up.
            builder.OpenComponent<ScomsDropdownList<short, DtoForStudentClasses>>(35);
            builder.AddComponentParameter(36, "Label", "Passed Class");
            builder.AddComponentParameter(37, "EnableFilter", true);
            builder.AddComponentParameter(38, "EnableRequiredSymbol", true);
            builder.AddComponentParameter(39, "GetItemValue", new Func<DtoForStudentClasses, short>(item => item.ClassId));
            builder.AddComponentParameter(40, "GetItemText", new Func<DtoForStudentClasses, string>(item => item.ClassName));
            builder.AddComponentParameter(41, "Placeholder", "Passed Class");
            builder.AddComponentParameter(42, "DataSource", (IEnumerable<DtoForStudentClasses>)Classes);
            builder.AddComponentParameter(43, "SelectedValue", Certificate.ClassId);
            builder.AddComponentParameter(44, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, value => Certificate.ClassId = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "mb-1 col-md-6");
            builder.OpenComponent<ScomsDropdownList<short, DtoForExamType>>(47);
            builder.AddComponentParameter(48, "Label", "Exam Type");
            builder.AddComponentParameter(49, "EnableFilter", true);
            builder.AddComponentParameter(50, "EnableRequiredSymbol", true);
            // Filters IsActive again on each render. A null ExamTypes gives a null data source.
            builder.AddComponentParameter(51, "DataSource", ExamTypes?.Where(x => x.IsActive));
            builder.AddComponentParameter(52, "GetItemValue", new Func<DtoForExamType, short>(item => (short)item.ExamTypeId));
            builder.AddComponentParameter(53, "GetItemText", new Func<DtoForExamType, string>(item => item.ExamType));
            builder.AddComponentParameter(54, "Placeholder", "Exam Type");
            // ExamTypeId is cast to short to match the dropdown's value type.
            builder.AddComponentParameter(55, "SelectedValue", (short)Certificate.ExamTypeId);
            builder.AddComponentParameter(56, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, value => Certificate.ExamTypeId = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "mb-1 col-md-3");
            builder.OpenComponent<ScomsDropdownList<short, DtoForYear>>(59);
            builder.AddComponentParameter(60, "Label", "Admission Year");
            builder.AddComponentParameter(61, "EnableFilter", true);
            builder.AddComponentParameter(62, "EnableRequiredSymbol", true);
            builder.AddComponentParameter(63, "DataSource", (IEnumerable<DtoForYear>)Years);
            builder.AddComponentParameter(64, "GetItemValue", new Func<DtoForYear, short>(item => item.AyearId));
            builder.AddComponentParameter(65, "GetItemText", new Func<DtoForYear, string>(item => item.SYear));
            builder.AddComponentParameter(66, "Placeholder", "Admission Year");
            // For a new certificate, AdmYearId is prefilled from the student's admission year.
            builder.AddComponentParameter(67, "SelectedValue", Certificate.AdmYearId);
            builder.AddComponentParameter(68, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, value => Certificate.AdmYearId = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(69, "div");
            builder.AddAttribute(70, "class", "mb-1 col-md-3");
            builder.OpenComponent<ScomsDropdownList<short, DtoForYear>>(71);
            builder.AddComponentParameter(72, "Label", "Passed Year");
            builder.AddComponentParameter(73, "EnableFilter", true);
            builder.AddComponentParameter(74, "EnableRequiredSymbol", true);
            builder.AddComponentParameter(75, "DataSource", (IEnumerable<DtoForYear>)Years);
            builder.AddComponentParameter(76, "GetItemValue", new Func<DtoForYear, short>(item => item.AyearId));
            builder.AddComponentParameter(77, "GetItemText", new Func<DtoForYear, string>(item => item.SYear));
            builder.AddComponentParameter(78, "Placeholder", "Passed Year");
            // Shares the Years list with Admission Year. PassedYearId is not set at load, so a new
            // certificate starts with whatever default the record has.
            builder.AddComponentParameter(79, "SelectedValue", (short)Certificate.PassedYearId);
            builder.AddComponentParameter(80, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, value => Certificate.PassedYearId = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(81, "div");
            builder.AddAttribute(82, "class", "mb-1 col-md-9");
            builder.OpenComponent<ScomsTextBox>(83);
            builder.AddComponentParameter(84, "EnableRequiredSymbol", true);
            builder.AddComponentParameter(85, "Label", "Address");
            builder.AddComponentParameter(86, "Placeholder", "Address");
            builder.AddComponentParameter(87, "Value", Certificate.Address);
            builder.AddComponentParameter(88, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Certificate.Address = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(89, "div");
            builder.AddAttribute(90, "class", "mb-1 col-md-3");
            builder.OpenComponent<ScomsTextBox>(91);
            // Read-only: shows the EMIS number copied from the student when the certificate was
            // built.
            builder.AddComponentParameter(92, "ReadOnly", true);
            builder.AddComponentParameter(93, "Label", "IEMIS No.");
            builder.AddComponentParameter(94, "Placeholder", "IEMIS No.");
            builder.AddComponentParameter(95, "Value", Certificate.EmisNo);
            builder.AddComponentParameter(96, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Certificate.EmisNo = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(97, "div");
            builder.AddAttribute(98, "class", "mb-1 col-md-3");
            builder.OpenComponent<ScomsTextBox>(99);
            builder.AddComponentParameter(100, "Label", "Reg No.");
            builder.AddComponentParameter(101, "Placeholder", "Reg No.");
            builder.AddComponentParameter(102, "Value", Certificate.RegNo);
            builder.AddComponentParameter(103, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Certificate.RegNo = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(104, "div");
            builder.AddAttribute(105, "class", "mb-1 col-md-3");
            builder.OpenComponent<ScomsTextBox>(106);
            builder.AddComponentParameter(107, "Label", "Symbol No.");
            builder.AddComponentParameter(108, "Placeholder", "Symbol No.");
            builder.AddComponentParameter(109, "Value", Certificate.SymbolNo);
            builder.AddComponentParameter(110, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Certificate.SymbolNo = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(111, "div");
            builder.AddAttribute(112, "class", "mb-1 col-md-3");
            builder.OpenComponent<ScomsTextBox>(113);
            builder.AddComponentParameter(114, "Label", "Transcript No.");
            builder.AddComponentParameter(115, "Placeholder", "Transcript No.");
            builder.AddComponentParameter(116, "Value", Certificate.TranscriptNo);
            builder.AddComponentParameter(117, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Certificate.TranscriptNo = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(118, "div");
            builder.AddAttribute(119, "class", "mb-1 col-md-3");
            // Decimal value; GenerateCertificateAsync prints it with ToString for the template.
            builder.OpenComponent<ScomsNumericTextBox<decimal>>(120);
            builder.AddComponentParameter(121, "Label", "Per GPA");
            builder.AddComponentParameter(122, "Placeholder", "Per GPA");
            builder.AddComponentParameter(123, "Value", Certificate.PerGpa);
            builder.AddComponentParameter(124, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => Certificate.PerGpa = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(125, "div");
            builder.AddAttribute(126, "class", "mb-1 col-md-3");
            builder.OpenComponent<ScomsTextBox>(127);
            builder.AddComponentParameter(128, "Label", "Division");
            builder.AddComponentParameter(129, "Placeholder", "Division");
            builder.AddComponentParameter(130, "Value", Certificate.PDivision);
            builder.AddComponentParameter(131, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Certificate.PDivision = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(132, "div");
            builder.AddAttribute(133, "class", "mb-1 col-md-3");
            builder.OpenComponent<ScomsTextBox>(134);
            builder.AddComponentParameter(135, "Label", "Character");
            builder.AddComponentParameter(136, "Placeholder", "Character");
            builder.AddComponentParameter(137, "Value", Certificate.ChaDetail);
            builder.AddComponentParameter(138, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Certificate.ChaDetail = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(139, "div");
            builder.AddAttribute(140, "class", "mb-1 col-md-3");
            builder.OpenComponent<ScomsTextBox>(141);
            builder.AddComponentParameter(142, "Label", "Year(B.S.)");
            builder.AddComponentParameter(143, "Placeholder", "Year(B.S.)");
            builder.AddComponentParameter(144, "Value", Certificate.YearBs);
            builder.AddComponentParameter(145, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Certificate.YearBs = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(146, "div");
            builder.AddAttribute(147, "class", "mb-1 col-md-3");
            builder.OpenComponent<ScomsTextBox>(148);
            builder.AddComponentParameter(149, "Label", "Year(A.D.)");
            builder.AddComponentParameter(150, "Placeholder", "Year(A.D.)");
            builder.AddComponentParameter(151, "Value", Certificate.YearAd);
            builder.AddComponentParameter(152, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Certificate.YearAd = value));
            builder.CloseComponent();
            builder.CloseElement();

            // Description is required for the primary button and is passed to the template as
            // BoardDesc. OnBoardTypeChangedAsync fills it, and AlphabetsOnly is set on this box.
            builder.OpenElement(153, "div");
            builder.AddAttribute(154, "class", "mb-1 col-md-12");
            builder.OpenComponent<ScomsTextBox>(155);
            builder.AddComponentParameter(156, "EnableRequiredSymbol", true);
            builder.AddComponentParameter(157, "AlphabetsOnly", true);
            builder.AddComponentParameter(158, "Label", "Description");
            builder.AddComponentParameter(159, "Placeholder", "Description");
            builder.AddComponentParameter(160, "Multiline", true);
            builder.AddComponentParameter(161, "MultilineRow", "3");
            builder.AddComponentParameter(162, "Value", Certificate.BoardDesc);
            builder.AddComponentParameter(163, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Certificate.BoardDesc = value));
            builder.CloseComponent();
            builder.CloseElement();

            // Closes the outer row div opened at the top of the form.
            builder.CloseElement();
        }
    }
}
