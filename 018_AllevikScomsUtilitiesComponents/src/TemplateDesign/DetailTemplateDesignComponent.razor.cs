/*
 * A Blazor component that lists, edits and previews the detail rows of one template master, and
 * can switch between a sortable grid and a designer view rendered by
 * DraggableTemplateDesignComponent. On initialization it reads the organization info and the saved
 * view mode from browser local storage, then loads the details for MasterId into two lists:
 * TemplateDetails holds every row and feeds preview and the designer, while
 * FilteredTemplateDetails holds only the rows of the data type picked in the filter and feeds the
 * grid. All editing goes through one side-panel dialog. ShowDetailTemplateEntryFormDialogAsync
 * points TemplateDetail at a row and loads its data options, the form binds straight into that
 * object, UploadImageAsync fills its ImageUrl, and OnDetailTemplateSubmitAsync saves it and
 * reloads the lists. Preview hands data from ScomsConfig.FakeDataForTemplateDesign, the master and
 * all details to a JavaScript PDF generator chosen by TemplateType, then opens the URL it returns.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.General;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Services;
using System.Net.Http.Headers;
using System.Text.Json;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Components.Grid;
using CYRODEX.Shared.Dtos.Auth;
using Allevik.Scoms.Shared.Dtos;
using Blazored.LocalStorage;
using NepDate.Extensions;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.FileUpload;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Skeleton;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;

namespace Allevik.Scoms.Utilities.Components.TemplateDesign
{
    /// <summary>
    /// IAsyncDisposable is implemented so that DisposeAsync can expand the layout menu again when
    /// this component is removed, since design view collapses it.
    /// </summary>
    public class DetailTemplateDesignComponent : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Shared layout state. This component only calls CollapseMenu and ExpandMenu on it: it
        /// collapses on entering design view, both at start-up and on toggle, and expands on
        /// leaving it and on dispose.
        /// </summary>
        [Inject]
        public DynamicLayoutStateHandler LayoutStateHandler { get; set; }
        [Inject]
        public BarCodeService BarCodeService { get; set; }
        [Inject]
        public IJSRuntime JSRuntime { get; set; }
        /// <summary>
        /// Receives the URL returned by the JavaScript PDF generator in PreviewTemplateAsync,
        /// together with a title built from TemplateType.
        /// </summary>
        [Inject]
        public IPreviewer Previewer { get; set; }
        /// <summary>
        /// Receives a list of column headings and a list of row objects from PrepareExportData, for
        /// both the PDF and the Excel export.
        /// </summary>
        [Inject]
        public IExportService ExportService { get; set; }
        /// <summary>
        /// Used to upload a chosen template image and to remove the file a saved detail no longer
        /// points to.
        /// </summary>
        [Inject]
        public IStorageClient StorageClient { get; set; }
        /// <summary>
        /// The only server calls this component makes: reading details by master, reading the data
        /// options for a type, and submitting one detail.
        /// </summary>
        [Inject]
        public ITemplateDesignClient TemplateDesignClient { get; set; }
        [Inject]
        public IToastService ToastService { get; set; }
        /// <summary>
        /// Two keys are read here: "orgnInfo" holds the organization info, and "isDesignView" holds
        /// the last view mode, which ToggleDesignerViewAsync writes back.
        /// </summary>
        [Inject]
        public ILocalStorageService LocalStorageService { get; set; }

        /// <summary>
        /// Every detail is loaded by this key, and OnDetailTemplateSubmitAsync stamps it onto the
        /// detail before saving, so new rows always belong to the master being viewed.
        /// </summary>
        [Parameter]
        public short MasterId { get; set; }
        [Parameter]
        public string GridTitle { get; set; }
        [Parameter]
        public EventCallback GoBack { get; set; }
        /// <summary>
        /// Chooses the JavaScript generator in PreviewTemplateAsync and is sent with the data type
        /// when LoadTemplateDataTypeAsync fetches the options for the Data dropdown.
        /// </summary>
        [Parameter]
        public TemplateType TemplateType { get; set; }
        /// <summary>
        /// BuildRenderTree reads PageSize.Value whenever the grid is rendered, so the parent must
        /// supply a value for grid view; a null value raises InvalidOperationException there.
        /// </summary>
        [Parameter]
        public int? PageSize { get; set; }
        /// <summary>
        /// Used only when reading details. A saved detail takes its TenantId from
        /// AuthResponse.OrgnId instead.
        /// </summary>
        [Parameter]
        public string TenantId { get; set; }
        [Parameter]
        public short OfficeId { get; set; }
        /// <summary>
        /// Passed unchanged to the designer component and to every JavaScript PDF generator,
        /// alongside the details.
        /// </summary>
        [Parameter]
        public TemplateMasterDto TemplateMaster { get; set; }

        /// <summary>
        /// The full, unfiltered result of the last load. Preview, the designer view and the Show
        /// Preview button's enabled state all work from this list.
        /// </summary>
        public List<TemplateDetailDto> TemplateDetails { get; set; }
        /// <summary>
        /// Always rebuilt from TemplateDetails, never fetched on its own. It holds only rows whose
        /// Type equals TemplateDataTypeForFilter and is the grid's data source.
        /// </summary>
        public List<TemplateDetailDto> FilteredTemplateDetails { get; set; }
        /// <summary>
        /// The object the entry form binds to. For an edit it is the very row object from the grid
        /// or designer, so values typed into the form change that row in memory before anything is
        /// saved.
        /// </summary>
        public TemplateDetailDto TemplateDetail { get; set; }
        /// <summary>
        /// Filled by the component reference capture in BuildRenderTree once the grid renders. It
        /// stays null in design view and before the first grid render, which is why its readers use
        /// null-conditional access.
        /// </summary>
        public ScomsGridView<TemplateDetailDto> TemplateDetailsGridView { get; set; }
        /// <summary>
        /// Organization info read from local storage at start-up. Its OrgnId becomes the TenantId
        /// of every detail that is saved.
        /// </summary>
        public DtosForOrgnAuthResponse AuthResponse { get; set; }

        /// <summary>
        /// Swaps the designer or grid for a spinner. It is set both by initialization and by every
        /// refresh.
        /// </summary>
        public bool ShowSpinner { get; set; }

        /// <summary>
        /// Bound to the dialog's ShowDialog. The dialog itself always stays in the render tree.
        /// </summary>
        public bool ShowDetailTemplateEntryForm { get; set; }
        public bool DisableDetailTemplateEntryFormPrimaryBtn { get; set; }
        public string DetailTemplateEntryFormPrimaryBtnText { get; set; }
        public string DetailTemplateEntryFormTitle { get; set; }
        /// <summary>
        /// The data type being edited in the form. This is separate from TemplateDataTypeForFilter,
        /// which drives the grid; for a new detail it is copied from the filter when the form
        /// opens.
        /// </summary>
        public TemplateDataType TemplateDataType { get; set; }
        /// <summary>
        /// Options for the Data dropdowns. When it is null or empty, the form falls back to
        /// free-text boxes.
        /// </summary>
        public List<TemplateData> TemplateDataList { get; set; }
        /// <summary>
        /// True while the form is loading its data options. During that time the Data area shows a
        /// skeleton in place of inputs.
        /// </summary>
        public bool PanelSpinner { get; set; }
        /// <summary>
        /// The ImageUrl the edited detail had when the form opened. It is null for a new detail.
        /// </summary>
        public string ExistingTemplateImage { get; set; }

        /// <summary>
        /// Drives the full-page "Showing Preview..." spinner that is drawn above the card while
        /// PreviewTemplateAsync runs.
        /// </summary>
        public bool ShowPdfSpinner { get; set; }
        /// <summary>
        /// Chooses the designer view over the grid. It also hides the export buttons, the filter
        /// and the search, and trims the entry form down to type, data and image.
        /// </summary>
        public bool IsDesignView { get; set; }

        /// <summary>
        /// The grid's data-type filter. It starts at Label, so the first grid shows only Label
        /// rows. It also sets the type of a new detail and decides whether the Text Case field is
        /// offered.
        /// </summary>
        public TemplateDataType TemplateDataTypeForFilter { get; set; } = TemplateDataType.Label;

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Set before the first await, so the render Blazor performs while initialization
                // is still pending shows the spinner in place of an empty grid.
                ShowSpinner = true;
                // ConfigureAwait(false) lets the rest of the method resume outside the renderer's
                // context. That is why the refresh method pushes its re-render through
                // InvokeAsync.
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                // Restores the view mode from the last session. This must happen before the
                // details load, so the first full render already picks grid or designer correctly.
                IsDesignView = await LocalStorageService.GetItemAsync<bool>("isDesignView").ConfigureAwait(false);
                if (IsDesignView)
                {
                    LayoutStateHandler.CollapseMenu();
                }
                // Loads both lists. The refresh method also clears ShowSpinner in its own finally,
                // and the finally below clears it again to cover failures before this call.
                await RefreshDetailTemplates().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // Network failures go to the shared HandleException helper with the toast service.
                // Any other exception shows its message as an error toast.
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                ShowSpinner = false;
            }
        }


        /// <summary>
        /// Reloads all details for MasterId and reapplies the current filter. It is called at
        /// start-up, from the Refresh button, and after every successful save, so the grid always
        /// reflects the server after a change.
        /// </summary>
        private async Task RefreshDetailTemplates()
        {
            try
            {
                ShowSpinner = true;
                // TenantId here is the component parameter, not the organization id used when
                // saving.
                TemplateDetails = await TemplateDesignClient.GetTemplateDetailByMasterIdAsync(MasterId, TenantId).ConfigureAwait(false);
                // Type is stored as a short, so the filter enum is cast to compare. For example,
                // with the filter on Label and loaded types Label, Image and Label, two rows reach
                // the grid.
                FilteredTemplateDetails = TemplateDetails.Where(x => x.Type == (short)TemplateDataTypeForFilter).ToList();
                // Not awaited. It queues a re-render on the renderer's dispatcher, which is needed
                // because after ConfigureAwait(false) this code may not be running on that
                // dispatcher.
                InvokeAsync(StateHasChanged);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                // When this runs from the Refresh button, the EventCallback re-renders the
                // component after the handler finishes, so clearing the spinner here shows up
                // without another StateHasChanged.
                ShowSpinner = false;
            }
        }

        /// <summary>
        /// Opens the side panel for adding or editing. The Add button passes a fresh
        /// TemplateDetailDto, and the grid and designer pass an existing row. A DetailId of zero or
        /// below is treated as a new detail and gets default styling; otherwise the row is edited
        /// in place. The data options for the chosen type are then loaded, while PanelSpinner shows
        /// a skeleton.
        /// </summary>
        private async Task ShowDetailTemplateEntryFormDialogAsync(TemplateDetailDto templateDetail)
        {
            try
            {
                // The form binds to this reference, so for an edit the row in TemplateDetails is
                // changed directly by the inputs.
                TemplateDetail = templateDetail;
                // The options from the previous opening are emptied first, so a different type
                // never briefly shows stale choices.
                TemplateDataList?.Clear();
                // The panel opens and the skeleton turns on before the options load. The
                // EventCallback's re-render after the handler then shows the finished form.
                ShowDetailTemplateEntryForm = true;
                PanelSpinner = true;
                // The same DetailId test picks both the button text and the title. For example, a
                // new DTO with DetailId 0 gives "Add" and "Add Template Details".
                DetailTemplateEntryFormPrimaryBtnText = templateDetail?.DetailId <= 0 ? "Add" : "Update";
                DetailTemplateEntryFormTitle = templateDetail?.DetailId <= 0 ? "Add Template Details" : "Edit Template Details";
                // Starts from the detail's stored Type. For a new detail this is overwritten below
                // by the grid filter.
                TemplateDataType = (TemplateDataType)templateDetail?.Type;
                if (templateDetail?.DetailId <= 0)
                {
                    // Defaults for a new detail: black text, left alignment, normal style, active,
                    // and the configured default font size. The color fits the #rrggbb form the
                    // HTML color input expects.
                    TemplateDetail.FontColor = "#000000";
                    TemplateDetail.TextAlign = Alignment.Left.ToString();
                    TemplateDetail.TextStyle = TextStyle.Normal.ToString();
                    TemplateDetail.IsActive = true;
                    // Refers to the same object as TemplateDetail, because both names were
                    // assigned from one reference above.
                    templateDetail.FontSize = (short)ScomsConfig.DefaultTemplateFontSize;
                    ExistingTemplateImage = null;
                    // A new detail takes the type currently selected in the grid filter. In grid
                    // view the type dropdown is read-only, so this is the type it will be saved
                    // with.
                    TemplateDataType = TemplateDataTypeForFilter;
                }
                else
                {
                    // The current image URL is remembered so a successful save after a new upload
                    // can remove the old file.
                    ExistingTemplateImage = TemplateDetail?.ImageUrl;
                }

                // Must come after TemplateDataType is settled, because the options requested
                // depend on it.
                await LoadTemplateDataTypeAsync().ConfigureAwait(false);
                // Re-enables the primary button in case a previous save or upload left it
                // disabled.
                DisableDetailTemplateEntryFormPrimaryBtn = false;
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                // Runs even when the options failed to load. The form then shows free-text inputs
                // for Data.
                PanelSpinner = false;
            }
        }


        /// <summary>
        /// Handles the dialog's OnClose. A false status only hides the panel, keeping any in-memory
        /// edits to the row. A true status saves TemplateDetail and, on success, closes the panel,
        /// deletes the replaced image and reloads the lists. If the save fails, the panel stays
        /// open with the server's message in a toast, so the user can correct and retry.
        /// </summary>
        private async Task OnDetailTemplateSubmitAsync(bool status)
        {
            // The dialog reports false when it closes without the primary action. Nothing is sent
            // to the server.
            if (!status)
            {
                ShowDetailTemplateEntryForm = false;
                return;
            }
            try
            {
                // The button is disabled and relabelled for the duration of the call, so it cannot
                // be pressed again while a save is pending.
                DisableDetailTemplateEntryFormPrimaryBtn = true;
                DetailTemplateEntryFormPrimaryBtnText = TemplateDetail.DetailId <= 0 ? "Adding..." : "Updating...";
                // The tenant comes from the organization info read at start-up. When AuthResponse
                // is null, the null-conditional chain leaves TenantId null.
                TemplateDetail.TenantId = AuthResponse?.OrgnId.ToString();
                // Type and MasterId are stamped just before sending, so the saved row matches the
                // form's selected type and the master being viewed, whatever the object held
                // before.
                TemplateDetail.Type = (short)TemplateDataType;
                TemplateDetail.MasterId = MasterId;
                var response = await TemplateDesignClient.SubmitTemplateDetailAsync(TemplateDetail).ConfigureAwait(false);
                // On failure the method returns early. The panel stays open, and the finally block
                // still restores the button.
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }
                // The panel closes only after the server reports success.
                ShowDetailTemplateEntryForm = false;
                ToastService.ShowSuccess("Detail Template saved successfully.");
                if (!string.IsNullOrWhiteSpace(ExistingTemplateImage) && ExistingTemplateImage != TemplateDetail.ImageUrl)
                {
                    // The old file is removed in the background without awaiting it, and any
                    // error it throws is never observed. This runs only after the detail that
                    // points at the new image has been saved.
                    var oldImage = ExistingTemplateImage;
                    _ = System.Threading.Tasks.Task.Run(async () =>
                    {
                        await StorageClient.RemoveFileAsync(oldImage).ConfigureAwait(false);
                    });
                }
                // Reloads from the server, replacing TemplateDetails. This drops the local row
                // objects that the form edited.
                await RefreshDetailTemplates().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                // Runs on success, failure and exceptions alike, so the button never stays stuck
                // on "Adding..." or "Updating...".
                DisableDetailTemplateEntryFormPrimaryBtn = false;
                DetailTemplateEntryFormPrimaryBtnText = TemplateDetail.DetailId <= 0 ? "Add" : "Update";
            }
        }

        /// <summary>
        /// Sends the first chosen file to storage as multipart form data and stores the returned
        /// media URL on TemplateDetail.ImageUrl. Nothing is saved to the detail until the form is
        /// submitted. While the upload runs, the primary button is disabled, so the detail cannot
        /// be saved before the new URL arrives.
        /// </summary>
        private async Task UploadImageAsync(InputFileChangeEventArgs e)
        {
            try
            {
                DisableDetailTemplateEntryFormPrimaryBtn = true;
                // At most ten files are read from the event, and only the first is used. With no
                // file, the null leads to an exception on the next line, which the general catch
                // turns into a toast.
                var file = e.GetMultipleFiles(10).FirstOrDefault();
                var dataContext = new MultipartFormDataContent();
                // The size cap is 10 × 1024 × 1000 = 10,240,000 bytes. A larger file makes the
                // browser-file stream throw, and its message is shown by the general catch.
                var fileContent = new StreamContent(file.OpenReadStream(10 * 1024 * 1000));
                fileContent.Headers.ContentType = new MediaTypeHeaderValue(file.ContentType);
                // The form-field name is passed with its quotes included, and the original file
                // name goes along as the part's file name.
                dataContext.Add(fileContent, "\"files\"", file.Name);
                // A new GUID is generated for each upload and sent as Value, next to the request
                // and sub-request kinds for template-design assets.
                var uploadRequest = new DtoForFileUpload { RequestFor = FileRequestFor.OrganizationAssets, SubRequestType = FileSubRequestType.TemplateDesign, Value = Guid.NewGuid().ToString() };
                // Passing null options makes System.Text.Json use its defaults, so property names
                // keep their C# casing in the JSON part named "uploadRequest".
                dataContext.Add(new StringContent(JsonSerializer.Serialize(uploadRequest, (JsonSerializerOptions)null)), "uploadRequest");
                var response = await StorageClient.UploadFileAsync(dataContext).ConfigureAwait(false);
                if (response.IsSuccess)
                {
                    // Only the URL on the bound object changes. ExistingTemplateImage keeps the
                    // old URL, so a later save can detect the change and remove the old file.
                    TemplateDetail.ImageUrl = response?.MediaUrl;
                    // Queued on the renderer's dispatcher so the form shows the new image preview
                    // right away.
                    InvokeAsync(StateHasChanged);
                    ToastService.ShowSuccess("Template uploaded successfully!");
                }
                else
                {
                    ToastService.ShowError(response.Message);
                }
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // The primary button is re-enabled whether the upload succeeded or not.
                DisableDetailTemplateEntryFormPrimaryBtn = false;
            }
        }

        /// <summary>
        /// Fetches the selectable data options for the current TemplateType and the form's
        /// TemplateDataType into TemplateDataList. Errors are reported by toast, and the list keeps
        /// whatever it held before, which is empty after the form opens.
        /// </summary>
        private async Task LoadTemplateDataTypeAsync()
        {
            try
            {
                // Both enums are sent as shorts, and the third argument is always an empty string.
                TemplateDataList = await TemplateDesignClient.GetTemplateDataTypeAsync(
                    (short)TemplateType,
                    (short)TemplateDataType,
                    string.Empty).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Runs when the user picks another type in the form, which is possible only in design view
        /// for a new detail. Both captions are emptied first, because values chosen from the old
        /// type's option list would not match the new one. After that the options are reloaded for
        /// the new type.
        /// </summary>
        private async Task OnTemplateDataTypeChangedAsync(TemplateDataType templateDataType)
        {
            try
            {
                TemplateDetail.Caption = string.Empty;
                TemplateDetail.Caption1 = string.Empty;
                TemplateDataType = templateDataType;
                await LoadTemplateDataTypeAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// True when the grid has not been captured yet or has no rows to offer. For example, it is
        /// true in design view and true for an empty filter result.
        /// </summary>
        private bool DisableExportBtn() => TemplateDetailsGridView?.SortedDataSource?.Any() != true;

        /// <summary>
        /// Builds the export payload from the grid's SortedDataSource, so the rows come from the
        /// grid as it currently exposes them. The twelve headings are matched to the twelve
        /// anonymous-object properties by position, so adding or moving a column means changing
        /// both lists in the same order. When the grid is not captured, data is null.
        /// </summary>
        private (List<string> columns, List<object> data) PrepareExportData()
        {
            var columns = new List<string> { "Type", "Data", "Data1", "Font Size", "Font Color", "Left", "Top", "Width", "Height", "Text Align", "Text Style", "Status" };
            var data = TemplateDetailsGridView?.SortedDataSource?.Select(x => (object)new
            {
                // The stored short is shown through the enum's description, the same text the
                // grid's Type column uses. Caption and Caption1 export under the headings "Data"
                // and "Data1".
                Type = EnumHelper.GetDescription((TemplateDataType)x?.Type),
                Caption = x.Caption,
                Caption1 = x.Caption1,
                FontSize = x.FontSize,
                FontColor = x.FontColor,
                LeftAlign = x.LeftAlign,
                TopAlign = x.TopAlign,
                Width = x.Width,
                Height = x.Height,
                TextAlign = x.TextAlign,
                TextStyle = x.TextStyle,
                IsActive = x.IsActive
            }).ToList();

            return (columns, data);
        }


        /// <summary>
        /// Both exports share PrepareExportData. They differ only in the target format and in the
        /// title or file name.
        /// </summary>
        private async Task ExportToPdfAsync()
        {
            var (columns, data) = PrepareExportData();
            await ExportService.ExportToPdfAsync(
                columns,
                data,
                title: "Template Details").ConfigureAwait(false);
        }

        private async Task ExportToExcelAsync()
        {
            var (columns, data) = PrepareExportData();
            // The file name is built from DateTime.Now converted with NepDate's ToNepaliDate
            // extension, so it carries a Nepali calendar date.
            await ExportService.ExportToExcelAsync(
                columns,
                data,
                fileName: $"TemplateDetails_{DateTime.Now.ToNepaliDate()}").ConfigureAwait(false);
        }

        /// <summary>
        /// Renders a PDF of the current design, using TemplateMaster, all of TemplateDetails (not
        /// just the filtered rows), and data from ScomsConfig.FakeDataForTemplateDesign. The data
        /// is passed to a JavaScript generator chosen by TemplateType, and the URL the generator
        /// returns is opened in the previewer. The spinner is turned off and a re-render is queued
        /// in finally, including after the early return when there are no details.
        /// </summary>
        private async Task PreviewTemplateAsync()
        {
            try
            {
                ShowPdfSpinner = true;
                // The Show Preview button is already disabled for an empty list. This guard also
                // covers a null list and calls made while the button state is stale.
                if (TemplateDetails?.Any() != true)
                {
                    ToastService.ShowError($"No {TemplateType} template details found, please add template details first.");
                    return;
                }

                var pdfUrl = string.Empty;
                // Each case names a JavaScript function and the data shape it gets. Several
                // template types share one generator: Invoice, Receipt, PurchaseOrder and
                // SalaryVoucher use generateInvoicePdf, SalesInvoice, SalesReceipt and Quotation
                // use generateSalesInvoicePdf, Contract uses generateCertificatePdf, and
                // EmpBirthdayCard uses generateBirthdayCardPdf.
                switch (TemplateType)
                {
                    case TemplateType.IdCard:
                        var idCard = ScomsConfig.FakeDataForTemplateDesign.IdCard;
                        // The QR code is generated from the student name on each preview and
                        // assigned onto the shared configuration object itself before it is
                        // wrapped in a one-item list.
                        idCard.QrCode = QrCodeService.GenerateQrCode($"Name: {idCard.StudentName}");
                        var studentInfosForIdCard = new List<DtoForIdCard> {  idCard };
                        pdfUrl = await JSRuntime.InvokeAsync<string>("generateIDCardPdf", studentInfosForIdCard, TemplateMaster, TemplateDetails);
                        break;
                    case TemplateType.BusCard:
                        var busCards = new List<CYRODEX.Shared.Scoms.DtoForStudentInfoDisplayInDashboard> { ScomsConfig.FakeDataForTemplateDesign.BusCard };
                        pdfUrl = await JSRuntime.InvokeAsync<string>("generateBusCardPdf", busCards, TemplateMaster, TemplateDetails);
                        break;
                    case TemplateType.BirthdayCard:
                        var birthdayCards = new List<BirthdayDto> { ScomsConfig.FakeDataForTemplateDesign.BirthdayCard };
                        pdfUrl = await JSRuntime.InvokeAsync<string>("generateBirthdayCardPdf", birthdayCards, TemplateMaster, TemplateDetails);
                        break;
                    case TemplateType.AdmitCard:
                        var admitCards = new List<CYRODEX.Shared.Scoms.DtoForAdmitCard> { ScomsConfig.FakeDataForTemplateDesign.AdmitCard };
                        var examRoutines = new List<ExamRoutineForPdfDto> { ScomsConfig.FakeDataForTemplateDesign.ExamRoutine }; 
                        // Admit cards take two extra arguments before the master and details: an
                        // exam type object with a fixed exam name, and a list of exam routines.
                        pdfUrl = await JSRuntime.InvokeAsync<string>("generateAdmitCardPdf", admitCards, new CYRODEX.Shared.Scoms.DtoForExamType { ExamType = "First Term Examination" }, examRoutines, TemplateMaster, TemplateDetails);
                        break;
                    case TemplateType.StaffIdCard:
                        var staffIdCards = new List<StaffIdCardDto> { ScomsConfig.FakeDataForTemplateDesign.StaffIdCard };
                        pdfUrl = await JSRuntime.InvokeAsync<string>("generateStaffIDCardPdf", staffIdCards, TemplateMaster, TemplateDetails);
                        break;
                    case TemplateType.Certificate:
                        var certificates = new List<CertificateDto> { ScomsConfig.FakeDataForTemplateDesign.Certificate };
                        pdfUrl = await JSRuntime.InvokeAsync<string>("generateCertificatePdf", certificates, TemplateMaster, TemplateDetails);
                        break;
                    // Unlike the list-wrapped cases above, voucher, grade, sales-invoice,
                    // quotation and contract data are passed as the object stored in
                    // configuration, without a list around it.
                    case TemplateType.Voucher:
                        var voucher = ScomsConfig.FakeDataForTemplateDesign.Voucher;
                        pdfUrl = await JSRuntime.InvokeAsync<string>("generateVoucherPdf", voucher, TemplateMaster, TemplateDetails);
                        break;
                    case TemplateType.Grade:
                        // Only the Data part of the configured result is sent to the grade-sheet
                        // generator.
                        var result = ScomsConfig.FakeDataForTemplateDesign.Result.Data;
                        pdfUrl = await JSRuntime.InvokeAsync<string>("generateGradeSheetPdf", result, TemplateMaster, TemplateDetails);
                        break;
                    case TemplateType.Invoice:
                        var invoice = ScomsConfig.FakeDataForTemplateDesign.Invoice;
                        pdfUrl = await JSRuntime.InvokeAsync<string>("generateInvoicePdf", invoice.StudentInfos, TemplateMaster, TemplateDetails);
                        break;
                    case TemplateType.Receipt:
                        var receipt = ScomsConfig.FakeDataForTemplateDesign.Receipt;
                        pdfUrl = await JSRuntime.InvokeAsync<string>("generateInvoicePdf", receipt.StudentInfos, TemplateMaster, TemplateDetails);
                        break;
                    // Dues reminders reuse the receipt's StudentInfos but go to a separate
                    // generator, duesReminderPdf.
                    case TemplateType.DuesReminder:
                        var duesReminder = ScomsConfig.FakeDataForTemplateDesign.Receipt;
                        pdfUrl = await JSRuntime.InvokeAsync<string>("duesReminderPdf", duesReminder.StudentInfos, TemplateMaster, TemplateDetails);
                        break;
                    case TemplateType.EmpBirthdayCard:
                        pdfUrl = await JSRuntime.InvokeAsync<string>("generateBirthdayCardPdf", ScomsConfig.FakeDataForTemplateDesign.EmployeeBirthdayCard, TemplateMaster, TemplateDetails);
                        break;
                    case TemplateType.PurchaseOrder:
                        var purchaseOrder = ScomsConfig.FakeDataForTemplateDesign.Invoice;
                        pdfUrl = await JSRuntime.InvokeAsync<string>("generateInvoicePdf", purchaseOrder.StudentInfos, TemplateMaster, TemplateDetails);
                        break;
                    case TemplateType.SalaryVoucher:
                        var salaryVoucher = ScomsConfig.FakeDataForTemplateDesign.Invoice;
                        pdfUrl = await JSRuntime.InvokeAsync<string>("generateInvoicePdf", salaryVoucher.StudentInfos, TemplateMaster, TemplateDetails);
                        break;
                    case TemplateType.Contract:
                        var contract = ScomsConfig.FakeDataForTemplateDesign.Certificate;
                        pdfUrl = await JSRuntime.InvokeAsync<string>("generateCertificatePdf", contract, TemplateMaster, TemplateDetails);
                        break;
                    case TemplateType.SalesInvoice:
                        var salesInvoice = ScomsConfig.FakeDataForTemplateDesign.SalesInvoice;
                        pdfUrl = await JSRuntime.InvokeAsync<string>("generateSalesInvoicePdf", salesInvoice, TemplateMaster, TemplateDetails);
                        break;
                    case TemplateType.SalesReceipt:
                        var salesReceipt = ScomsConfig.FakeDataForTemplateDesign.SalesInvoice;
                        pdfUrl = await JSRuntime.InvokeAsync<string>("generateSalesInvoicePdf", salesReceipt, TemplateMaster, TemplateDetails);
                        break;
                    case TemplateType.Quotation:
                        var performa = ScomsConfig.FakeDataForTemplateDesign.Performa;
                        pdfUrl = await JSRuntime.InvokeAsync<string>("generateSalesInvoicePdf", performa, TemplateMaster, TemplateDetails);
                        break;
                    // A type with no case leaves pdfUrl empty, so nothing is opened and no message
                    // is shown.
                    default:
                        break;
                }
                // The previewer is called only when the generator returned a non-blank URL.
                if (!string.IsNullOrWhiteSpace(pdfUrl))
                {
                    Previewer.OpenPreviewer(pdfUrl, $"Preview of {TemplateType} Template");
                }
            }
            catch (HttpRequestException ex)
            {
                ToastService.ShowError(ex.Message);
            }
            catch (JSException)
            {
                // Failures inside the JavaScript generator get a fixed retry message naming the
                // template type, in place of the raw script error.
                ToastService.ShowError($"Error while previewing {TemplateType}, please try again.");
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Without the queued StateHasChanged, the preview spinner could stay on after the
                // early return or an exception, because this code may resume off the renderer's
                // dispatcher.
                ShowPdfSpinner = false;
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Changes the filter without contacting the server. The grid list is rebuilt from the
        /// cached TemplateDetails, so it reflects the last load. The new filter value also becomes
        /// the type of the next new detail and decides whether the form offers Text Case.
        /// </summary>
        private void FilterTemplateDetails(TemplateDataType templateDataType)
        {
            TemplateDataTypeForFilter = templateDataType;
            // The collection expression copies the matches into a new list, so the grid receives a
            // fresh data source instance.
            FilteredTemplateDetails = [.. TemplateDetails.Where(x => x.Type == (short)templateDataType)];
        }

        /// <summary>
        /// Flips between grid and designer and stores the choice, so the next initialization opens
        /// in the same view. The layout menu collapses in design view and expands again in grid
        /// view.
        /// </summary>
        private async Task ToggleDesignerViewAsync()
        {
            IsDesignView = !IsDesignView;
            await LocalStorageService.SetItemAsync("isDesignView", IsDesignView).ConfigureAwait(false);
            if (IsDesignView)
            {
                LayoutStateHandler.CollapseMenu();
            }
            else
            {
                LayoutStateHandler.ExpandMenu();
            }
        }

        /// <summary>
        /// Expands the menu unconditionally, so leaving the page from design view does not leave
        /// the rest of the application with a collapsed menu.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            LayoutStateHandler.ExpandMenu();
        }

        /// <summary>
        /// Writes the markup by hand. The layout is an optional preview spinner, then a card header
        /// with the action buttons, title, search and view toggle, then a body showing the spinner,
        /// designer or grid, and finally the entry dialog. The sequence numbers are fixed literals
        /// that Blazor's diff uses to match frames between renders, so they must stay constant per
        /// call site. Reusing or reordering them around the conditional blocks can make elements be
        /// recreated instead of updated.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Drawn before the card, outside it, whenever a preview is being generated.
            if (ShowPdfSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.AddComponentParameter(1, "Centered", true);
                builder.AddComponentParameter(2, "Label", "Showing Preview...");
                builder.CloseComponent();
            }

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card");
            builder.AddAttribute(5, "style", "border-top: 3px solid #002a5c");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "card-header py-1 px-2");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "d-flex gap-1 align-items-center");

            builder.OpenComponent<ScomsButton>(10);
            builder.AddComponentParameter(11, "Title", "Go Back");
            builder.AddComponentParameter(12, "ButtonClass", "btn-danger");
            // GoBack is invoked through a lambda, so the click's MouseEventArgs are dropped and
            // the parent's callback takes no arguments.
            builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoBack.InvokeAsync()));
            builder.AddComponentParameter(14, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(16, "<i class=\"fa fa-arrow-left\"></i>")));
            builder.CloseComponent();

            builder.OpenComponent<ScomsButton>(18);
            builder.AddComponentParameter(19, "Title", "Add Template Details");
            // Every click creates a fresh TemplateDetailDto, so an abandoned add never carries
            // over into the next one.
            builder.AddComponentParameter(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowDetailTemplateEntryFormDialogAsync(new TemplateDetailDto())));
            builder.AddComponentParameter(21, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddAttribute(22, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(23, "<i class=\"fa fa-plus\"></i>")));
            builder.CloseComponent();

            builder.OpenComponent<ScomsButton>(25);
            builder.AddComponentParameter(26, "Title", "Show Preview");
            // Disabled while TemplateDetails is null or empty. This matches the guard in
            // PreviewTemplateAsync.
            builder.AddComponentParameter(27, "IsDisabled", TemplateDetails?.Any() != true);
            builder.AddComponentParameter(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, PreviewTemplateAsync));
            builder.AddComponentParameter(29, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddAttribute(30, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(31, "<i class=\"fa fa-eye\"></i>")));
            builder.CloseComponent();

            builder.OpenComponent<ScomsButton>(33);
            builder.AddComponentParameter(34, "Title", "Refresh Template Details");
            // Refresh reloads from the server and keeps the current filter, because
            // RefreshDetailTemplates reapplies TemplateDataTypeForFilter.
            builder.AddComponentParameter(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshDetailTemplates));
            builder.AddComponentParameter(36, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddAttribute(37, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(38, "<i class=\"fa fa-refresh\"></i>")));
            builder.CloseComponent();

            // Export buttons and the type filter exist only in grid view, since they read from the
            // captured grid.
            if (!IsDesignView)
            {
                builder.OpenComponent<ScomsButton>(39);
                builder.AddComponentParameter(40, "Title", "Export To PDF");
                builder.AddComponentParameter(41, "ButtonClass", "btn-danger");
                builder.AddComponentParameter(42, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportToPdfAsync));
                // Evaluated at each render of this component. The buttons follow the grid's rows
                // as of the parent's last render, not the grid's own internal re-renders.
                builder.AddComponentParameter(43, "IsDisabled", DisableExportBtn());
                builder.AddComponentParameter(44, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddAttribute(45, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(46, "<i class=\"fa fa-file-pdf\"></i>")));
                builder.CloseComponent();

                builder.OpenComponent<ScomsButton>(48);
                builder.AddComponentParameter(49, "Title", "Export to Excel");
                builder.AddComponentParameter(50, "ButtonClass", "btn-success");
                builder.AddComponentParameter(51, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportToExcelAsync));
                builder.AddComponentParameter(52, "IsDisabled", DisableExportBtn());
                builder.AddComponentParameter(53, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddAttribute(54, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(55, "<i class=\"fa fa-file-excel\"></i>")));
                builder.CloseComponent();

                builder.OpenElement(56, "div");
                builder.OpenComponent<ScomsDropdownList<TemplateDataType, string>>(57);
                builder.AddComponentParameter(58, "EnableFilter", true);
                builder.AddComponentParameter(59, "SelectedValue", TemplateDataTypeForFilter);
                // A selection calls FilterTemplateDetails with the parsed enum. The EventCallback
                // then re-renders this component with the new grid source.
                builder.AddComponentParameter(60, "SelectedValueChanged", EventCallback.Factory.Create<TemplateDataType>(this, FilterTemplateDetails));
                // Items are the enum's member names. The value parses the name back into the enum,
                // and the shown text is the enum's description.
                builder.AddComponentParameter(61, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(TemplateDataType)));
                builder.AddComponentParameter(62, "GetItemValue", (Func<string, TemplateDataType>)(item => Enum.Parse<TemplateDataType>(item)));
                builder.AddComponentParameter(63, "GetItemText", (Func<string, string>)(item => EnumHelper.GetDescription(Enum.Parse<TemplateDataType>(item))));
                builder.AddComponentParameter(64, "Placeholder", "Template Data Type");
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(65, "div");
            builder.AddAttribute(66, "class", "mx-auto");
            builder.OpenElement(67, "p");
            builder.AddContent(68, GridTitle);
            builder.CloseElement();
            builder.CloseElement();

            if (!IsDesignView)
            {
                // Search is wired straight to the grid's Search method. It is offered only in grid
                // view, where the grid reference exists once rendered.
                builder.OpenComponent<ScomsTextBox>(69);
                builder.AddComponentParameter(70, "Width", "200px");
                builder.AddComponentParameter(71, "Placeholder", "Search");
                builder.AddComponentParameter(72, "OnInput", EventCallback.Factory.Create<string>(this, (Action<string>)(value => TemplateDetailsGridView.Search(value))));
                builder.CloseComponent();
            }

            builder.OpenComponent<ScomsButton>(73);
            // The button's title and icon name the view it switches to, not the current one.
            builder.AddComponentParameter(74, "Title", IsDesignView ? "Grid View" : "Design View");
            builder.AddComponentParameter(75, "ButtonClass", "btn-success");
            builder.AddComponentParameter(76, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleDesignerViewAsync));
            builder.AddComponentParameter(77, "TooltipPosition", TooltipPosition.Left);
            builder.AddAttribute(78, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(79, "i");
                content.AddAttribute(80, "class", IsDesignView ? "fa fa-table" : "fa fa-image");
                content.CloseElement();
            }));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The spinner takes priority over both views. While a load runs, neither the designer
            // nor the grid is in the tree.
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(81);
                builder.CloseComponent();
            }
            else if (IsDesignView)
            {
                // The designer gets all details and the master. Its OnEdit opens the same entry
                // form that the grid's edit button opens.
                builder.OpenComponent<DraggableTemplateDesignComponent>(82);
                builder.AddComponentParameter(83, "OnEdit", EventCallback.Factory.Create<TemplateDetailDto>(this, ShowDetailTemplateEntryFormDialogAsync));
                builder.AddComponentParameter(84, "TemplateDetails", TemplateDetails);
                builder.AddComponentParameter(85, "TemplateMaster", TemplateMaster);
                builder.CloseComponent();
            }
            else
            {
                // The grid receives only the filtered rows.
                builder.OpenComponent<ScomsGridView<TemplateDetailDto>>(86);
                builder.AddComponentParameter(87, "DataSource", (IEnumerable<TemplateDetailDto>)FilteredTemplateDetails);
                builder.AddComponentParameter(88, "PageSize", PageSize.Value);
                builder.AddComponentParameter(89, "EnablePagination", true);
                builder.AddComponentParameter(90, "EnableSorting", true);
                builder.AddComponentParameter(91, "EnableHover", true);
                builder.AddAttribute(92, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<GridColumns>(93);
                    // The column definitions live in BuildGridColumns and are passed as the
                    // GridColumns child content.
                    grid.AddAttribute(94, "ChildContent", (RenderFragment)BuildGridColumns);
                    grid.CloseComponent();
                }));
                // The capture comes after the grid's parameters and before CloseComponent, as the
                // render tree builder requires. It re-assigns TemplateDetailsGridView each time a
                // grid instance is created, for example after returning from design view.
                builder.AddComponentReferenceCapture(187, reference => TemplateDetailsGridView = (ScomsGridView<TemplateDetailDto>)reference);
                builder.CloseComponent();
            }

            // The dialog is always rendered. Its visibility, button text and disabled state all
            // come from the fields set by the form methods.
            builder.OpenComponent<ScomsDialog>(188);
            builder.AddComponentParameter(189, "ShowDialog", ShowDetailTemplateEntryForm);
            builder.AddComponentParameter(190, "PrimaryButtonText", DetailTemplateEntryFormPrimaryBtnText);
            builder.AddComponentParameter(191, "DisablePrimaryButton", DisableDetailTemplateEntryFormPrimaryBtn);
            builder.AddComponentParameter(192, "Width", "300px");
            builder.AddComponentParameter(193, "ShowAsPanel", true);
            // Both closing and the primary button arrive here with a bool, and
            // OnDetailTemplateSubmitAsync treats true as save.
            builder.AddComponentParameter(194, "OnClose", EventCallback.Factory.Create<bool>(this, OnDetailTemplateSubmitAsync));
            builder.AddAttribute(195, "Title", (RenderFragment)(title => title.AddContent(196, DetailTemplateEntryFormTitle)));
            // The form body is rebuilt on each render from TemplateDetail and the form state
            // fields.
            builder.AddAttribute(197, "ChildContent", (RenderFragment)BuildDetailTemplateEntryForm);
            builder.CloseComponent();
        }

        /// <summary>
        /// Defines the grid columns in display order: image, type, data, font size, font color,
        /// position, size, text settings, status, and an edit action. Cells with templates cast the
        /// row object back to TemplateDetailDto. Field values are plain strings, so they do not
        /// follow a property rename on the DTO.
        /// </summary>
        private void BuildGridColumns(RenderTreeBuilder columns)
        {
            // Rows with an image show a 20×20 thumbnail that links to the full image in a new tab.
            // Rows without one leave the cell empty.
            RenderFragment<object> imageTemplate = context => cell =>
            {
                var template = context as TemplateDetailDto;
                if (!string.IsNullOrWhiteSpace(template?.ImageUrl))
                {
                    cell.OpenElement(100, "a");
                    cell.AddAttribute(101, "href", template?.ImageUrl);
                    cell.AddAttribute(102, "target", "_blank");
                    cell.OpenElement(103, "img");
                    cell.AddAttribute(104, "src", template?.ImageUrl);
                    cell.AddAttribute(105, "alt");
                    cell.AddAttribute(106, "height", "20px");
                    cell.AddAttribute(107, "width", "20px");
                    cell.CloseElement();
                    cell.CloseElement();
                }
            };
            columns.OpenComponent<GridColumn>(95);
            columns.AddComponentParameter(96, "Heading", "Image");
            columns.AddComponentParameter(97, "Field", "ImageUrl");
            columns.AddComponentParameter(98, "Sortable", true);
            columns.AddAttribute(99, "Template", imageTemplate);
            columns.CloseComponent();

            RenderFragment<object> typeTemplate = context => cell =>
            {
                var template = context as TemplateDetailDto;
                // The stored short is cast to the enum so the cell shows its description in place
                // of a number.
                cell.AddContent(114, EnumHelper.GetDescription((TemplateDataType)template?.Type));
            };
            columns.OpenComponent<GridColumn>(109);
            columns.AddComponentParameter(110, "Heading", "Type");
            columns.AddComponentParameter(111, "Field", "Type");
            columns.AddComponentParameter(112, "Sortable", true);
            columns.AddAttribute(113, "Template", typeTemplate);
            columns.CloseComponent();

            // This column reads DisplayName, while the export reads Caption and Caption1, so the
            // grid and the exported file can show different text for the same row.
            columns.OpenComponent<GridColumn>(116);
            columns.AddComponentParameter(117, "Heading", "Data");
            columns.AddComponentParameter(118, "Field", "DisplayName");
            columns.AddComponentParameter(119, "Sortable", true);
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(121);
            columns.AddComponentParameter(122, "Heading", "Font Size");
            columns.AddComponentParameter(123, "Field", "FontSize");
            columns.AddComponentParameter(124, "Sortable", true);
            columns.CloseComponent();

            RenderFragment<object> fontColorTemplate = context => cell =>
            {
                var template = context as TemplateDetailDto;
                cell.OpenElement(131, "span");
                cell.AddAttribute(132, "class", "badge");
                // The badge background is the stored color string itself. For example, "#000000"
                // renders a black badge labelled "#000000".
                cell.AddAttribute(133, "style", "background-color: " + template?.FontColor);
                cell.AddContent(134, template?.FontColor);
                cell.CloseElement();
            };
            columns.OpenComponent<GridColumn>(126);
            columns.AddComponentParameter(127, "Heading", "Font Color");
            columns.AddComponentParameter(128, "Field", "FontColor");
            columns.AddComponentParameter(129, "Sortable", true);
            columns.AddAttribute(130, "Template", fontColorTemplate);
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(136);
            columns.AddComponentParameter(137, "Heading", "Left");
            columns.AddComponentParameter(138, "Field", "LeftAlign");
            columns.AddComponentParameter(139, "Sortable", true);
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(141);
            columns.AddComponentParameter(142, "Heading", "Top");
            columns.AddComponentParameter(143, "Field", "TopAlign");
            columns.AddComponentParameter(144, "Sortable", true);
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(146);
            columns.AddComponentParameter(147, "Heading", "Width");
            columns.AddComponentParameter(148, "Field", "Width");
            columns.AddComponentParameter(149, "Sortable", true);
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(151);
            columns.AddComponentParameter(152, "Heading", "Height");
            columns.AddComponentParameter(153, "Field", "Height");
            columns.AddComponentParameter(154, "Sortable", true);
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(156);
            columns.AddComponentParameter(157, "Heading", "Text Align");
            columns.AddComponentParameter(158, "Field", "TextAlign");
            columns.AddComponentParameter(159, "Sortable", true);
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(161);
            columns.AddComponentParameter(162, "Heading", "Text Style");
            columns.AddComponentParameter(163, "Field", "TextStyle");
            columns.AddComponentParameter(164, "Sortable", true);
            columns.CloseComponent();

            // The heading "Text Case" is shown for the TextFormat field, matching the label used
            // in the entry form.
            columns.OpenComponent<GridColumn>(166);
            columns.AddComponentParameter(167, "Heading", "Text Case");
            columns.AddComponentParameter(168, "Field", "TextFormat");
            columns.AddComponentParameter(169, "Sortable", true);
            columns.CloseComponent();

            RenderFragment<object> statusTemplate = context => cell =>
            {
                var template = context as TemplateDetailDto;
                // A single test on IsActive picks the badge markup. The column is not sortable,
                // unlike the others.
                if (template.IsActive)
                {
                    cell.AddMarkupContent(176, "<span class=\"badge brand-background-color\">Active</span>");
                }
                else
                {
                    cell.AddMarkupContent(177, "<span class=\"badge bg-secondary\">Inactive</span>");
                }
            };
            columns.OpenComponent<GridColumn>(171);
            columns.AddComponentParameter(172, "Heading", "Status");
            columns.AddComponentParameter(173, "Field", "IsActive");
            columns.AddComponentParameter(174, "Sortable", false);
            columns.AddAttribute(175, "Template", statusTemplate);
            columns.CloseComponent();

            RenderFragment<object> actionTemplate = context => cell =>
            {
                var template = context as TemplateDetailDto;
                cell.OpenComponent<ScomsButton>(182);
                // Each row's button captures that row's own DTO, so the form edits that exact
                // object.
                cell.AddComponentParameter(183, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowDetailTemplateEntryFormDialogAsync(template)));
                cell.AddComponentParameter(184, "ButtonClass", "p-0 m-0 border-0 brand-color");
                cell.AddAttribute(185, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(186, "<i class=\"fa fa-edit\"></i>")));
                cell.CloseComponent();
            };
            columns.OpenComponent<GridColumn>(179);
            columns.AddComponentParameter(180, "Heading", "Action");
            columns.AddAttribute(181, "Template", actionTemplate);
            columns.CloseComponent();
        }

        /// <summary>
        /// Builds the panel's fields. The type and data inputs are always present. Font, position,
        /// size, alignment, style, text case and active appear only in grid view. The image upload
        /// appears for Background, and for Image unless the caption is "profilePicture". Every
        /// input writes straight into TemplateDetail through its change callback.
        /// </summary>
        private void BuildDetailTemplateEntryForm(RenderTreeBuilder form)
        {
            form.OpenElement(198, "div");
            form.AddAttribute(199, "class", "mb-2");
            form.OpenComponent<ScomsDropdownList<TemplateDataType, string>>(200);
            form.AddComponentParameter(201, "EnableFilter", true);
            form.AddComponentParameter(202, "FloatingLabel", true);
            form.AddComponentParameter(203, "EnableRequiredSymbol", true);
            // The type can be changed only in design view and only for a new detail. Otherwise it
            // stays fixed: for grid-view additions it comes from the filter, and for edits it
            // comes from the saved row.
            form.AddComponentParameter(204, "ReadOnly", !IsDesignView || TemplateDetail.DetailId > 0);
            form.AddComponentParameter(205, "SelectedValue", TemplateDataType);
            form.AddComponentParameter(206, "SelectedValueChanged", EventCallback.Factory.Create<TemplateDataType>(this, OnTemplateDataTypeChangedAsync));
            form.AddComponentParameter(207, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(TemplateDataType)));
            form.AddComponentParameter(208, "GetItemValue", (Func<string, TemplateDataType>)(item => Enum.Parse<TemplateDataType>(item)));
            form.AddComponentParameter(209, "GetItemText", (Func<string, string>)(item => EnumHelper.GetDescription(Enum.Parse<TemplateDataType>(item))));
            form.AddComponentParameter(210, "Label", "Template Data Type");
            form.AddComponentParameter(211, "Placeholder", "Template Data Type");
            form.CloseComponent();
            form.CloseElement();

            // Only the two combined types take a second value, Caption1.
            var hasSecondData = TemplateDataType == TemplateDataType.CombinedText || TemplateDataType == TemplateDataType.CombinedData;

            form.OpenElement(213, "div");
            form.AddAttribute(214, "class", "mb-2");
            // The skeleton is shown while PanelSpinner is on, during the options load that follows
            // opening the form.
            if (PanelSpinner)
            {
                form.OpenComponent<ScomsSkeleton>(215);
                form.AddComponentParameter(216, "Height", "40px");
                form.AddComponentParameter(217, "Width", "100%");
                form.CloseComponent();
            }
            else if (TemplateDataList?.Any() == true)
            {
                // With options available, Data is a dropdown whose stored value is the option's
                // Caption and whose shown text is its CaptionName.
                form.OpenComponent<ScomsDropdownList<string, TemplateData>>(218);
                form.AddComponentParameter(219, "EnableFilter", true);
                form.AddComponentParameter(220, "FloatingLabel", true);
                form.AddComponentParameter(221, "EnableRequiredSymbol", true);
                form.AddComponentParameter(222, "DataSource", (IEnumerable<TemplateData>)TemplateDataList);
                form.AddComponentParameter(223, "GetItemValue", (Func<TemplateData, string>)(item => item.Caption));
                form.AddComponentParameter(224, "GetItemText", (Func<TemplateData, string>)(item => item.CaptionName));
                form.AddComponentParameter(225, "Label", "Data");
                form.AddComponentParameter(226, "Placeholder", "Data");
                form.AddComponentParameter(227, "SelectedValue", TemplateDetail.Caption);
                form.AddComponentParameter(228, "SelectedValueChanged", EventCallback.Factory.Create<string>(this, value => TemplateDetail.Caption = value));
                form.CloseComponent();

                // For combined types a second dropdown is added, drawing from the same option
                // list.
                if (hasSecondData)
                {
                    form.OpenElement(229, "div");
                    form.AddAttribute(230, "class", "mt-2 d-flex gap-1");
                    form.OpenComponent<ScomsDropdownList<string, TemplateData>>(231);
                    form.AddComponentParameter(232, "EnableFilter", true);
                    form.AddComponentParameter(233, "FloatingLabel", true);
                    form.AddComponentParameter(234, "EnableRequiredSymbol", true);
                    form.AddComponentParameter(235, "DataSource", (IEnumerable<TemplateData>)TemplateDataList);
                    form.AddComponentParameter(236, "GetItemValue", (Func<TemplateData, string>)(item => item.Caption));
                    form.AddComponentParameter(237, "GetItemText", (Func<TemplateData, string>)(item => item.CaptionName));
                    form.AddComponentParameter(238, "Label", "Data 1");
                    form.AddComponentParameter(239, "Placeholder", "Data1");
                    form.AddComponentParameter(240, "SelectedValue", TemplateDetail.Caption1);
                    form.AddComponentParameter(241, "SelectedValueChanged", EventCallback.Factory.Create<string>(this, value => TemplateDetail.Caption1 = value));
                    form.CloseComponent();

                    form.OpenComponent<ScomsButton>(243);
                    form.AddComponentParameter(244, "ButtonClass", "btn-danger");
                    // The clear button empties only Caption1, so a combined entry can be reduced
                    // back to a single value.
                    form.AddComponentParameter(245, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => TemplateDetail.Caption1 = string.Empty));
                    form.AddAttribute(246, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(247, "<i class=\"fa fa-multiply\"></i>")));
                    form.CloseComponent();
                    form.CloseElement();
                }
            }
            else
            {
                // With no options, Data and Data 1 are free-text boxes writing the same Caption
                // and Caption1 properties.
                form.OpenElement(248, "div");
                form.AddAttribute(249, "class", "mb-2");
                form.OpenComponent<ScomsTextBox>(250);
                form.AddComponentParameter(251, "FloatingLabel", true);
                form.AddComponentParameter(252, "Label", "Data");
                form.AddComponentParameter(253, "Placeholder", "Data");
                form.AddComponentParameter(254, "Value", TemplateDetail.Caption);
                form.AddComponentParameter(255, "ValueChanged", EventCallback.Factory.Create<string>(this, value => TemplateDetail.Caption = value));
                form.CloseComponent();
                form.CloseElement();

                if (hasSecondData)
                {
                    form.OpenComponent<ScomsTextBox>(256);
                    form.AddComponentParameter(257, "FloatingLabel", true);
                    form.AddComponentParameter(258, "Label", "Data 1");
                    form.AddComponentParameter(259, "Placeholder", "Data 1");
                    form.AddComponentParameter(260, "Value", TemplateDetail.Caption1);
                    form.AddComponentParameter(261, "ValueChanged", EventCallback.Factory.Create<string>(this, value => TemplateDetail.Caption1 = value));
                    form.CloseComponent();
                }
            }
            form.CloseElement();

            // Grid view only. The designer view offers just type, data and image in this form.
            if (!IsDesignView)
            {
                form.OpenElement(262, "div");
                form.AddAttribute(263, "class", "mb-2");
                form.OpenComponent<ScomsNumericTextBox<short>>(264);
                form.AddComponentParameter(265, "FloatingLabel", true);
                form.AddComponentParameter(266, "Label", "Font Size");
                form.AddComponentParameter(267, "Placeholder", "Font Size");
                form.AddComponentParameter(268, "Value", TemplateDetail.FontSize);
                form.AddComponentParameter(269, "ValueChanged", EventCallback.Factory.Create<short>(this, value => TemplateDetail.FontSize = value));
                form.CloseComponent();
                form.CloseElement();

                form.OpenElement(271, "div");
                form.AddAttribute(272, "class", "mb-2");
                form.OpenElement(273, "div");
                form.AddAttribute(274, "class", "form-floating");
                form.OpenElement(275, "input");
                form.AddAttribute(276, "type", "color");
                form.AddAttribute(277, "class", "form-control form-control-sm");
                // This is what @bind on a native color input compiles to. The value is formatted
                // for the input, CreateBinder writes the changed string back into FontColor, and
                // SetUpdatesAttributeName tells the renderer that this handler changes the value
                // attribute, so both stay in sync.
                form.AddAttribute(278, "value", BindConverter.FormatValue(TemplateDetail.FontColor));
                form.AddAttribute(279, "onchange", EventCallback.Factory.CreateBinder(this, value => TemplateDetail.FontColor = value, TemplateDetail.FontColor));
                form.SetUpdatesAttributeName("value");
                form.CloseElement();
                form.AddMarkupContent(281, "<label class=\"scoms-label\">Font Color</label>");
                form.CloseElement();
                form.CloseElement();

                // Positions are decimal, while font size, width and height are short.
                form.OpenElement(283, "div");
                form.AddAttribute(284, "class", "mb-2");
                form.OpenComponent<ScomsNumericTextBox<decimal>>(285);
                form.AddComponentParameter(286, "FloatingLabel", true);
                form.AddComponentParameter(287, "Label", "Left Align");
                form.AddComponentParameter(288, "Placeholder", "Left Align");
                form.AddComponentParameter(289, "Value", TemplateDetail.LeftAlign);
                form.AddComponentParameter(290, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => TemplateDetail.LeftAlign = value));
                form.CloseComponent();
                form.CloseElement();

                form.OpenElement(291, "div");
                form.AddAttribute(292, "class", "mb-2");
                form.OpenComponent<ScomsNumericTextBox<decimal>>(293);
                form.AddComponentParameter(294, "FloatingLabel", true);
                form.AddComponentParameter(295, "Label", "Top Align");
                form.AddComponentParameter(296, "Placeholder", "Top Align");
                form.AddComponentParameter(297, "Value", TemplateDetail.TopAlign);
                form.AddComponentParameter(298, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => TemplateDetail.TopAlign = value));
                form.CloseComponent();
                form.CloseElement();

                // Width and Height are offered for every type except Label and Data.
                if (TemplateDataType != TemplateDataType.Label && TemplateDataType != TemplateDataType.Data)
                {
                    form.OpenElement(299, "div");
                    form.AddAttribute(300, "class", "mb-2");
                    form.OpenComponent<ScomsNumericTextBox<short>>(301);
                    form.AddComponentParameter(302, "FloatingLabel", true);
                    form.AddComponentParameter(303, "Label", "Width");
                    form.AddComponentParameter(304, "Placeholder", "Width");
                    form.AddComponentParameter(305, "Value", TemplateDetail.Width);
                    form.AddComponentParameter(306, "ValueChanged", EventCallback.Factory.Create<short>(this, value => TemplateDetail.Width = value));
                    form.CloseComponent();
                    form.CloseElement();

                    form.OpenElement(308, "div");
                    form.AddAttribute(309, "class", "mb-2");
                    form.OpenComponent<ScomsNumericTextBox<short>>(310);
                    form.AddComponentParameter(311, "FloatingLabel", true);
                    form.AddComponentParameter(312, "Label", "Height");
                    form.AddComponentParameter(313, "Placeholder", "Height");
                    form.AddComponentParameter(314, "Value", TemplateDetail.Height);
                    form.AddComponentParameter(315, "ValueChanged", EventCallback.Factory.Create<short>(this, value => TemplateDetail.Height = value));
                    form.CloseComponent();
                    form.CloseElement();
                }
            }

            if (!IsDesignView)
            {
                form.OpenElement(316, "div");
                form.AddAttribute(317, "class", "mb-2");
                form.OpenComponent<ScomsDropdownList<string, string>>(318);
                form.AddComponentParameter(319, "FloatingLabel", true);
                form.AddComponentParameter(320, "EnableFilter", true);
                form.AddComponentParameter(321, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(Alignment)));
                // Alignment and style are stored as enum member names. Parsing and calling
                // ToString returns the same name, so the string on the DTO is what gets saved.
                form.AddComponentParameter(322, "GetItemValue", (Func<string, string>)(item => Enum.Parse<Alignment>(item).ToString()));
                form.AddComponentParameter(323, "GetItemText", (Func<string, string>)(item => EnumHelper.GetDescription(Enum.Parse<Alignment>(item))));
                form.AddComponentParameter(324, "Label", "Text Align");
                form.AddComponentParameter(325, "Placeholder", "Text Align");
                form.AddComponentParameter(326, "SelectedValue", TemplateDetail.TextAlign);
                form.AddComponentParameter(327, "SelectedValueChanged", EventCallback.Factory.Create<string>(this, value => TemplateDetail.TextAlign = value));
                form.CloseComponent();
                form.CloseElement();

                form.OpenElement(329, "div");
                form.AddAttribute(330, "class", "mb-2");
                form.OpenComponent<ScomsDropdownList<string, string>>(331);
                form.AddComponentParameter(332, "FloatingLabel", true);
                form.AddComponentParameter(333, "EnableFilter", true);
                form.AddComponentParameter(334, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(TextStyle)));
                form.AddComponentParameter(335, "GetItemValue", (Func<string, string>)(item => Enum.Parse<TextStyle>(item).ToString()));
                form.AddComponentParameter(336, "GetItemText", (Func<string, string>)(item => EnumHelper.GetDescription(Enum.Parse<TextStyle>(item))));
                form.AddComponentParameter(337, "Label", "Text Style");
                form.AddComponentParameter(338, "Placeholder", "Text Style");
                form.AddComponentParameter(339, "SelectedValue", TemplateDetail.TextStyle);
                form.AddComponentParameter(340, "SelectedValueChanged", EventCallback.Factory.Create<string>(this, value => TemplateDetail.TextStyle = value));
                form.CloseComponent();
                form.CloseElement();

                // This checks the grid filter, not the form's own type. For example, a new
                // CombinedData detail added from design view while the filter is on Label shows no
                // Text Case field.
                if (TemplateDataTypeForFilter is TemplateDataType.Data or TemplateDataType.CombinedText or TemplateDataType.CombinedData)
                {
                    form.OpenElement(341, "div");
                    form.AddAttribute(342, "class", "mb-2");
                    form.OpenComponent<ScomsDropdownList<TextFormat, string>>(343);
                    form.AddComponentParameter(344, "FloatingLabel", true);
                    form.AddComponentParameter(345, "EnableFilter", true);
                    form.AddComponentParameter(346, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(TextFormat)));
                    form.AddComponentParameter(347, "GetItemValue", (Func<string, TextFormat>)(item => Enum.Parse<TextFormat>(item)));
                    form.AddComponentParameter(348, "GetItemText", (Func<string, string>)(item => EnumHelper.GetDescription(Enum.Parse<TextFormat>(item))));
                    form.AddComponentParameter(349, "Label", "Text Case");
                    form.AddComponentParameter(350, "Placeholder", "Text Case");
                    form.AddComponentParameter(351, "SelectedValue", TemplateDetail.TextFormat);
                    form.AddComponentParameter(352, "SelectedValueChanged", EventCallback.Factory.Create<TextFormat>(this, value => TemplateDetail.TextFormat = value));
                    form.CloseComponent();
                    form.CloseElement();
                }

                form.OpenElement(353, "div");
                form.AddAttribute(354, "class", "mb-2 mt-auto");
                form.OpenComponent<ScomsCheckbox>(355);
                form.AddComponentParameter(356, "Label", "Active");
                // New details start checked, because the form opening sets IsActive to true.
                form.AddComponentParameter(357, "Checked", TemplateDetail.IsActive);
                form.AddComponentParameter(358, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => TemplateDetail.IsActive = value));
                form.CloseComponent();
                form.CloseElement();
            }

            // The upload is offered for Background details, and for Image details unless the
            // caption is "profilePicture".
            if ((TemplateDataType == TemplateDataType.Image && TemplateDetail.Caption != "profilePicture") || TemplateDataType == TemplateDataType.Background)
            {
                form.OpenElement(359, "div");
                form.AddAttribute(360, "class", "mb-2");
                // Shows the current image at full width. After a successful upload it switches to
                // the newly returned URL on the next render.
                if (!string.IsNullOrWhiteSpace(TemplateDetail?.ImageUrl))
                {
                    form.OpenElement(361, "img");
                    form.AddAttribute(362, "class", "img-fluid w-100 mb-2");
                    form.AddAttribute(363, "alt");
                    form.AddAttribute(364, "src", TemplateDetail?.ImageUrl);
                    form.CloseElement();
                }

                // The upload component receives this fragment to list the names of the chosen
                // files, one centered paragraph each.
                RenderFragment<IReadOnlyList<IBrowserFile>> selectedTemplate = files => list =>
                {
                    foreach (var file in files)
                    {
                        list.OpenElement(370, "p");
                        list.AddAttribute(371, "class", "text-center");
                        list.AddContent(372, file?.Name);
                        list.CloseElement();
                    }
                };
                // Only .jpg, .jpeg and .png are accepted by the picker. A change goes straight to
                // UploadImageAsync, which uploads the first file at once.
                form.OpenComponent<ScomsFileUpload<IReadOnlyList<IBrowserFile>>>(365);
                form.AddComponentParameter(366, "Accept", ".jpg,.jpeg,.png");
                form.AddComponentParameter(367, "UploadButtonText", "Browse Template");
                form.AddComponentParameter(368, "OnFilesChanged", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, UploadImageAsync));
                form.AddAttribute(369, "SelectedTemplate", selectedTemplate);
                form.CloseComponent();
                form.CloseElement();
            }
        }
    }
}
