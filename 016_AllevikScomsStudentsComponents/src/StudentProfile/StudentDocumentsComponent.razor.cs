/*
 * Shows a student's uploaded documents as a paged list on mobile devices or a searchable grid
 * elsewhere, and lets the user add, replace, delete, view or download them. Initialization
 * resolves the sub-menu, reads the stored organisation login and the device type, then loads the
 * list. Each successful add, update, delete or certificate submission reloads the list through
 * LoadStudentDocumentsAsync. Add and update share one side panel: UploadDocument puts the chosen
 * file into the multipart DataContext, and submit adds the request metadata before StorageClient
 * sends the form. The render tree is built by hand, and flags set by the handlers decide which
 * spinners, panels and dialogs appear.
 */
using System.Net.Http.Headers;
using System.Text.Json;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Tenant;
using CYRODEX.UI.Components.Interface;
using NepDate;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.FileUpload;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.ListView;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Students.Components.Print;
using Extensions = NepDate.Extensions.Extensions;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;

namespace Allevik.Scoms.Students.Components.StudentProfile;

public class StudentDocumentsComponent : ComponentBase
{
    /// <summary>
    /// Filled by the grid's reference-capture callback in BuildRenderTree and used only by the
    /// search box to filter rows. It stays null until the desktop grid has rendered once.
    /// </summary>
    private ScomsGrid<DtoForStudentDocuments>? StudentDocumentsGrid { get; set; }
    /// <summary>
    /// Passed only to the add/update panel's ScomsDialog.
    /// </summary>
    [Parameter] public string ThemeColor { get; set; } = ScomsConfig.ColorPalette.Primary;
    /// <summary>
    /// Each of these column flags gates both its header cell and its row cell, so headers and cells
    /// stay aligned. ShowGridSerialNo is handed to the grid's own serial-number column.
    /// </summary>
    [Parameter] public bool ShowGridSerialNo { get; set; } = true;
    [Parameter] public bool ShowGridDocument { get; set; } = true;
    [Parameter] public bool ShowGridDate { get; set; } = true;
    [Parameter] public bool ShowGridDescription { get; set; } = true;
    [Parameter] public bool ShowGridUpdatedBy { get; set; } = true;
    [Parameter] public bool ShowGridUpdatedDateTime { get; set; } = true;
    /// <summary>
    /// When false the whole action column is dropped. In static mode the column still renders but
    /// holds no buttons.
    /// </summary>
    [Parameter] public bool ShowGridAction { get; set; } = true;
    /// <summary>
    /// When false, the loaded list is narrowed to documents whose ShowStudentProfile flag is set.
    /// When true, every returned document is kept.
    /// </summary>
    [Parameter] public bool ShowStudentCertificate { get; set; } = true;

    /// <summary>
    /// Items per page in the mobile list view. The desktop grid does not use it.
    /// </summary>
    [Parameter] public int ListViewPageSize { get; set; } = 3;

    /// <summary>
    /// The injected services are declared nullable, but most are dereferenced with the
    /// null-forgiving operator, so the component needs each of them registered.
    /// </summary>
    [Inject] public ITemplateDesignClient? TemplateDesignClient { get; set; }
    [Inject] public IJSRuntime? JsRuntime { get; set; }
    [Inject] public ICertificateDescriptionsClient? CertificateDescriptionsClient { get; set; }
    [Inject] public ICertificateClient? CertificateClient { get; set; }
    [Inject] public IStorageClient? StorageClient { get; set; }
    [Inject] public IStudentInfoesClient? StudentInfoesClient { get; set; }
    [Inject] public IToastService? ToastService { get; set; }
    [Inject] public ILocalStorageService? LocalStorageService { get; set; }
    [Inject] public IPreviewer? Previewer { get; set; }
    /// <summary>
    /// Identifies whose documents are loaded and deleted, and is sent as text in the upload
    /// request's Value.
    /// </summary>
    [Parameter] public int StudentId { get; set; }
    [Parameter] public StudentInfoDto? PdfStudentInfo { get; set; }
    /// <summary>
    /// Together with ApplicationUrl and MenuUrl, each prefixed with a slash, this selects the
    /// sub-menu. For example, "students" becomes "/students". The sub-menu's actions fill the
    /// toolbar and its permissions gate the edit and delete buttons.
    /// </summary>
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string? ApplicationUrl { get; set; }
    [Parameter] public string? MenuUrl { get; set; }

    /// <summary>
    /// Static mode renders no toolbar and no edit or delete buttons, and makes tapping a mobile
    /// list item open the document.
    /// </summary>
    [Parameter] public bool ShowStaticActionsOnly { get; set; }

    /// <summary>
    /// Optional parent handler that receives a PDF URL instead of a browser download. It is used
    /// only when ScomsConfig.UseServerStorageInMobileForExport is on.
    /// </summary>
    [Parameter] public Func<string, Task>? OnPdfExport { get; set; }

    /// <summary>
    /// StudentMain feeds the DOB certificate. It, StudentDetails and Address are all passed through
    /// to the certificate entry form.
    /// </summary>
    [Parameter] public DtoForStudentMain StudentMain { get; set; } = default!;
    [Parameter] public DtoForStudentDetail StudentDetails { get; set; } = default!;
    [Parameter] public string Address { get; set; } = default!;
    /// <summary>
    /// The current list bound to the grid or list view. It is replaced only by a successful load,
    /// so it stays null until then.
    /// </summary>
    public List<DtoForStudentDocuments>? StudentDocuments { get; set; }
    /// <summary>
    /// Set by ShowEntryPanel or OpenDeleteConfirmationDialog. The panel's Description box writes
    /// into it, and the submit and delete handlers read its Sno, DocUrl and Description.
    /// </summary>
    public DtoForStudentDocuments? StudentDocument { get; set; }
    /// <summary>
    /// This holds the multipart form built across UploadDocument and HandlePanelSubmitAsync. It
    /// persists between those calls until the panel is opened again or a successful upload
    /// replaces it.
    /// </summary>
    public MultipartFormDataContent DataContext { get; set; } = new();
    /// <summary>
    /// Read from local storage under "orgnInfo". It supplies the staff ID for CreatedBy and
    /// UpdatedBy, the tenant ID and the certificate address format; each use falls back to 0, null
    /// or default when a value is absent.
    /// </summary>
    public DtosForOrgnAuthResponse? AuthResponse { get; set; }
    /// <summary>
    /// While true, BuildRenderTree stops after the toolbar, so neither the list nor any dialog is
    /// in the tree.
    /// </summary>
    public bool ShowSpinner { get; set; }
    public bool ShowPanel { get; set; }
    /// <summary>
    /// Panel title and primary-button text and state are set when the panel opens and switched to a
    /// busy label while a submit is running.
    /// </summary>
    public string? PrimaryButtonText { get; set; }
    public string? PanelTitle { get; set; }
    public bool DisablePrimaryButton { get; set; }
    /// <summary>
    /// True when the panel was opened for a document with Sno above zero. It selects the request
    /// Id, whether CreatedBy is sent, and the button and toast wording.
    /// </summary>
    public bool IsUpdate { get; set; }
    /// <summary>
    /// State of the delete confirmation dialog; the button text changes to "Deleting..." and the
    /// button is disabled while the delete request runs.
    /// </summary>
    public bool ShowDeleteConfirmationDialog { get; set; }
    public bool DisableDeleteConfirmationPrimaryBtn { get; set; }
    public string DeleteConfirmationPrimaryBtnText { get; set; } = default!;
    public DtoForSubMenus? SubMenu { get; set; }
    /// <summary>
    /// The certificate entry form is rendered only while this is true, so closing it discards the
    /// form's state.
    /// </summary>
    public bool ShowCertificateEntryPanel { get; set; }
    /// <summary>
    /// The URL shown by the image preview dialog, which is visible while ShowImagePreviewDialog is
    /// true.
    /// </summary>
    public string? ImageForPreview { get; set; }
    public bool ShowImagePreviewDialog { get; set; }
    /// <summary>
    /// Detected once during initialization. It switches between list and grid, hides the search
    /// box, and sends PDFs to download instead of the previewer.
    /// </summary>
    public bool IsMobileDevice { get; set; }
    /// <summary>
    /// Adds a centered spinner while a DOB certificate is generated, without hiding the rest of the
    /// UI.
    /// </summary>
    public bool ShowPdfSpinner { get; set; }

    /// <summary>
    /// The sub-menu is resolved before the first await, so the first render already has the toolbar
    /// actions with the spinner on. Each later step waits for the previous one, and a failure skips
    /// the rest, including the document load. LoadStudentDocumentsAsync catches its own errors, so
    /// the catches here see only local storage or JS interop failures.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            this.ShowSpinner = true;
            this.SubMenu = MenuService.GetSubMenu("/" + this.ApplicationUrl, "/" + this.MenuUrl, this.SubMenuId);
            this.AuthResponse = await this.LocalStorageService!.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
            // Calls the page's isMobileDevice JS function. A JS failure lands in the general
            // catch, shows its message, and the list is never loaded.
            this.IsMobileDevice = await this.JsRuntime!.InvokeAsync<bool>("isMobileDevice").ConfigureAwait(false);
            await this.LoadStudentDocumentsAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, this.ToastService!);
        }
        catch (Exception e)
        {
            this.ToastService?.ShowError(e.Message);
        }
        finally
        {
            // Clears the spinner on every path; the framework re-renders once OnInitializedAsync
            // completes.
            this.ShowSpinner = false;
        }
    }

    /// <summary>
    /// Fetches the student's documents, applies the ShowStudentCertificate filter and redraws. For
    /// example, if four documents come back, one with ShowStudentProfile false, and
    /// ShowStudentCertificate is off, three rows are shown. Errors appear as toasts and leave the
    /// previous list untouched.
    /// </summary>
    private async Task LoadStudentDocumentsAsync()
             {
                 try
                 {
                     this.ShowSpinner = true;
                     var studentDocuments = await this.StudentInfoesClient!.GetDocumentsAsync(this.StudentId).ConfigureAwait(false);

                     this.StudentDocuments = this.ShowStudentCertificate ? studentDocuments : studentDocuments.Where(x => x.ShowStudentProfile).ToList();

                     // Because awaits use ConfigureAwait(false), the code may resume off the
                     // renderer's context, so redraws go through InvokeAsync instead of calling
                     // StateHasChanged directly.
                     await this.InvokeAsync(() => this.StateHasChanged()).ConfigureAwait(false);
                 }
                 catch (HttpRequestException ex)
                 {
                     HandleException.HttpRequestException(ex, this.ToastService!);
                 }
                 catch (Exception e)
                 {
                     this.ToastService?.ShowError(e.Message);
                 }
                 finally
                 {
                     this.ShowSpinner = false;
                     // Redraws again with the spinner off, after success and failure alike.
                     await this.InvokeAsync(() => this.StateHasChanged()).ConfigureAwait(false);
                 }
             }

    /// <summary>
    /// Prepares the shared add/update panel. A Sno above zero marks an existing document, so the
    /// fresh DTO from OnAddBtnClicked opens in add mode. For example, a row with Sno 12 gives the
    /// title "Update Document", the button text "Update" and IsUpdate true.
    /// </summary>
    private void ShowEntryPanel(DtoForStudentDocuments studentDocument)
    {
        this.PanelTitle = studentDocument.Sno > 0 ? "Update Document" : "Add Document";
        this.DisablePrimaryButton = false;
        this.PrimaryButtonText = studentDocument.Sno > 0 ? "Update" : "Add";
        this.IsUpdate = studentDocument.Sno > 0;
        this.StudentDocument = studentDocument;
        // Each opening starts an empty form, so no file of a cancelled or failed upload is sent
        // with this document.
        this.DataContext = new MultipartFormDataContent();
        this.ShowPanel = true;
    }

    /// <summary>
    /// The panel's OnClose handler: false means cancel and true means submit. On submit it disables
    /// the button, appends the JSON metadata to the form that already holds any chosen file,
    /// uploads it and, on success, reloads the list. The finally block closes the panel on every
    /// path, including a failed response, whose message appears as a toast.
    /// </summary>
    private async Task HandlePanelSubmitAsync(bool status)
    {
        try
        {
            // Cancelling closes the panel and leaves DataContext alone; the next ShowEntryPanel
            // replaces it.
            if (!status)
            {
                this.ShowPanel = false;
                return;
            }

            this.DisablePrimaryButton = true;
            this.PrimaryButtonText = this.IsUpdate ? "Updating..." : "Adding...";

            // Id is the document's Sno only when updating, so a new document is sent with 0. Value
            // carries the student ID as text, and ShowStudentProfile is always true for uploads
            // from here.
            var uploadRequest = new DtoForFileUpload
            {
                Id = this.IsUpdate ? this.StudentDocument?.Sno ?? 0 : 0,
                RequestFor = FileRequestFor.Student,
                SubRequestType = FileSubRequestType.StudentDocuments,
                Value = this.StudentId.ToString(),
                Description = this.StudentDocument?.Description,
                OfficeId = ScomsConfig.OfficeId,
                YearId = ScomsConfig.UserYear,
                UpdatedBy = this.AuthResponse?.EmployeeInfo?.StaffId ?? 0,
                TenantId = this.AuthResponse?.OrgnId.ToString(),
                ShowStudentProfile = true
            };

            // CreatedBy is set only for new documents, while updates send just UpdatedBy. Both
            // fall back to 0 when no staff record is stored.
            if (!this.IsUpdate)
                uploadRequest.CreatedBy = this.AuthResponse?.EmployeeInfo?.StaffId ?? 0;

            // The metadata travels as a JSON string part named uploadRequest, next to any "files"
            // parts added by UploadDocument.
            this.DataContext.Add(new StringContent(JsonSerializer.Serialize(uploadRequest)), "uploadRequest");

            var response = await this.StorageClient!.UploadFileAsync(this.DataContext).ConfigureAwait(false);

            // A failed response returns early. The finally block still closes the panel, and the
            // list is not reloaded.
            if (!response.IsSuccess)
            {
                this.ToastService?.ShowError(response.Message);
                return;
            }

            // The toast wording follows IsUpdate, so it is fixed for the whole submit.
            this.ToastService?.ShowSuccess(this.IsUpdate ? "Document uploaded successfully!" : "Document added successfully!");
            this.ShowPanel = false;

            // The list is reloaded before the form is replaced, so the new document appears as
            // soon as the reload finishes.
            await this.LoadStudentDocumentsAsync().ConfigureAwait(false);
            // The form is replaced after a successful upload and reload, and again when the panel
            // opens, so the next upload starts with no leftover parts. After an error or a failed
            // response, the parts already added stay in the form until then.
            this.DataContext = new MultipartFormDataContent();
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, this.ToastService!);
        }
        catch (Exception ex)
        {
            this.ToastService?.ShowError(ex.Message);
        }
        finally
        {
            this.ShowPanel = false;
        }
    }

    /// <summary>
    /// Handles the picker's change event and adds only the first selected file to DataContext, as a
    /// part named files with the file's own content type and name. Each change event adds another
    /// part, so picking twice before submitting sends two files. The read limit is 10,240,000
    /// bytes, about 9.8 MiB. The stream is opened here but read only when UploadFileAsync sends the
    /// form.
    /// </summary>
    private void UploadDocument(InputFileChangeEventArgs e)
    {
        var file = e.GetMultipleFiles().FirstOrDefault();

        var fileContent =
            new StreamContent(file!.OpenReadStream(10240000));
        fileContent.Headers.ContentType = new MediaTypeHeaderValue(file.ContentType);
        this.DataContext.Add(content: fileContent, name: "\"files\"", fileName: file.Name);
    }

    /// <summary>
    /// Deletes the stored file at StudentDocument's DocUrl. StudentDocument is read when this runs,
    /// not when it is scheduled.
    /// </summary>
    private async Task RemoveStorageDocumentAsync()
    {
        await this.StorageClient!.RemoveFileAsync(this.StudentDocument?.DocUrl).ConfigureAwait(false);
    }

    /// <summary>
    /// Records the target and resets the button before showing the dialog, so an earlier
    /// "Deleting..." state does not carry over.
    /// </summary>
    private void OpenDeleteConfirmationDialog(DtoForStudentDocuments studentDocument)
    {
        this.StudentDocument = studentDocument;
        this.DeleteConfirmationPrimaryBtnText = "Delete";
        this.DisableDeleteConfirmationPrimaryBtn = false;
        this.ShowDeleteConfirmationDialog = true;
    }

    /// <summary>
    /// The delete dialog's OnClose handler. It removes the database record by student ID, DocUrl
    /// and Sno first. It then starts the storage deletion on the thread pool without awaiting it,
    /// so the toast and reload do not wait for it and nothing here observes its outcome. Only the
    /// success path closes the dialog.
    /// </summary>
    private async Task HandleDeleteConfirmationAsync(bool status)
    {
        // Cancelling only hides the dialog; StudentDocument keeps the last target until another
        // panel or dialog sets it.
        if (!status)
        {
            this.ShowDeleteConfirmationDialog = false;

            return;
        }

        try
        {
            this.DeleteConfirmationPrimaryBtnText = "Deleting...";
            this.DisableDeleteConfirmationPrimaryBtn = true;
            await this.StudentInfoesClient!.RemoveDocumentAsync(this.StudentId, this.StudentDocument?.DocUrl,
                (this.StudentDocument?.Sno).Value).ConfigureAwait(false);

            _ = Task.Run(this.RemoveStorageDocumentAsync);
            this.ToastService!.ShowSuccess("Document deleted successfully.");
            this.ShowDeleteConfirmationDialog = false;
            await this.LoadStudentDocumentsAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, this.ToastService!);
        }
        catch (Exception e)
        {
            this.ToastService!.ShowError(e.Message);
        }
    }

    /// <summary>
    /// Opens the panel in add mode with a new, empty document.
    /// </summary>
    private void OnAddBtnClicked()
    {
        this.ShowEntryPanel(new DtoForStudentDocuments());
    }

    /// <summary>
    /// Shows the certificate entry form and requests a redraw through InvokeAsync without awaiting
    /// it.
    /// </summary>
    private void OpenCertificateEntryPanel()
    {
        this.ShowCertificateEntryPanel = true;
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Close handler of the certificate form: both outcomes hide the form, and only a true result
    /// reloads the list to pick up any change.
    /// </summary>
    private async Task SubmitCertificateAsync(bool status)
    {
        if (!status)
        {
            this.ShowCertificateEntryPanel = false;
            return;
        }

        this.ShowCertificateEntryPanel = false;
        await this.LoadStudentDocumentsAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// When server-side export is enabled and a parent handler is set, only the URL goes to
    /// OnPdfExport and fileName is unused. Otherwise the browser function triggerFileDownload
    /// receives the name and the URL.
    /// </summary>
    private async Task DownloadPdfAsync(string pdfUrl, string fileName)
    {
        if (ScomsConfig.UseServerStorageInMobileForExport && this.OnPdfExport != null)
        {
            await this.OnPdfExport(pdfUrl).ConfigureAwait(false);

            return;
        }

        // Default JS download
        await this.JsRuntime!.InvokeVoidAsync("triggerFileDownload", fileName, pdfUrl).ConfigureAwait(false);
    }

    /// <summary>
    /// Picks how to open a document from its URL extension, lower-cased. For example, "scan.JPG"
    /// yields "jpg", which is checked as ".jpg" against ScomsConfig.ImageExtensions and, if
    /// present, shown in the image dialog. "notes.PDF" yields "pdf", which is downloaded on mobile
    /// and opened in the previewer elsewhere. Any other extension, such as "docx", is downloaded.
    /// </summary>
    private async Task OnViewDocumentAsync(string? docUrl)
    {
        var extension = Path.GetExtension(docUrl)?.TrimStart('.').ToLower();
        if (ScomsConfig.ImageExtensions.Contains($".{extension}"))
        {
            this.OpenImageForPreview(docUrl);
            return;
        }

        if (extension == "pdf")
        {
            if (this.IsMobileDevice)
            {
                await this.DownloadPdfAsync(docUrl!, "Document").ConfigureAwait(false);
            }
            else
            {
                this.Previewer!.OpenPreviewer(docUrl!, "PDF Previewer");
            }

            return;
        }

        await this.DownloadPdfAsync(docUrl!, "Document").ConfigureAwait(false);
    }

    /// <summary>
    /// Sets the URL before raising the flag; the dialog reads ImageForPreview on the next render.
    /// </summary>
    private void OpenImageForPreview(string? imageUrl)
    {
        this.ImageForPreview = imageUrl;
        this.ShowImagePreviewDialog = true;
    }

    /// <summary>
    /// Tapping a mobile list item opens the document only in static mode. Otherwise a tap does
    /// nothing and the item's own buttons do the work.
    /// </summary>
    private async Task OnDocumentItemClickedAsync(DtoForStudentDocuments document)
    {
        if (!this.ShowStaticActionsOnly)
            return;

        await this.OnViewDocumentAsync(document?.DocUrl).ConfigureAwait(false);
    }

    /// <summary>
    /// Builds a DOB certificate in the browser. It fetches the office's default certificate
    /// template and fills a CertificateDto from StudentMain, the first student detail and the login
    /// info. It then passes both to the JS function generateCertificatePdf and opens the returned
    /// URL in the previewer.
    /// </summary>
    private async Task GenerateDobCertificateAsync()
    {
        try
        {
            this.ShowPdfSpinner = true;
            var certificate = await this.TemplateDesignClient!.GetDefaultTemplateAsync(ScomsConfig.OfficeId,
                TemplateType.Certificate).ConfigureAwait(false);

            // Stops when there is no TemplateMaster or when ReceiptTemplate is an empty
            // collection. A null ReceiptTemplate passes this test, because null == false is false.
            if (certificate?.TemplateMaster == null || certificate.ReceiptTemplate?.Any() == false)
            {
                this.ToastService!.ShowError("DOB Certificate template is missing, please design the certificate template first, or contact with service provider.");
                return;
            }

            // Only the first detail row is used, and only for ClassName.
            var studentDetail = this.StudentMain?.StudentDetails?.FirstOrDefault() ?? null;
            // Issue dates use local time and print dates use UTC; each is written as the Nepali
            // date followed by the Gregorian date in yyyy/MM/dd. Every pronoun field takes the
            // male form only when Gender equals GenderTypes.Male.ToString() exactly; any other
            // value, including null, gives the female form. DobAd converts Dob with
            // NepaliDate.Parse and is empty when Dob is blank. ProfilePicture joins the configured
            // base URL and the photo name, or stays empty.
            var certificateInfo = new CertificateDto
            {
                StudentId = this.StudentMain!.StudentID,
                IssuedDate = NepaliDate.Now.ToString(),
                IssuedDateAdBs = NepaliDate.Now + " B.S. (" + DateTime.Now.ToString("yyyy/MM/dd") + " A.D. )",
                StudentName = this.StudentMain?.FirstName + " " + this.StudentMain?.LastName,
                FatherName = this.StudentMain?.Parent?.PFirstName + " " + this.StudentMain?.Parent?.PLastName,
                MotherName = this.StudentMain?.Parent?.MFirstName + " " + this.StudentMain?.Parent?.MLastName,
                Address = CYRODEX.Shared.StringHelper.AddressHelper.GenerateAddress(
                    this.StudentMain?.Parent?.ZoneName,
                    this.StudentMain?.Parent?.DistrictName,
                    this.StudentMain?.Parent?.VdcName,
                    this.StudentMain?.Parent?.WardNo.ToString(),
                    string.Empty,
                    this.AuthResponse?.TenantOfficesProfile?.AddressFormatting ?? default
                ),
                AdmissionYear = this.StudentMain?.AdmissionYear,
                ClassName = studentDetail?.ClassName,
                MissMaster =
                    this.StudentMain?.Gender == GenderTypes.Male.ToString() ? "Mr." : "Miss",
                SheHe = this.StudentMain?.Gender == GenderTypes.Male.ToString() ? "He" : "She",
                LowerSheHe = this.StudentMain?.Gender == GenderTypes.Male.ToString() ? "he" : "she",
                HerHis = this.StudentMain?.Gender == GenderTypes.Male.ToString() ? "His" : "Her",
                LowerHerHis = this.StudentMain?.Gender == GenderTypes.Male.ToString() ? "his" : "her",
                HerHim = this.StudentMain?.Gender == GenderTypes.Male.ToString() ? "Him" : "Her",
                LowerHerHim = this.StudentMain?.Gender == GenderTypes.Male.ToString() ? "him" : "her",
                SonDaughter = this.StudentMain?.Gender == GenderTypes.Male.ToString() ? "son" : "daughter",
                Dob = this.StudentMain?.Dob,
                EmisNo = this.StudentMain?.EmisNo,
                ParentName = $"{this.StudentMain?.Parent?.PFirstName} {this.StudentMain?.Parent?.PLastName} & {this.StudentMain?.Parent?.MFirstName} {this.StudentMain?.Parent?.MLastName}",
                PrintDate = Extensions.ToNepaliDate(DateTime.UtcNow).ToString(),
                PrintDateBsAd = Extensions.ToNepaliDate(DateTime.UtcNow) + " B.S. (" + DateTime.UtcNow.ToString("yyyy/MM/dd") + " A.D. )",
                DobAd = !string.IsNullOrWhiteSpace(this.StudentMain?.Dob) ? NepaliDate.Parse(this.StudentMain?.Dob).EnglishDate.ToString("yyyy/MM/dd") : string.Empty,
                ProfilePicture = string.IsNullOrWhiteSpace(this.StudentMain?.Photo) ? string.Empty : $"{ScomsConfig.StudentProfilePictureBaseUrl}{this.StudentMain?.Photo}"
            };
            // The JS side returns a URL for the generated PDF. A JSException from it is caught
            // before the general handler and reported with a fixed retry message instead of its
            // own text.
            string pdfUrl = await this.JsRuntime!.InvokeAsync<string>("generateCertificatePdf", certificateInfo, certificate.TemplateMaster,
                certificate.ReceiptTemplate).ConfigureAwait(false);
            this.Previewer!.OpenPreviewer(pdfUrl, "Certificate");
        }
        catch (JSException)
        {
            this.ToastService!.ShowError("Error while generating certificate, please try again.");
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, this.ToastService!);
        }
        catch (Exception e)
        {
            this.ToastService!.ShowError(e.Message);
        }
        finally
        {
            // Runs on every path, including the early return for a missing template, so the
            // certificate spinner is always cleared.
            this.ShowPdfSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Builds the UI by hand with fixed sequence numbers, which the renderer uses to match elements
    /// between renders; numbers inside loops and templates repeat for each item. The order is the
    /// optional PDF spinner, then the toolbar unless in static mode, then either the loading
    /// spinner, which ends the build, or the list or grid. The add/update panel, delete dialog,
    /// certificate form and image dialog come last.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (this.ShowPdfSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.AddComponentParameter(1, "Centered", true);
            builder.AddComponentParameter(2, "Label", "Generating Certificate");
            builder.CloseComponent();
        }

        if (!this.ShowStaticActionsOnly)
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card mt-1");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "card-header py-1 px-2");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "d-flex gap-1 flex-column flex-md-row align-items-md-center");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "d-flex gap-1");
            // One button per sub-menu action. ActionService receives this component with the
            // action's Function to run on click, and with its Method to decide whether the button
            // is disabled.
            foreach (var action in this.SubMenu?.Actions!)
            {
                builder.OpenComponent<ScomsButton>(11);
                builder.AddComponentParameter(12, "Title", action?.Title);
                builder.AddComponentParameter(13, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddComponentParameter(14, "ButtonClass", action?.ButtonClass);
                builder.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                builder.AddComponentParameter(16, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                // The button's content is just the action's icon element.
                builder.AddAttribute(17, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(18, "i");
                    content.AddAttribute(19, "class", action?.Icon);
                    content.CloseElement();
                }));
                builder.CloseComponent();
            }

            builder.CloseElement();

            // Search is desktop only because it filters through the grid reference, which exists
            // only when the grid is rendered.
            if (!this.IsMobileDevice)
            {
                builder.AddMarkupContent(20, "<div class=\"mx-auto\"></div>");
                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "flex-grow-1 flex-md-grow-0");
                builder.OpenComponent<ScomsTextBox>(23);
                builder.AddComponentParameter(24, "Placeholder", "Search");
                // Each keystroke's text goes to the grid's Search.
                builder.AddComponentParameter(25, "OnInput", EventCallback.Factory.Create<string>(this, (string text) => this.StudentDocumentsGrid!.Search(text)));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        // Returning here leaves out the list and every dialog while loading, so they reappear only
        // after the load finishes.
        if (this.ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(26);
            builder.CloseComponent();
            return;
        }

        // On mobile the documents show as a paged list. OnListItemClick routes taps to
        // OnDocumentItemClickedAsync, which acts only in static mode.
        if (this.IsMobileDevice)
        {
            builder.OpenComponent<ScomsListViewComponent<DtoForStudentDocuments>>(27);
            builder.AddComponentParameter(28, "OnListItemClick", EventCallback.Factory.Create<DtoForStudentDocuments>(this, this.OnDocumentItemClickedAsync));
            builder.AddComponentParameter(29, "DividerWidth", "94%");
            builder.AddComponentParameter(30, "DataSource", this.StudentDocuments);
            builder.AddComponentParameter(31, "EnablePagination", true);
            builder.AddComponentParameter(32, "PageSize", this.ListViewPageSize);
            builder.AddComponentParameter(33, "CssClass", "mt-1");
            builder.AddComponentParameter(34, "Style", "background-color: whitesmoke");
            // Each item shows its description and a view/download button. Outside static mode it
            // adds edit and delete buttons gated by the sub-menu's Update and Delete permissions;
            // a null permission list hides both.
            builder.AddAttribute(35, "Template", (RenderFragment<DtoForStudentDocuments>)(context => content =>
            {
                content.OpenElement(36, "div");
                content.AddAttribute(37, "class", "d-flex gap-2 align-items-center py-2");
                content.OpenElement(38, "div");
                content.AddAttribute(39, "class", "flex-grow-1");
                content.OpenElement(40, "p");
                content.AddMarkupContent(41, "<strong>Description: </strong> ");
                content.AddContent(42, context?.Description);
                content.CloseElement();
                content.CloseElement();
                content.OpenElement(44, "div");
                content.AddAttribute(45, "class", "d-flex align-items-center gap-1");
                content.OpenComponent<ScomsButton>(46);
                content.AddComponentParameter(47, "ButtonClass", "m-0 p-0 brand-color");
                content.AddComponentParameter(48, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => this.OnViewDocumentAsync(context?.DocUrl)));
                content.AddAttribute(49, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(50, "<i class=\"fa fa-download\"></i>")));
                content.CloseComponent();
                if (!this.ShowStaticActionsOnly)
                {
                    if (this.SubMenu!.OperationPermissions?.Contains(PermissionType.Update) ?? false)
                    {
                        content.OpenComponent<ScomsButton>(51);
                        content.AddComponentParameter(52, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => this.ShowEntryPanel(context)));
                        content.AddComponentParameter(53, "ButtonClass", "border-0 p-0 m-0 brand-color");
                        content.AddAttribute(54, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(55, "<i class=\"fa fa-edit\"></i>")));
                        content.CloseComponent();
                    }

                    if (this.SubMenu!.OperationPermissions?.Contains(PermissionType.Delete) ?? false)
                    {
                        content.OpenComponent<ScomsButton>(56);
                        content.AddComponentParameter(57, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => this.OpenDeleteConfirmationDialog(context)));
                        content.AddComponentParameter(58, "ButtonClass", "border-0 p-0 m-0 text-danger");
                        content.AddAttribute(59, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(60, "<i class=\"fa fa-trash\"></i>")));
                        content.CloseComponent();
                    }
                }

                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();
        }
        else
        {
            // The desktop grid binds the same list. SelectionMode and the serial-number flag are
            // passed straight to ScomsGrid.
            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "maintain_table");
            builder.OpenComponent<ScomsGrid<DtoForStudentDocuments>>(63);
            builder.AddComponentParameter(64, "DataSource", this.StudentDocuments);
            builder.AddComponentParameter(65, "SelectionMode", true);
            builder.AddComponentParameter(66, "ShowSerialNumber", this.ShowGridSerialNo);
            // Header cells use the same flags in the same order as the row cells below, so the
            // columns line up.
            builder.AddAttribute(67, "GridHeader", (RenderFragment)(header =>
            {
                if (this.ShowGridDocument)
                    header.AddMarkupContent(68, "<th>Document</th>");
                if (this.ShowGridDate)
                    header.AddMarkupContent(69, "<th>Date</th>");
                if (this.ShowGridDescription)
                    header.AddMarkupContent(70, "<th>Description</th>");
                if (this.ShowGridUpdatedBy)
                    header.AddMarkupContent(71, "<th>Updated By</th>");
                if (this.ShowGridUpdatedDateTime)
                    header.AddMarkupContent(72, "<th>Updated Date Time</th>");
                if (this.ShowGridAction)
                    header.AddMarkupContent(73, "<th>Action</th>");
            }));
            builder.AddAttribute(74, "GridRow", (RenderFragment<DtoForStudentDocuments>)(context => row =>
            {
                if (this.ShowGridDocument)
                {
                    row.OpenElement(75, "td");
                    row.OpenElement(76, "button");
                    row.AddAttribute(77, "class", "btn btn-sm btn-link");
                    // The click handler is attached as an EventCallback on a plain button, so it
                    // runs through this component and triggers its re-render.
                    row.AddAttribute(78, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => this.OnViewDocumentAsync(context?.DocUrl)));
                    row.AddContent(79, "View Document");
                    row.CloseElement();
                    row.CloseElement();
                }

                if (this.ShowGridDate)
                {
                    row.OpenElement(80, "td");
                    row.AddContent(81, context?.SaveDate);
                    row.CloseElement();
                }

                if (this.ShowGridDescription)
                {
                    row.OpenElement(82, "td");
                    row.AddContent(83, context?.Description);
                    row.CloseElement();
                }

                if (this.ShowGridUpdatedBy)
                {
                    row.OpenElement(84, "td");
                    row.AddContent(85, context?.UpdatedBy);
                    row.CloseElement();
                }

                if (this.ShowGridUpdatedDateTime)
                {
                    row.OpenElement(86, "td");
                    // UpdatedDateTime goes through TimeZoneHelper.GetLocalTimeFromUtc and then the
                    // application's date-time format.
                    row.AddContent(87, StringHelper.GetScomsDateTimeFormat(TimeZoneHelper.GetLocalTimeFromUtc(context.UpdatedDateTime)));
                    row.CloseElement();
                }

                if (this.ShowGridAction)
                {
                    row.OpenElement(88, "td");
                    row.OpenElement(89, "div");
                    row.AddAttribute(90, "class", "d-flex gap-1");
                    // In static mode the Action cell still renders, but with an empty container.
                    if (!this.ShowStaticActionsOnly)
                    {
                        if (this.SubMenu!.OperationPermissions?.Contains(PermissionType.Update) ?? false)
                        {
                            row.OpenComponent<ScomsButton>(91);
                            row.AddComponentParameter(92, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => this.ShowEntryPanel(context)));
                            row.AddComponentParameter(93, "ButtonClass", "border-0 p-0 m-0 brand-color");
                            row.AddAttribute(94, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(95, "<i class=\"fa fa-edit\"></i>")));
                            row.CloseComponent();
                        }

                        if (this.SubMenu!.OperationPermissions?.Contains(PermissionType.Delete) ?? false)
                        {
                            row.OpenComponent<ScomsButton>(96);
                            row.AddComponentParameter(97, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => this.OpenDeleteConfirmationDialog(context)));
                            row.AddComponentParameter(98, "ButtonClass", "border-0 p-0 m-0 text-danger");
                            row.AddAttribute(99, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(100, "<i class=\"fa fa-trash\"></i>")));
                            row.CloseComponent();
                        }
                    }

                    row.CloseElement();
                    row.CloseElement();
                }
            }));
            // Captures the grid instance for the search box; the capture happens on each render of
            // the grid.
            builder.AddComponentReferenceCapture(101, value => this.StudentDocumentsGrid = (ScomsGrid<DtoForStudentDocuments>)value);
            builder.CloseComponent();
            builder.CloseElement();
        }

        // The add/update side panel. Its single OnClose callback handles both cancel and submit,
        // and ShowPanel controls its visibility.
        builder.OpenComponent<ScomsDialog>(102);
        builder.AddComponentParameter(103, "ShowAsPanel", true);
        builder.AddComponentParameter(104, "Width", "300px");
        builder.AddComponentParameter(105, "PrimaryButtonText", this.PrimaryButtonText);
        builder.AddComponentParameter(106, "DisablePrimaryButton", this.DisablePrimaryButton);
        builder.AddComponentParameter(107, "ThemeColor", this.ThemeColor);
        builder.AddComponentParameter(108, "OnClose", EventCallback.Factory.Create<bool>(this, this.HandlePanelSubmitAsync));
        builder.AddComponentParameter(109, "ShowDialog", this.ShowPanel);
        builder.AddAttribute(110, "Title", (RenderFragment)(title => title.AddContent(111, this.PanelTitle)));
        builder.AddAttribute(112, "ChildContent", (RenderFragment)(content =>
        {
            // An existing document's URL is shown as an image above the picker; new documents have
            // no URL, so nothing is shown.
            if (!string.IsNullOrWhiteSpace(this.StudentDocument?.DocUrl))
            {
                content.OpenElement(113, "img");
                content.AddAttribute(114, "src", this.StudentDocument?.DocUrl);
                content.AddAttribute(115, "alt");
                content.AddAttribute(116, "class", "img-fluid");
                content.CloseElement();
            }

            // The picker sends change events to UploadDocument, and its SelectedTemplate lists the
            // names of the chosen files.
            content.OpenComponent<ScomsFileUpload<IReadOnlyList<IBrowserFile>>>(117);
            content.AddComponentParameter(118, "AppendMultipleFiles", true);
            content.AddComponentParameter(119, "UploadButtonText", "Browse Document");
            content.AddComponentParameter(120, "OnFilesChanged", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, this.UploadDocument));
            content.AddAttribute(121, "SelectedTemplate", (RenderFragment<IReadOnlyList<IBrowserFile>>)(files => selected =>
            {
                foreach (var file in files)
                {
                    selected.OpenElement(122, "p");
                    selected.AddContent(123, file?.Name);
                    selected.CloseElement();
                }
            }));
            content.CloseComponent();
            content.OpenElement(125, "div");
            content.AddAttribute(126, "class", "mt-1");
            content.OpenComponent<ScomsTextBox>(127);
            content.AddComponentParameter(128, "Label", "Description");
            content.AddComponentParameter(129, "Placeholder", "Description");
            content.AddComponentParameter(130, "Multiline", true);
            content.AddComponentParameter(131, "MultilineRow", "3");
            content.AddComponentParameter(132, "FloatingLabel", true);
            // Description is bound two-way into StudentDocument, which the submit handler reads.
            // StudentDocument must be non-null whenever this content renders.
            content.AddComponentParameter(133, "Value", this.StudentDocument!.Description);
            content.AddComponentParameter(134, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => this.StudentDocument!.Description = value));
            content.CloseComponent();
            content.CloseElement();
        }));
        builder.CloseComponent();

        // Delete confirmation dialog. Its OnClose runs HandleDeleteConfirmationAsync with the
        // user's choice.
        builder.OpenComponent<ScomsDialog>(135);
        builder.AddComponentParameter(136, "ShowDialog", this.ShowDeleteConfirmationDialog);
        builder.AddComponentParameter(137, "PrimaryButtonText", this.DeleteConfirmationPrimaryBtnText);
        builder.AddComponentParameter(138, "DisablePrimaryButton", this.DisableDeleteConfirmationPrimaryBtn);
        builder.AddComponentParameter(139, "OnClose", EventCallback.Factory.Create<bool>(this, this.HandleDeleteConfirmationAsync));
        builder.AddAttribute(140, "Title", (RenderFragment)(title => title.AddContent(141, "Confirmation")));
        builder.AddAttribute(142, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(143, "<p>Do you want to delete the document?</p>")));
        builder.CloseComponent();

        // The certificate form is created fresh each time the flag turns on. It receives the
        // student data and reports back through SubmitCertificateAsync.
        if (this.ShowCertificateEntryPanel)
        {
            builder.OpenComponent<CertificateGenerationEntryForm>(144);
            builder.AddComponentParameter(145, "UploadDocument", true);
            builder.AddComponentParameter(146, "StudentDetails", this.StudentDetails);
            builder.AddComponentParameter(147, "StudentMain", this.StudentMain);
            builder.AddComponentParameter(148, "Address", this.Address);
            builder.AddComponentParameter(149, "OnDialogClose", EventCallback.Factory.Create<bool>(this, this.SubmitCertificateAsync));
            builder.CloseComponent();
        }

        // Image preview dialog with no footer. Closing it only clears the flag, so ImageForPreview
        // keeps its last URL until the next preview.
        builder.OpenComponent<ScomsDialog>(150);
        builder.AddComponentParameter(151, "ShowDialog", this.ShowImagePreviewDialog);
        builder.AddComponentParameter(152, "ShowFooter", false);
        builder.AddComponentParameter(153, "Width", "500px");
        builder.AddComponentParameter(154, "OnClose", EventCallback.Factory.Create<bool>(this, () => this.ShowImagePreviewDialog = false));
        builder.AddAttribute(155, "Title", (RenderFragment)(title => title.AddContent(156, "Document")));
        builder.AddAttribute(157, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(158, "div");
            content.AddAttribute(159, "class", "d-flex justify-content-center");
            content.OpenElement(160, "img");
            content.AddAttribute(161, "src", this.ImageForPreview);
            content.AddAttribute(162, "alt", "Image Preview");
            content.AddAttribute(163, "width", "100%");
            content.AddAttribute(164, "height", "auto");
            content.AddAttribute(165, "style", "object-fit: cover; object-position: center;");
            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();
    }
}
