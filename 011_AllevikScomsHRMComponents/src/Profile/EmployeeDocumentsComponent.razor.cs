/*
 * Lets a user list, view, add, edit and delete one employee's documents. On init it looks up the
 * submenu, reads the stored organisation login info and loads the list. Every later save or delete
 * ends by reloading that list through RefreshDocumentsAsync. Adding and editing share one entry
 * panel: OpenEntryPanelAsync fills Document, UploadDocumentAsync gives it a file URL, and only
 * HandlePanelSubmitAsync sends it to the server. Viewing chooses an image dialog, a PDF previewer
 * or a download from the file extension, and errors from the list, save, delete and upload calls
 * are shown as toasts rather than thrown.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using NepDate;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM.Staff;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System.Net.Http.Headers;
using System.Text.Json;

namespace Allevik.Scoms.HRM.Components.Profile
{
    public partial class EmployeeDocumentsComponent
    {
        #region  Component Parameters
        
        /// <summary>
        /// Staff id whose documents are listed. It also becomes StaffId of new entries and the
        /// Value of upload requests, and the list call casts it to short.
        /// </summary>
        [Parameter]
        public int EmployeeId { get; set; }
        
        [Parameter]
        public Guid SubMenuId { get; set; }
        
        [Parameter]
        public string ApplicationUrl { get; set; }
        
        [Parameter]
        public string MenuUrl { get; set; }
        
        [Parameter]
        public string ThemeColor { get; set; } = ScomsConfig.ColorPalette.Primary;

        /// <summary>
        /// When true, clicking a list item opens that document through OnDocumentItemClickedAsync;
        /// when false such clicks do nothing.
        /// </summary>
        [Parameter]
        public bool ShowStaticActionsOnly { get; set; } = false;

        [Parameter]
        public int ListViewPageSize { get; set; } = 3;

        /// <summary>
        /// Receives the file URL in place of the JS download when
        /// ScomsConfig.UseServerStorageInMobileForExport is set; when null, the JS download is
        /// always used.
        /// </summary>
        [Parameter]
        public Func<string, Task>? OnPdfExport { get; set; }

        #endregion
        
        #region Component  Variables
        public bool ShowSpinner { get; set; }
        #endregion

        #region Bound Properties

        public IEnumerable<DtoForStaffDocument>? Documents { get; set; }
        public ScomsGridView<DtoForStaffDocument> DocumentsGridView { get; set; }
        public DtoForSubMenus SubMenu { get; set; }
        public string? ImageForPreview { get; set; }
        public bool ShowImagePreviewDialog { get; set; }
        public bool ShowDeleteConfirmationDialog { get; set; }
        public bool DisableDeleteConfirmationPrimaryBtn { get; set; }
        public string DeleteConfirmationPrimaryBtnText { get; set; }
        public bool DisablePrimaryButton { get; set; }
        /// <summary>
        /// Held from opening the delete dialog until its confirmation. Both the record delete and
        /// the later file removal read it.
        /// </summary>
        public DtoForStaffDocument? DocumentForDelete { get; set; }
        /// <summary>
        /// Entry edited in the panel. UploadDocumentAsync and HandlePanelSubmitAsync assume
        /// OpenEntryPanelAsync has already set it.
        /// </summary>
        public DtoForStaffDocument? Document { get; set; }
        public bool ShowPanel { get; set; }
        public string PrimaryButtonText { get; set; }
        public string PanelTitle { get; set; }
        public bool ShowPanelSpinner { get; set; }
        /// <summary>
        /// Supplies the StaffId written into the audit fields on save.
        /// </summary>
        public DtosForOrgnAuthResponse? AuthResponse { get; set; }
        #endregion

        #region  Life Cycle Methods

        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                // The menu and application URLs are given a leading slash before the lookup. The
                // markup shows no actions or row buttons when this lookup returns no submenu.
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
                // If this read throws, the catch skips RefreshDocumentsAsync, so the list stays
                // unloaded.
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                await RefreshDocumentsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException exception)
            {
                exception.HttpRequestException(ToastService);
            }
            catch (Exception exception)
            {
                ToastService.ShowError(exception.Message);
            }
            finally
            {
                // RefreshDocumentsAsync already clears the spinner; this also covers a failure
                // before it ran.
                ShowSpinner = false;
            }
        } 
        #endregion

        #region Component Events

        private async Task RefreshDocumentsAsync()
        {

            try
            {
                ShowSpinner = true;
                Documents = await DocumentsClient.GetStaffDocumentsAsync((short)EmployeeId).ConfigureAwait(false);
            }
            catch (HttpRequestException exception)
            {
                exception.HttpRequestException(ToastService);
            }
            catch (Exception exception)
            {
                ToastService.ShowError(exception.Message);
            }
            finally
            {
                ShowSpinner = false;
                // After ConfigureAwait(false) the code may no longer be on the renderer's context,
                // so the re-render goes through InvokeAsync. It runs after both success and
                // failure.
                await InvokeAsync(() => StateHasChanged()).ConfigureAwait(false);
            }
        }
        private async Task OnViewDocumentAsync(string docUrl)
        {
            // Example: ".../Scan.JPG" gives "jpg", which is checked as ".jpg" against
            // ScomsConfig.ImageExtensions. A URL with no extension gives an empty string and,
            // unless "." is listed, falls through to a download.
            var extension = Path.GetExtension(docUrl)?.TrimStart('.').ToLower();

            if (ScomsConfig.ImageExtensions.Contains($".{extension}"))
            {
                OpenImageForPreview(docUrl);
                return;
            }

            if (extension == "pdf")
            {
                // On mobile devices PDFs are downloaded instead of previewed.
                if (ScomsConfig.IsMobileDevice)
                {
                    await DownloadPdfAsync(docUrl, "Document").ConfigureAwait(false); 
                }
                else
                {
                   Previewer.OpenPreviewer(docUrl, "PDF Previewer"); 
                }
                return;
            }

            // Every other extension is downloaded under the name "Document".
            await DownloadPdfAsync(docUrl, "Document").ConfigureAwait(false);
        }
        private void OpenImageForPreview(string imageUrl)
        {
            ImageForPreview = imageUrl;
            ShowImagePreviewDialog = true;
        }
        /// <summary>
        /// Used for every downloaded type, not only PDFs. With the server-storage flag on and a
        /// callback set, only the URL is passed on and fileName goes unused.
        /// </summary>
        private async Task DownloadPdfAsync(string pdfUrl, string fileName)
        {
            if (ScomsConfig.UseServerStorageInMobileForExport && OnPdfExport is not null)
            {
                await OnPdfExport(pdfUrl).ConfigureAwait(false);
                return;
            }
            // Call JS interop to trigger the download
            await JsRuntime.InvokeVoidAsync("triggerFileDownload", fileName, pdfUrl).ConfigureAwait(false);
        }
        /// <summary>
        /// Resets the button, since an earlier confirmation leaves it disabled with the text
        /// "Deleting...".
        /// </summary>
        private void OpenDeleteConfirmationDialog(DtoForStaffDocument document)
        {
            DocumentForDelete = document;
            DeleteConfirmationPrimaryBtnText = "Delete";
            DisableDeleteConfirmationPrimaryBtn = false;
            ShowDeleteConfirmationDialog = true;
        }

        private async Task HandleDeleteConfirmationAsync(bool status)
        {
            // Cancel only hides the dialog; DocumentForDelete keeps its value until the next open.
            if (status is false)
            {
                ShowDeleteConfirmationDialog = false;
                return;
            }

            try
            {
                DeleteConfirmationPrimaryBtnText = "Deleting...";
                DisableDeleteConfirmationPrimaryBtn = true;
                // The record is deleted first; the stored file is removed only after this call
                // succeeds.
                var response = await DocumentsClient.DeleteDocumentAsync(DocumentForDelete!.Id).ConfigureAwait(false);

                if (response.IsSuccess is false)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }

                // File removal runs on the thread pool and is not awaited, so the toast and reload
                // don't wait for it and its errors reach none of the catches below. It reads
                // DocumentForDelete only when it runs.
                _ = Task.Run(async () =>
                {
                    await StorageClient.RemoveFileAsync(DocumentForDelete?.DocUrl).ConfigureAwait(false);
                }).ConfigureAwait(false);

                ToastService.ShowSuccess("Document deleted successfully.");
                ShowDeleteConfirmationDialog = false;
                await RefreshDocumentsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException exception)
            {
                exception.HttpRequestException(ToastService);
            }
            catch (Exception exception)
            {
                ToastService.ShowError(exception.Message);
            }
        }

        private async Task OnAddBtnClickedAsync()
        {
            // A new DTO has Id 0, which puts the panel in add mode.
            await OpenEntryPanelAsync(new DtoForStaffDocument()).ConfigureAwait(false);
        }

        private async Task OpenEntryPanelAsync(DtoForStaffDocument document)
        {
            try
            {
                ShowPanel = true;
                ShowPanelSpinner = true;
                DisablePrimaryButton = false;
                // An Id above zero means an existing record, so the panel shows Update; otherwise
                // it shows Add.
                PrimaryButtonText = document.Id > 0 ? "Update" : "Add";
                PanelTitle = document.Id > 0 ? "Update Document" : "Add Document";

                // Editing fetches a fresh copy by id instead of reusing the list row. If that call
                // fails, Document keeps whatever it held before. A new entry is tied to this
                // employee and dated with the current Nepali date string.
                Document = document.Id > 0
                    ? await DocumentsClient.GetDocumentAsync(document.Id).ConfigureAwait(false)
                    : new DtoForStaffDocument() { StaffId = EmployeeId, SaveDate = NepaliDate.Now.ToString() };
            }
            catch (HttpRequestException exception)
            {
                exception.HttpRequestException(ToastService);

            }
            catch (Exception exception)
            {
                ToastService.ShowError(exception.Message);
            }
            finally
            {
                ShowPanelSpinner = false;
            }
        }

        public async Task HandlePanelSubmitAsync(bool status)
        {
            // Cancel closes the panel without saving; any uploaded file URL stays only on the
            // unsaved Document.
            if (status is false)
            {
                ShowPanel = false;
                return;
            }

            try
            {
                DisablePrimaryButton = true;
                PrimaryButtonText = Document.Id > 0 ? "Updating..." : "Adding...";

                // Creation fields are set only for new entries, while the last-updated fields are
                // set on every save, all in UTC.
                if (Document.Id <= 0)
                {
                    // If no login info was loaded, .Value on the null staff id throws
                    // InvalidOperationException. The generic catch turns that into a toast, and
                    // nothing is sent.
                    Document.CreatedBy = (AuthResponse?.EmployeeInfo?.StaffId).Value;
                    Document.CreatedDateTime = DateTime.UtcNow;
                }

                Document.LastUpdatedBy = (AuthResponse?.EmployeeInfo?.StaffId).Value;
                Document.LastUpdatedDateTime = DateTime.UtcNow;

                // An Id above zero sends an update; any other Id sends an add.
                Response response = Document.Id > 0
                    ? await DocumentsClient.UpdateDocumentAsync(Document).ConfigureAwait(false)
                    : await DocumentsClient.AddDocumentAsync(Document).ConfigureAwait(false);

                if (response.IsSuccess is false)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }

                ToastService.ShowSuccess("Document saved successfully!");
                ShowPanel = false;
                await RefreshDocumentsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException exception)
            {
                exception.HttpRequestException(ToastService);
            }
            catch (Exception exception)
            {
                ToastService.ShowError(exception.Message);
            }
            finally
            {
                // The panel stays open after a failed save or an exception, so the entered values
                // can be sent again; the button comes back as "Add" or "Update".
                DisablePrimaryButton = false;
                PrimaryButtonText = Document.Id > 0 ? "Update" : "Add";
            }

        }

        /// <summary>
        /// Sends the chosen file to storage and puts the returned URL on Document.DocUrl. The
        /// document record itself changes only when the panel is submitted.
        /// </summary>
        private async Task UploadDocumentAsync(InputFileChangeEventArgs e)
        {
            try
            {
                // Limit in bytes passed to OpenReadStream. A larger file makes the read fail, and
                // the generic catch shows the message.
                int maxFileSize = 10240000;
                #region File Upload

                // GetMultipleFiles throws if more than 10 files are chosen; only the first file is
                // uploaded.
                IBrowserFile file = e.GetMultipleFiles(10).FirstOrDefault()!;
                MultipartFormDataContent dataContext = new();

                StreamContent fileContent = new(file.OpenReadStream(maxFileSize));
                fileContent.Headers.ContentType = new MediaTypeHeaderValue(file.ContentType);
                // The part name is sent with literal quote marks around it.
                dataContext.Add(content: fileContent, name: "\"files\"", fileName: file.Name);

                // A second form part, serialised as JSON under "uploadRequest", tells storage this
                // is a staff document for this employee.
                var uploadRequest = new DtoForFileUpload
                {
                    RequestFor = FileRequestFor.Staff,
                    SubRequestType = FileSubRequestType.StaffDocuments,
                    Value = $"{EmployeeId}"
                };

                string jsonString = JsonSerializer.Serialize(uploadRequest);

                dataContext.Add(new StringContent(jsonString), $"uploadRequest");

                Response response = await StorageClient.UploadFileAsync(dataContext).ConfigureAwait(false);

                if (response.IsSuccess)
                {
                    InvokeAsync(StateHasChanged);

                    // Needs the panel's Document to be set; the new URL replaces any earlier one
                    // on the entry.
                    Document.DocUrl = response.MediaUrl;

                    ToastService.ShowSuccess("Document uploaded successfully!");
                }
                else
                    ToastService.ShowError(response.Message);
                #endregion
            }
            catch (HttpRequestException exception)
            {
                exception.HttpRequestException(ToastService);
            }
            catch (Exception exception)
            {
                ToastService.ShowError(exception.Message);
            }
        }

        private async Task OnDocumentItemClickedAsync(DtoForStaffDocument? document)
        {
            // Item clicks open a document only in static-actions mode.
            if (ShowStaticActionsOnly is false)
                return;

            await OnViewDocumentAsync(document?.DocUrl).ConfigureAwait(false);
        }

        #endregion



    }
}
