/*
 * Shows a client's subscriptions as a Blazor component whose markup is built by hand in
 * BuildRenderTree. In client-profile mode it shows a card list, a toolbar and a balance badge.
 * Otherwise it shows a sortable grid and buttons taken from the sub-menu's actions. Initialization
 * reads the sub-menu, organisation info from local storage and the client list, then loads the
 * subscriptions and the fiscal-year balance at the same time. Status changes, deletes and payment
 * reprocessing each take two steps: an Open method stores the row and shows a dialog, and that
 * dialog's OnClose calls the handler with true to run the request or false to close. Spinner
 * flags, dialog flags, AccountId and Subscriptions are shared by all handlers and read on every
 * render.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Blazored.LocalStorage;
using NepDate;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Download;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Payment.ConnectIps;
using CYRODEX.Shared.ScomsInventory;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.ListView;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Pos;
using Allevik.Scoms.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Allevik.Scoms.Shared.Helper;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;

namespace Allevik.Scoms.Shared.Components.Subscriptions;

/// <summary>
/// Builds its output in BuildRenderTree rather than in markup. Each call site uses fixed sequence
/// numbers, and helper methods take a base number and add small offsets. When adding frames, keep
/// the numbers of existing call sites unchanged so Blazor's diffing still matches them.
/// </summary>
public class SubscriptionsComponent : ComponentBase
{
    #region Injects

    /// <summary>
    /// Used only by LoadBalanceAsync to fetch the figures the balance badge is computed from.
    /// </summary>
    [Inject]
    public IBalanceConfirmationClient BalanceConfirmationClient { get; set; }

    [Inject]
    public IPaymentClient PaymentClient { get; set; }

    [Inject]
    public IPdfGenerationService PdfGenerationService { get; set; }

    /// <summary>
    /// Receives the data URL that OpenDocumentAsync builds from a downloaded subscription document.
    /// </summary>
    [Inject]
    public IPreviewer Previewer { get; set; }

    /// <summary>
    /// Downloads the document attached to a bank-deposit subscription.
    /// </summary>
    [Inject] public IStorageClient StorageClient { get; set; }

    /// <summary>
    /// Receives the column headings and row objects that PrepareExportData produces, for both PDF
    /// and Excel.
    /// </summary>
    [Inject] public IExportService ExportService { get; set; }

    [Inject]
    public ICustomersClient CustomersClient { get; set; }

    [Inject]
    public ISubscriptionClient SubscriptionClient { get; set; }

    [Inject]
    public JsInteropService JsInteropService { get; set; }

    [Inject]
    public IToastService ToastService { get; set; }

    /// <summary>
    /// Read once during initialization, under the key "orgnInfo".
    /// </summary>
    [Inject]
    public ILocalStorageService LocalStorageService { get; set; }

    #endregion

    #region Parameters


    /// <summary>
    /// When true, the header shows a filterable client dropdown, and picking a client reloads the
    /// subscriptions for that account.
    /// </summary>
    [Parameter]
    public bool ShowVendorDropdown { get; set; } = true;

    /// <summary>
    /// In client-profile mode, Renew raises this with 0 and Edit raises it with the row's
    /// SubscriptionId, instead of opening the inline entry dialog.
    /// </summary>
    [Parameter]
    public EventCallback<int> OnRenew { get; set; }

    /// <summary>
    /// Raised with the whole row by the Service Agreement button, which only renders in
    /// client-profile mode.
    /// </summary>
    [Parameter]
    public EventCallback<DtoForSubscriptionDetail> OpenAgreement { get; set; }

    /// <summary>
    /// Raised by the Balance Confirmation toolbar button, which only renders in client-profile
    /// mode.
    /// </summary>
    [Parameter]
    public EventCallback OnPreviewBalanceConfirmation { get; set; }

    /// <summary>
    /// Passed with the two URL parameters to pick the sub-menu whose actions become the toolbar
    /// buttons in non-profile mode.
    /// </summary>
    [Parameter]
    public Guid SubMenuId { get; set; }

    /// <summary>
    /// A "/" is prepended before the lookup, so pass this value without a leading slash.
    /// </summary>
    [Parameter]
    public string ApplicationUrl { get; set; }

    [Parameter]
    public string MenuUrl { get; set; }

    /// <summary>
    /// Chooses between two layouts. True gives the card list, the profile toolbar, the info alert
    /// and parent callbacks for renew and edit. False gives the grid, the menu-action buttons, the
    /// row action dropdown and the inline entry dialog.
    /// </summary>
    [Parameter]
    public bool ForClientProfile { get; set; }

    /// <summary>
    /// Sets which account is loaded, and OnVendorChangedAsync also writes it when a client is
    /// picked. In non-profile mode, a value of zero or less makes RefreshSubscriptionsAsync use the
    /// string overload with an empty string instead of the id.
    /// </summary>
    [Parameter]
    public int AccountId { get; set; }
    /// <summary>
    /// A CSS length used for both the grid's Height and MaxHeight and for the list container's
    /// max-height.
    /// </summary>
    [Parameter]
    public string MaxGridHeight { get; set; } = "60vh";
    #endregion

    /// <summary>
    /// Its Actions list becomes one toolbar button each in non-profile mode; when it is null, no
    /// buttons render.
    /// </summary>
    public DtoForSubMenus? SubMenu { get; set; }

    /// <summary>
    /// Replaced as a whole on each load and null until the first load finishes. The renderers, the
    /// export and the renew and new-entry checks all read from here.
    /// </summary>
    public IEnumerable<DtoForSubscriptionDetail>? Subscriptions { get; set; }

    #region Private Properties

    /// <summary>
    /// Set by initialization, RefreshSubscriptionsAsync and LoadBalanceAsync alike. While it is
    /// true, the whole card, list or grid is replaced by a spinner, but the dialogs stay rendered.
    /// </summary>
    private bool ShowSpinner { get; set; }

    private DtosForOrgnAuthResponse AuthResponse { get; set; }

    /// <summary>
    /// Captured through AddComponentReferenceCapture when the grid renders, so it stays null in
    /// client-profile mode and until the first grid render. Search and export go through it.
    /// </summary>
    private ScomsGridView<DtoForSubscriptionDetail>? SubscriptionsGrid { get; set; }

    private bool ShowProcessPaymentPanel { get; set; }

    /// <summary>
    /// Shows the "Exporting to PDF..." overlay while a proforma or invoice PDF is being generated.
    /// </summary>
    private bool ShowPdfSpinner { get; set; }

    #endregion

    /// <summary>
    /// The data source of the client dropdown, and the lookup that puts a client name into the
    /// status-change dialog.
    /// </summary>
    public List<CustomersDto>? Vendors { get; set; }


    #region Lifecylce Events

    /// <summary>
    /// The client list is loaded first, so the dropdown has data. Then the subscriptions and the
    /// balance are requested in parallel.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;

            // Get submenu actions
            SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);

            // Stores the organisation info kept under "orgnInfo".
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

            Vendors = await CustomersClient.GetCusSupListAsync().ConfigureAwait(false);

            // Both tasks catch their own exceptions and show them as toasts, so a failure in one
            // does not stop the other or reach this try block.
            var tasks = new List<Task>
            {
                RefreshSubscriptionsAsync(),
                LoadBalanceAsync()
            };

            // ConfigureAwait(false) lets the rest of this method resume off the renderer's
            // context. That is why the loaders queue their re-render through InvokeAsync.
            await Task.WhenAll(tasks).ConfigureAwait(false);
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
            // Each loader also clears ShowSpinner in its own finally, so the first one to finish
            // hides the spinner.
            ShowSpinner = false;
        }
    }

    #endregion

    /// <summary>
    /// In client-profile mode it loads by AccountId whatever its value. Otherwise an AccountId of
    /// 42 uses the int overload, and 0 uses the string overload with an empty string. It also
    /// serves as the Refresh button handler and runs after status updates, reprocessing and closing
    /// the entry dialog.
    /// </summary>
    private async Task RefreshSubscriptionsAsync()
    {
        try
        {
            ShowSpinner = true;

            if (ForClientProfile)
            {
                Subscriptions = await SubscriptionClient.GetSubscriptionsAsync(AccountId).ConfigureAwait(false);
            }
            else
            {
                Subscriptions = AccountId > 0 ? 
                    await SubscriptionClient.GetSubscriptionsAsync(AccountId).ConfigureAwait(false) 
                    : await SubscriptionClient.GetSubscriptionsAsync(string.Empty).ConfigureAwait(false);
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
            ShowSpinner = false;
            // Queues the re-render on the renderer's dispatcher without awaiting it, because the
            // await above may have resumed on another context.
            InvokeAsync(StateHasChanged);
        }
    }


    /// <summary>
    /// Asks for the balance of the current Nepali fiscal year, from its start date to its end date
    /// as strings, for the current AccountId and the configured tenant, office and staff. The
    /// result is shown only in the client-profile badge.
    /// </summary>
    private async Task LoadBalanceAsync()
    {
        try
        {
            ShowSpinner = true;
            // The fiscal year is derived from today's Nepali date, so the range moves to the next
            // fiscal year at that year's start.
            var selectedDate = NepaliDate.Now;
            var fiscalStartDate = selectedDate
                .FiscalYearStartDate().ToString();
            var fiscalEndDate = selectedDate.FiscalYearEndDate().ToString();

            // Get balance confirmation
            var balance = await BalanceConfirmationClient.GetBalanceConfirmationAsync(new BalanceConfirmationRequest()
            {
                TenantId = ScomsConfig.AllevikTenantId,
                AccountId = AccountId,
                OfficeId = (short)ScomsConfig.AllevikOfficeId,
                StaffId = (short)ScomsConfig.AllevikStaffId,
                WithTemplate = false,
                FromDate = fiscalStartDate,
                ToDate = fiscalEndDate
            });

            // Computed as proforma net minus sales net plus ledger balance. For example, 5000 -
            // 3000 + 1200 gives 3200. If the response is null, the whole expression is null and
            // the decimal cast throws. The generic catch then shows the message, and BalanceAmount
            // keeps its previous value.
            BalanceAmount = (decimal)(balance?.ProformaNetAmount - balance?.SalesNetAmount + balance?.LedgerBalance);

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
            ShowSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    #region Export

    /// <summary>
    /// Columns and rows both come from the grid's visible state, so export matches the current
    /// search, sort and column visibility. Columns marked Exportable false are expected to be left
    /// out. In client-profile mode no grid renders, so the list's rows are exported under its labels.
    /// </summary>
    private (List<string>? columns, List<object>? data) PrepareExportData()
    {
        // No grid is captured in this mode, so the rows are projected from Subscriptions into
        // anonymous objects, with enums turned into strings and NetAmount computed as
        // InvoiceAmount plus TaxAmount.
        if (ForClientProfile)
        {
            // The ten labels follow the same order as the ten projected properties, so add or move
            // a field in both places together.
            return (new List<string> { "Status", "Subscription Type", "No. of Students", "Price", "Start Date", "End Date", "Invoice Amt", "Tax Amt", "Net Amt", "Payment Method" },
                (Subscriptions ?? new List<DtoForSubscriptionDetail>()).Select(x => (object)new { PaymentStatus = x.PaymentStatus.ToString(), SubscriptionType = x.SubscriptionType.ToString(), x.NosOfStudent, x.SubscriptionPrice, x.StartDate, x.EndDate, x.InvoiceAmount, x.TaxAmount, NetAmount = x.InvoiceAmount + x.TaxAmount, PaymentMethod = x.PaymentMethod.ToString() }).ToList());
        }

        // If the grid has not been captured yet, both values are null and the export methods pass
        // them on as they are.
        var columns = SubscriptionsGrid?.GetVisibleColumns()?.Select(x => x.Heading).ToList();
        var data = SubscriptionsGrid?.GetVisibleData();
        return (columns, data);
    }

    private async Task ExportToPdfAsync()
    {
        var (columns, data) = PrepareExportData();
        // The note "Client Subscriptions" goes with the PDF, and the rows are exported typed as
        // object.
        await ExportService.ExportToPdfAsync<object>(columns!, data!, note: "Client Subscriptions").ConfigureAwait(false);
    }

    private async Task ExportToExcelAsync()
    {
        var (columns, data) = PrepareExportData();
        // The file name is "Client_Subscriptions", and the same caption as the PDF is passed as
        // the last argument.
        await ExportService.ExportToExcelAsync<object>(columns!, data!, "Client_Subscriptions", null, "Client Subscriptions").ConfigureAwait(false);
    }

    /// <summary>
    /// Returns true when there is no grid or when the grid's sorted data is null or empty. Since no
    /// grid exists in client-profile mode, it returns true there.
    /// </summary>
    private bool DisableExportBtn()
    {
        return SubscriptionsGrid is null || SubscriptionsGrid.SortedDataSource?.Any() != true;
    }



    #endregion


    #region Transaction

    /// <summary>
    /// Gives ClientReceivables transactions one background colour and every other transaction type
    /// the other colour.
    /// </summary>
    private static string TransactionGridRowColorProvider(DtoForClientTransaction transaction)
    {
        return transaction.TransactionType == TenantTransactionType.ClientReceivables ? "#f0f8ff" : "#E0FFE0";
    }

    #endregion

    #region Subcriptions

    /// <summary>
    /// AccountId is set before the request, so later refreshes and the entry dialog use the newly
    /// picked client. This method uses the int overload even when the value is 0, and it does not
    /// reload the balance.
    /// </summary>
    private async Task OnVendorChangedAsync(int accountId)
    {
        AccountId = accountId;

        try
        {
            ShowSpinner = true;

            Subscriptions = await SubscriptionClient.GetSubscriptionsAsync(AccountId).ConfigureAwait(false);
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
            ShowSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// These three properties hold the state of the status-change dialog: whether it shows, whether
    /// its primary button is disabled, and that button's label.
    /// </summary>
    public bool ShowUpdateStatusConfirmation { get; set; }
    public bool DisableUpdateStatusConfirmationPrimaryBtn { get; set; }
    public string UpdateStatusConfirmationPrimaryBtnText { get; set; }

    /// <summary>
    /// The chosen status is written onto the row object itself, the same instance held in
    /// Subscriptions. Both the dialog text and the update request read it from there. Dismissing
    /// the dialog leaves that value on the row until the list is reloaded.
    /// </summary>
    private void OpenSubscriptionUpdateConfirmation(DtoForSubscriptionDetail subscriptionDetail,
        SubscriptionPaymentStatus status)
    {
        SubscriptionDetailForUpdate = subscriptionDetail;
        SubscriptionDetailForUpdate.PaymentStatus = status;
        ShowUpdateStatusConfirmation = true;
        DisableUpdateStatusConfirmationPrimaryBtn = false;
        UpdateStatusConfirmationPrimaryBtnText = "Update";
    }

    /// <summary>
    /// Set by OpenSubscriptionUpdateConfirmation and read by the dialog content and by
    /// UpdateSubscriptionStatusAsync.
    /// </summary>
    public DtoForSubscriptionDetail? SubscriptionDetailForUpdate { get; set; }

    /// <summary>
    /// False means the dialog was dismissed, so it only closes. True sends the row's ids and new
    /// status with the configured office and staff ids, then reloads the list on success. The
    /// finally block closes the dialog and restores the button on success, on failure and on
    /// exception alike.
    /// </summary>
    private async Task UpdateSubscriptionStatusAsync(bool status)
    {
        if (!status)
        {
            ShowUpdateStatusConfirmation = false;
            return;
        }

        try
        {
            // The primary button is disabled and relabelled while the request runs, so a second
            // click cannot send the update twice.
            DisableUpdateStatusConfirmationPrimaryBtn = true;
            UpdateStatusConfirmationPrimaryBtnText = "Updating...";
            var request = new UpdatePaymentStatusRequestDto()
            {
                SubscriptionId = SubscriptionDetailForUpdate.SubscriptionId,
                TransactionId = SubscriptionDetailForUpdate.TransactionId,
                PaymentStatus = SubscriptionDetailForUpdate.PaymentStatus,
                VOfficeId = (short)ScomsConfig.AllevikOfficeId,
                StaffId = ScomsConfig.AllevikStaffId,
            };

            var response = await SubscriptionClient.UpdateSubscriptionPaymentStatusAsync(request).ConfigureAwait(false);

            if (response.IsSuccess)
            {
                ToastService.ShowSuccess(response.Message);
                await RefreshSubscriptionsAsync().ConfigureAwait(false);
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
            ShowUpdateStatusConfirmation = false;
            DisableUpdateStatusConfirmationPrimaryBtn = false;
            UpdateStatusConfirmationPrimaryBtnText = "Update";
        }
    }

    public bool ShowViewDocSpinner { get; set; }

    /// <summary>
    /// On any exception it shows a toast and returns a freshly constructed DownloadResponse, so the
    /// caller only has to check Content. The row's DocUrl is sent as both FileUrl and FileName.
    /// </summary>
    private async Task<DownloadResponse> LoadDocumentAsync(DtoForSubscriptionDetail subscription)
    {
        var response = new DownloadResponse();
        try
        {
            var downloadRequest = new DownloadRequest()
            {
                RequestFor = FileRequestFor.Subscription,
                FileId = subscription.SubscriptionId.ToString(),
                FileUrl = subscription.DocUrl,
                FileName = subscription.DocUrl,
                SubRequestType = FileSubRequestType.Subscription
            };

            response = await StorageClient.DownloadAsync(downloadRequest).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }

        return response;
    }

    /// <summary>
    /// Turns the downloaded base64 content into a data URL with the returned content type and opens
    /// it in the previewer. For a file named "receipt.jpg", the extension is "jpg", and the flag
    /// passed last is true only when ImageExtensions contains ".jpg". A name without a dot gives
    /// the whole name as the extension.
    /// </summary>
    private async Task OpenDocumentAsync(DtoForSubscriptionDetail subscription)
    {
        ShowViewDocSpinner = true;
        var response = await LoadDocumentAsync(subscription).ConfigureAwait(false);
        ShowViewDocSpinner = false;
        // Covers both a failed download, which returns an empty response, and a found record that
        // has no content.
        if (string.IsNullOrEmpty(response.Content))
        {
            ToastService.ShowError("Document not found.");
            return;
        }

        var base64FirstPart = $"data:{response.ContentType};base64,";
        var extension = response.FileName.Split('.').Last();
        Previewer.OpenPreviewer(base64FirstPart + response.Content, "Document", null, ScomsConfig.ImageExtensions?.Contains("." + extension)==true);
    }

    /// <summary>
    /// Generates the sales-invoice PDF for the row's InvoiceId under the configured tenant, with
    /// the PDF spinner shown for the duration.
    /// </summary>
    private async Task ExportInvoiceAsync(DtoForSubscriptionDetail subscriptionDetail)
    {
        ShowPdfSpinner = true;
        await PdfGenerationService.GenerateSalesInvoicePdfAsync(subscriptionDetail.InvoiceId,
            ScomsConfig.AllevikTenantId).ConfigureAwait(false);
        ShowPdfSpinner = false;
        // Queues a re-render so the spinner is hidden after the await.
        InvokeAsync(StateHasChanged);
    }



    /// <summary>
    /// These three properties hold the state of the reprocess dialog: whether it shows, whether its
    /// primary button is disabled, and that button's label.
    /// </summary>
    public bool ShowReprocessConfirmation { get; set; }
    public bool DisableReprocessConfirmationPrimaryBtn { get; set; }
    public string ReprocessConfirmationPrimaryBtnText { get; set; }

    public string TransactionIdForReprocess { get; set; }
    /// <summary>
    /// The invoice amount in hundredths, truncated to an int. For example, 1234.567 becomes 123456.
    /// Tax is not included.
    /// </summary>
    public int TransactionAmtForReprocess { get; set; }

    /// <summary>
    /// Stores the transaction id and amount that ReprocessPaymentAsync sends, then shows the dialog
    /// with an enabled "Yes" button.
    /// </summary>
    private void OpenPaymentConfirmation(DtoForSubscriptionDetail subscriptionDetail)
    {
        ShowReprocessConfirmation = true;
        ReprocessConfirmationPrimaryBtnText = "Yes";
        DisableReprocessConfirmationPrimaryBtn = false;

        TransactionIdForReprocess = subscriptionDetail.TransactionId;
        TransactionAmtForReprocess = (int)(subscriptionDetail.InvoiceAmount * 100);
    }

    /// <summary>
    /// False closes the dialog. True sends a validation request built from the configured merchant
    /// and app ids and the stored transaction. On success it shows a toast and reloads the list; on
    /// failure it shows the message.
    /// </summary>
    private async Task ReprocessPaymentAsync(bool status)
    {
        if (!status)
        {
            ShowReprocessConfirmation = false;
            return;
        }

        try
        {
            DisableReprocessConfirmationPrimaryBtn = true;
            ReprocessConfirmationPrimaryBtnText = "Processing...";
            var paymentValidation = new PaymentValidationRequestDto()
            {
                MerchantId = Convert.ToInt32(ScomsConfig.PgMerchantId),
                AppId = ScomsConfig.PgAppId,
                ReferenceId = TransactionIdForReprocess,
                TxnAmt = TransactionAmtForReprocess
            };

            var response = await PaymentClient.PaymentValidationAsync(paymentValidation).ConfigureAwait(false);

            // The dialog is closed only after a response arrives. If an exception is thrown before
            // that, it stays open with its button restored by the finally block.
            ShowReprocessConfirmation = false;

            if (response.IsSuccess)
            {
                ToastService.ShowSuccess("Payment successful!");
                await RefreshSubscriptionsAsync().ConfigureAwait(false);
            }
            else
            {
                ToastService.ShowError(response.Message, false);
            }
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
            DisableReprocessConfirmationPrimaryBtn = false;
            ReprocessConfirmationPrimaryBtnText = "Yes";
        }
    }
    #endregion

    /// <summary>
    /// SubscriptionEntryComponent is added to the tree only while this is true, so each opening
    /// creates a fresh instance.
    /// </summary>
    public bool ShowSubscriptionEntryDialog { get; set; }


    /// <summary>
    /// Both results hide the entry dialog, and only true reloads the subscriptions.
    /// </summary>
    private async Task OnRenewClose(bool status)
    {
        if (!status)
        {
            ShowSubscriptionEntryDialog = false;
            return;
        }

        ShowSubscriptionEntryDialog = false;
        
        await RefreshSubscriptionsAsync().ConfigureAwait(false);
    }

    
    /// <summary>
    /// A null list gives a null count, and null &lt;= 0 is false, so Renew stays enabled. An empty
    /// list gives 0 &lt;= 0, which disables it. A list with any Pending row also disables it,
    /// whatever its size.
    /// </summary>
    private bool DisableSubscriptionRenew()
    {
        return this.Subscriptions?.Count() <= 0 || this.Subscriptions?.Any(x=>x.PaymentStatus == SubscriptionPaymentStatus.Pending) == true;
    }

    /// <summary>
    /// Set by LoadBalanceAsync and shown in the client-profile badge.
    /// </summary>
    public decimal BalanceAmount { get; set; }
    
    /// <summary>
    /// The id handed to the entry dialog. It is 0 when renewing and the row's id when editing.
    /// </summary>
    public int SubscriptionId { get; set; }


    /// <summary>
    /// In client-profile mode it raises OnRenew with 0. Otherwise it resets SubscriptionId to 0 and
    /// opens the inline entry dialog.
    /// </summary>
    private async Task RenewBtnClickedAsync()
    {
        if (ForClientProfile)
        {
            await OnRenew.InvokeAsync(0).ConfigureAwait(false);
        }
        else
        {
            SubscriptionId = 0;
            ShowSubscriptionEntryDialog = true;
        }
    }

    /// <summary>
    /// The id is stored before branching, so the inline dialog opened in non-profile mode receives
    /// it.
    /// </summary>
    private async Task OnSubscriptionEditAsync(int subscriptionId)
    {
        SubscriptionId = subscriptionId;

        if (ForClientProfile)
        {
            await OnRenew.InvokeAsync(subscriptionId).ConfigureAwait(false);
        }
        else
        {
            ShowSubscriptionEntryDialog = true;
        }
    }

    /// <summary>
    /// True once the loaded list has at least one row. It is false when the list is null or empty.
    /// </summary>
    private bool DisableNewEntryBtn()
    {
        return Subscriptions != null && Subscriptions.Any();
    }

    /// <summary>
    /// Generates the proforma PDF from the row's MasterId under the configured tenant, with the PDF
    /// spinner shown.
    /// </summary>
    private async Task ExportPerformaAsync(DtoForSubscriptionDetail context)
    {
        ShowPdfSpinner = true;
        await PdfGenerationService.GeneratePerformaInvoicePdfAsync(context.MasterId, ScomsConfig.AllevikTenantId).ConfigureAwait(false);
        ShowPdfSpinner = false;
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// These four properties hold the delete dialog's state: the target id, whether it shows,
    /// whether its button is disabled, and the button's label.
    /// </summary>
    public int SubscriptionIdToDelete { get; set; }
    public bool ShowSubscriptionDeleteConfirmation { get; set; }
    public bool DisableSubscriptionDeleteConfirmationBtn { get; set; }

    public string SubscriptionDeleteConfirmationBtnText { get; set; }

    /// <summary>
    /// Stores the row's id, shows the dialog and resets its button to an enabled "Delete".
    /// </summary>
    private void OpenDeleteConfirmation(DtoForSubscriptionDetail subscriptionDetail)
    {
        ShowSubscriptionDeleteConfirmation = true;
        SubscriptionIdToDelete = subscriptionDetail.SubscriptionId;
        SubscriptionDeleteConfirmationBtnText = "Delete";
        DisableSubscriptionDeleteConfirmationBtn = false;
    }

    /// <summary>
    /// False closes the dialog. True sends the delete for SubscriptionIdToDelete. A failed response
    /// shows the error and returns early, leaving the dialog open, while success closes it.
    /// Subscriptions is not reloaded in this method.
    /// </summary>
    private async Task DeleteSubscriptionAsync(bool status)
    {
        if (!status)
        {
            ShowSubscriptionDeleteConfirmation = false;
            return;
        }

        try
        {
            SubscriptionDeleteConfirmationBtnText = "Deleting...";
            DisableSubscriptionDeleteConfirmationBtn = true;

            var response = await SubscriptionClient.DeleteSubscriptionAsync(SubscriptionIdToDelete).ConfigureAwait(false);

            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }
            
            ShowSubscriptionDeleteConfirmation = false;

            ToastService.ShowSuccess(response.Message);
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
            SubscriptionDeleteConfirmationBtnText = "Delete";
            DisableSubscriptionDeleteConfirmationBtn = false;
        }
    }

    #region Render

    /// <summary>
    /// The PDF and document spinners are overlays that render alongside the content. The main
    /// spinner replaces the whole card, list and grid. The dialogs are added last and outside that
    /// branch, so an open dialog stays in the tree while data loads.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (ShowPdfSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.AddComponentParameter(1, "Centered", true);
            builder.AddComponentParameter(2, "Label", "Exporting to PDF...");
            builder.CloseComponent();
        }

        if (ShowViewDocSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(3);
            builder.AddComponentParameter(4, "Centered", true);
            builder.AddComponentParameter(5, "Label", "Viewing Document...");
            builder.CloseComponent();
        }

        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(6);
            builder.CloseComponent();
        }
        else
        {
            // Opens the card, its header and the flex row that holds the toolbar, dropdown and
            // search box. All of them are closed before the list or grid, which therefore renders
            // after the card rather than inside it.
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "card");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "card-header py-1 px-2");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "d-flex align-items-center justify-content-between gap-1");

            if (ForClientProfile)
            {
                BuildClientProfileToolbar(builder);
            }
            else
            {
                BuildMenuActions(builder);
            }

            if (ShowVendorDropdown)
            {
                // Each option's value is its AccountId and its text is "Name - Address". Clearing
                // is allowed, and a change goes to OnVendorChangedAsync.
                builder.OpenComponent<ScomsDropdownList<int, CustomersDto>>(58);
                builder.AddComponentParameter(59, "EnableFilter", true);
                builder.AddComponentParameter(60, "Placeholder", "Select Client");
                builder.AddComponentParameter(61, "GetItemValue", new Func<CustomersDto, int>(item => item.AccountId));
                builder.AddComponentParameter(62, "GetItemText", new Func<CustomersDto, string>(item => item.Name + " - " + item.Address));
                builder.AddComponentParameter(63, "Clearable", true);
                builder.AddComponentParameter(64, "SelectedValue", AccountId);
                builder.AddComponentParameter(65, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnVendorChangedAsync));
                builder.AddComponentParameter(66, "DataSource", Vendors);
                builder.CloseComponent();
            }

            // An empty element with automatic side margins, which pushes the search box to the
            // right end of the header.
            builder.AddMarkupContent(67, "<div class=\"mx-auto\"></div>");
            builder.OpenElement(68, "div");
            builder.OpenComponent<ScomsTextBox>(69);
            builder.AddComponentParameter(70, "Placeholder", "Search");
            // Search text is forwarded to the grid only, so it has no effect in client-profile
            // mode, where no grid is captured.
            builder.AddComponentParameter(71, "OnInput", EventCallback.Factory.Create<string>(this, (string text) => SubscriptionsGrid?.Search(text)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            if (ForClientProfile)
            {
                BuildSubscriptionList(builder);
            }
            else
            {
                BuildSubscriptionGrid(builder);
            }

            if (ForClientProfile)
            {
                // A fixed informational note shown only under the client-profile list.
                builder.AddMarkupContent(337, "<div class=\"alert alert-info mt-1 mb-0\"><p><strong>ScomsERP</strong> is a prepaid service. Please ensure your subscription is active to continue uninterrupted access. Monthly, Quarterly, Half-Yearly and Annually Plans are available.</p></div>");
            }
        }

        BuildDialogs(builder);
    }

    /// <summary>
    /// Renew raises OnRenew with 0 directly and is disabled by DisableSubscriptionRenew. Refresh,
    /// Balance Confirmation, PDF export and Excel export follow, and then a badge with
    /// BalanceAmount.
    /// </summary>
    private void BuildClientProfileToolbar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsButton>(13);
        builder.AddComponentParameter(14, "Title", "Renew");
        builder.AddComponentParameter(15, "IsDisabled", DisableSubscriptionRenew());
        builder.AddComponentParameter(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnRenew.InvokeAsync(0)));
        builder.AddComponentParameter(17, "ChildContent", (RenderFragment)(contentBuilder => contentBuilder.AddMarkupContent(18, "<i class=\"fa fa-shuffle\"></i> Renew")));
        builder.CloseComponent();

        // Each icon button uses its base number to base + 4 in this builder and base + 5 inside
        // its child fragment, which is why the bases here are at least five apart.
        BuildIconButton(builder, 20, "Refresh", null, EventCallback.Factory.Create<MouseEventArgs>(this, RefreshSubscriptionsAsync), "fa fa-refresh");
        BuildIconButton(builder, 25, "Balance Confirmation", null, EventCallback.Factory.Create<MouseEventArgs>(this, () => OnPreviewBalanceConfirmation.InvokeAsync()), "fa fa-file-lines");
        BuildIconButton(builder, 30, "Export To PDF", "btn-danger", EventCallback.Factory.Create<MouseEventArgs>(this, ExportToPdfAsync), "fa fa-file-pdf");
        BuildIconButton(builder, 37, "Export To Excel", "btn-success", EventCallback.Factory.Create<MouseEventArgs>(this, ExportToExcelAsync), "fa fa-file-excel");

        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "my-auto");
        builder.OpenElement(45, "span");
        builder.AddAttribute(46, "class", "badge bg-primary");
        builder.AddContent(47, "Balance: ");
        builder.AddContent(48, BalanceAmount);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Makes one button per sub-menu action. The click and the disabled state are both delegated to
    /// ActionService, which is given this component and the action's Function or Method value.
    /// Every iteration reuses the same sequence numbers, as Blazor expects in loops.
    /// </summary>
    private void BuildMenuActions(RenderTreeBuilder builder)
    {
        foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
        {
            builder.OpenComponent<ScomsButton>(49);
            builder.AddComponentParameter(50, "ButtonClass", action?.ButtonClass);
            builder.AddComponentParameter(51, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddComponentParameter(52, "Title", action?.Title);
            builder.AddComponentParameter(53, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
            builder.AddComponentParameter(54, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
            builder.AddComponentParameter(55, "ChildContent", (RenderFragment)(iconBuilder =>
            {
                iconBuilder.OpenElement(56, "i");
                iconBuilder.AddAttribute(57, "class", action?.Icon);
                iconBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Wraps the list view in a scrolling white container capped at MaxGridHeight, and renders each
    /// item through BuildSubscriptionListItem.
    /// </summary>
    private void BuildSubscriptionList(RenderTreeBuilder builder)
    {
        builder.OpenElement(72, "div");
        builder.AddAttribute(73, "style", "max-height: " + MaxGridHeight + "; overflow: auto; background-color: white");
        builder.OpenComponent<ScomsListViewComponent<DtoForSubscriptionDetail>>(74);
        builder.AddComponentParameter(75, "DataSource", Subscriptions);
        builder.AddComponentParameter(76, "Template", (RenderFragment<DtoForSubscriptionDetail>)(context => itemBuilder => BuildSubscriptionListItem(itemBuilder, context)));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Lays out one card item: a status badge, then two columns of labelled values, then a column
    /// of icon buttons. The document button appears only for bank deposits that have a DocUrl.
    /// </summary>
    private void BuildSubscriptionListItem(RenderTreeBuilder builder, DtoForSubscriptionDetail context)
    {
        builder.OpenElement(77, "div");
        builder.OpenElement(78, "div");
        BuildStatusBadge(builder, context);
        builder.CloseElement();

        builder.OpenElement(89, "div");
        builder.AddAttribute(90, "class", "d-flex gap-1");
        builder.OpenElement(91, "div");
        builder.AddAttribute(92, "class", "row flex-grow-1");

        builder.OpenElement(93, "div");
        builder.AddAttribute(94, "class", "col-md-6");
        // Each labelled value takes four sequence numbers from its base, so the bases here step by
        // five.
        BuildLabelledValue(builder, 95, "Subscription Type: ", context.SubscriptionType);
        BuildLabelledValue(builder, 100, "No. of Students: ", context.NosOfStudent);
        BuildLabelledValue(builder, 105, "Price: ", context.SubscriptionPrice);
        BuildLabelledValue(builder, 110, "Start Date: ", context.StartDate);
        BuildLabelledValue(builder, 115, "End Date: ", context.EndDate);
        builder.CloseElement();

        builder.OpenElement(120, "div");
        builder.AddAttribute(121, "class", "col-md-6");
        if (context.PaymentMethod == SubscriptionPaymentMethod.BankDeposit && !string.IsNullOrWhiteSpace(context?.DocUrl))
        {
            BuildViewDocumentButton(builder, 122, "btn btn-link p-1 m-0 border-0", context);
        }
        BuildLabelledValue(builder, 127, "Invoice Amt: ", context.InvoiceAmount);
        BuildLabelledValue(builder, 132, "Tax Amt: ", context.TaxAmount);
        // Net is computed rather than read. For example, 1000 invoice plus 130 tax shows 1130.
        BuildLabelledValue(builder, 137, "Net Amt: ", context?.InvoiceAmount + context?.TaxAmount);
        BuildLabelledValue(builder, 142, "Payment Method: ", context?.PaymentMethod);
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(147, "div");
        builder.AddAttribute(148, "class", "d-flex flex-column gap-1 justify-content-center");
        BuildSubscriptionButtons(builder, context, "brand-color border-0 p-1 m-0");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Renders a paragraph holding the label, followed by the value in bold, using sequence numbers
    /// base to base + 3.
    /// </summary>
    private static void BuildLabelledValue(RenderTreeBuilder builder, int sequence, string label, object? value)
    {
        builder.OpenElement(sequence, "p");
        builder.AddContent(sequence + 1, label);
        builder.OpenElement(sequence + 2, "strong");
        builder.AddContent(sequence + 3, value);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Grid sorting is enabled, and the columns are built by BuildGridColumns inside the
    /// GridColumns child content.
    /// </summary>
    private void BuildSubscriptionGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsGridView<DtoForSubscriptionDetail>>(179);
        builder.AddComponentParameter(180, "DataSource", Subscriptions);
        builder.AddComponentParameter(181, "MaxHeight", MaxGridHeight);
        builder.AddComponentParameter(182, "Height", MaxGridHeight);
        builder.AddComponentParameter(183, "EnableSorting", true);
        builder.AddComponentParameter(184, "ChildContent", (RenderFragment)(gridBuilder =>
        {
            gridBuilder.OpenComponent<GridColumns>(185);
            gridBuilder.AddComponentParameter(186, "ChildContent", (RenderFragment)BuildGridColumns);
            gridBuilder.CloseComponent();
        }));
        // Stores the grid instance once it is rendered, so Search, export and DisableExportBtn can
        // reach its visible columns and rows.
        builder.AddComponentReferenceCapture(336, grid => SubscriptionsGrid = (ScomsGridView<DtoForSubscriptionDetail>)grid);
        builder.CloseComponent();
    }

    /// <summary>
    /// The Name and Address columns are added only outside client-profile mode. The remaining
    /// columns follow in a fixed order, with templates for the price, document, net amount, payment
    /// method, status and actions cells.
    /// </summary>
    private void BuildGridColumns(RenderTreeBuilder builder)
    {
        if (!ForClientProfile)
        {
            BuildColumn(builder, 187, "AccountName", "Name");
            BuildColumn(builder, 191, "Address", "Address");
        }

        BuildColumn(builder, 194, "SubscriptionType", "Subscription Type");
        BuildColumn(builder, 198, "NosOfStudent", "No. of Students");

        builder.OpenComponent<GridColumn>(202);
        builder.AddComponentParameter(203, "Field", "SubscriptionPrice");
        builder.AddComponentParameter(204, "Heading", "Price");
        // Shows the price with a leading "@", for example "@500".
        builder.AddComponentParameter(205, "Template", CellTemplate((cellBuilder, subscription) =>
        {
            cellBuilder.OpenElement(206, "span");
            cellBuilder.AddContent(207, "@");
            cellBuilder.AddContent(208, subscription?.SubscriptionPrice);
            cellBuilder.CloseElement();
        }));
        builder.CloseComponent();

        BuildColumn(builder, 210, "StartDate", "Start Date");
        BuildColumn(builder, 214, "EndDate", "End Date");
        BuildColumn(builder, 218, "GraceDays", "Grace Days");

        builder.OpenComponent<GridColumn>(222);
        builder.AddComponentParameter(223, "Field", "DocUrl");
        builder.AddComponentParameter(224, "Heading", "Document");
        // The cell stays empty unless the row is a bank deposit with a non-blank DocUrl.
        builder.AddComponentParameter(225, "Template", CellTemplate((cellBuilder, subscription) =>
        {
            if (subscription.PaymentMethod == SubscriptionPaymentMethod.BankDeposit && !string.IsNullOrWhiteSpace(subscription?.DocUrl))
            {
                BuildViewDocumentButton(cellBuilder, 226, "btn btn-link", subscription);
            }
        }));
        builder.CloseComponent();

        BuildColumn(builder, 232, "InvoiceAmount", "Invoice Amt");
        BuildColumn(builder, 236, "TaxAmount", "Tax Amt");

        builder.OpenComponent<GridColumn>(240);
        // The value is computed in the template as invoice plus tax, so the column is marked not
        // sortable.
        builder.AddComponentParameter(241, "Sortable", false);
        builder.AddComponentParameter(242, "Field", "NetAmount");
        builder.AddComponentParameter(243, "Heading", "Net Amount");
        builder.AddComponentParameter(244, "Template", CellTemplate((cellBuilder, subscription) =>
        {
            cellBuilder.OpenElement(245, "span");
            cellBuilder.AddContent(246, subscription?.InvoiceAmount + subscription?.TaxAmount);
            cellBuilder.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(248);
        builder.AddComponentParameter(249, "Field", "PaymentMethod");
        builder.AddComponentParameter(250, "Heading", "Payment Method");
        builder.AddComponentParameter(251, "Template", CellTemplate((cellBuilder, subscription) =>
        {
            cellBuilder.OpenElement(252, "span");
            cellBuilder.AddAttribute(253, "class", "badge bg-primary");
            cellBuilder.AddContent(254, subscription.PaymentMethod);
            cellBuilder.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(256);
        builder.AddComponentParameter(257, "Field", "PaymentStatus");
        builder.AddComponentParameter(258, "Heading", "Status");
        // Reuses BuildStatusBadge, whose fixed sequence numbers 260 to 262 fall between this
        // column's 259 and the next column's 270.
        builder.AddComponentParameter(259, "Template", CellTemplate(BuildStatusBadge));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(270);
        // Marked not exportable, and has no field or sorting.
        builder.AddComponentParameter(271, "Exportable", false);
        builder.AddComponentParameter(272, "Sortable", false);
        builder.AddComponentParameter(273, "Heading", "Actions");
        builder.AddComponentParameter(274, "Template", CellTemplate(BuildActionsCell));
        builder.CloseComponent();
    }

    /// <summary>
    /// Adds a plain bound column, using sequence numbers base to base + 2.
    /// </summary>
    private static void BuildColumn(RenderTreeBuilder builder, int sequence, string field, string heading)
    {
        builder.OpenComponent<GridColumn>(sequence);
        builder.AddComponentParameter(sequence + 1, "Field", field);
        builder.AddComponentParameter(sequence + 2, "Heading", heading);
        builder.CloseComponent();
    }

    /// <summary>
    /// Adapts a typed cell builder to the grid's object-typed template. A context that is not a
    /// DtoForSubscriptionDetail reaches the builder as null.
    /// </summary>
    private static RenderFragment<object> CellTemplate(Action<RenderTreeBuilder, DtoForSubscriptionDetail> buildCell)
    {
        return context => cellBuilder => buildCell(cellBuilder, (context as DtoForSubscriptionDetail)!);
    }

    /// <summary>
    /// The dropdown appears only outside client-profile mode and only for Pending or
    /// CompletedWithoutBilling rows. For those rows, a Pending row offers Complete Without Billing,
    /// Cancel and Delete, and a CompletedWithoutBilling row offers Complete. The icon buttons from
    /// BuildSubscriptionButtons always follow.
    /// </summary>
    private void BuildActionsCell(RenderTreeBuilder builder, DtoForSubscriptionDetail subscriptionDetail)
    {
        builder.OpenElement(275, "div");
        builder.AddAttribute(276, "class", "d-flex gap-2");

        if (!ForClientProfile && (subscriptionDetail.PaymentStatus == SubscriptionPaymentStatus.Pending
                                  || subscriptionDetail.PaymentStatus == SubscriptionPaymentStatus.CompletedWithoutBilling))
        {
            builder.OpenElement(277, "div");
            builder.AddAttribute(278, "class", "dropstart d-inline-block");
            // The toggle button is static markup, and it opens the list through the data-bs-toggle
            // attribute.
            builder.AddMarkupContent(279, "<button class=\"btn btn-sm border-0 p-0 m-0\" type=\"button\" title=\"Actions\" data-bs-toggle=\"dropdown\" aria-expanded=\"false\"><i class=\"fa fa-bars\"></i></button>");
            builder.OpenElement(280, "ul");
            builder.AddAttribute(281, "class", "dropdown-menu");

            if (subscriptionDetail.PaymentStatus is SubscriptionPaymentStatus.Pending or SubscriptionPaymentStatus.Cancelled)
            {
                BuildDropdownItem(builder, 282, "Complete Without Billing",
                    () => OpenSubscriptionUpdateConfirmation(subscriptionDetail, SubscriptionPaymentStatus.CompletedWithoutBilling));
            }

            if (subscriptionDetail.PaymentStatus == SubscriptionPaymentStatus.CompletedWithoutBilling)
            {
                BuildDropdownItem(builder, 288, "Complete",
                    () => OpenSubscriptionUpdateConfirmation(subscriptionDetail, SubscriptionPaymentStatus.Completed));
            }

            if (subscriptionDetail.PaymentStatus is SubscriptionPaymentStatus.Pending or SubscriptionPaymentStatus.Completed)
            {
                BuildDropdownItem(builder, 294, "Cancel",
                    () => OpenSubscriptionUpdateConfirmation(subscriptionDetail, SubscriptionPaymentStatus.Cancelled));
            }

            if (subscriptionDetail.PaymentStatus == SubscriptionPaymentStatus.Pending)
            {
                BuildDropdownItem(builder, 300, "Delete", () => OpenDeleteConfirmation(subscriptionDetail));
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        BuildSubscriptionButtons(builder, subscriptionDetail, "brand-color border-0 p-0 m-0");

        builder.CloseElement();
    }

    /// <summary>
    /// Renders a clickable menu item whose handler is wrapped as an EventCallback on this
    /// component, so the component re-renders after the click. It uses sequence numbers base to
    /// base + 5.
    /// </summary>
    private void BuildDropdownItem(RenderTreeBuilder builder, int sequence, string text, Action onClick)
    {
        builder.OpenElement(sequence, "li");
        builder.AddAttribute(sequence + 1, "style", "cursor: pointer;");
        builder.OpenElement(sequence + 2, "a");
        builder.AddAttribute(sequence + 3, "class", "dropdown-item d-flex gap-1 align-items-center");
        builder.AddAttribute(sequence + 4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddContent(sequence + 5, text);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Buttons depend on the row. Proforma appears when MasterId is above 0, and Invoice when
    /// InvoiceId is above 0. Reprocess appears for a Pending row that has a transaction id. Service
    /// Agreement appears only in client-profile mode.
    /// </summary>
    private void BuildSubscriptionButtons(RenderTreeBuilder builder, DtoForSubscriptionDetail subscriptionDetail, string editButtonClass)
    {
        if (subscriptionDetail.MasterId > 0)
        {
            BuildIconButton(builder, 149, "Proforma", "brand-color border-0 p-1 m-0",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => ExportPerformaAsync(subscriptionDetail)), "fa fa-file-pdf");
        }

        if (subscriptionDetail.InvoiceId > 0)
        {
            BuildIconButton(builder, 155, "Invoice", "text-danger border-0 p-1 m-0",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => ExportInvoiceAsync(subscriptionDetail)), "fa fa-file-pdf");
        }

        if (subscriptionDetail.PaymentStatus == SubscriptionPaymentStatus.Pending && !string.IsNullOrWhiteSpace(subscriptionDetail.TransactionId))
        {
            BuildIconButton(builder, 161, "Reprocess Payment", "brand-color p-1 m-0 border-0",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenPaymentConfirmation(subscriptionDetail)), "fa fa-rotate-right");
        }

        // Edit appears for any Pending row. Outside client-profile mode it also appears for every
        // status except Completed, so a Cancelled row can be edited there but not in
        // client-profile mode.
        if (subscriptionDetail.PaymentStatus == SubscriptionPaymentStatus.Pending
            || !ForClientProfile && subscriptionDetail.PaymentStatus != SubscriptionPaymentStatus.Completed)
        {
            BuildIconButton(builder, 167, "Edit", editButtonClass,
                EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSubscriptionEditAsync(subscriptionDetail.SubscriptionId)), "fa fa-edit");
        }

        if (ForClientProfile)
        {
            BuildIconButton(builder, 173, "Service Agreement", editButtonClass,
                EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenAgreement.InvokeAsync(subscriptionDetail)), "fa fa-file-lines");
        }
    }

    /// <summary>
    /// When buttonClass is null, ButtonClass is not set at all, so the button keeps its own value.
    /// The icon markup is added inside the child fragment at base + 5.
    /// </summary>
    private static void BuildIconButton(RenderTreeBuilder builder, int sequence, string title, string? buttonClass,
        EventCallback<MouseEventArgs> onClick, string iconClass)
    {
        builder.OpenComponent<ScomsButton>(sequence);
        if (buttonClass != null)
        {
            builder.AddComponentParameter(sequence + 1, "ButtonClass", buttonClass);
        }
        builder.AddComponentParameter(sequence + 2, "Title", title);
        builder.AddComponentParameter(sequence + 3, "OnClick", onClick);
        builder.AddComponentParameter(sequence + 4, "ChildContent", (RenderFragment)(contentBuilder =>
            contentBuilder.AddMarkupContent(sequence + 5, $"<i class=\"{iconClass}\"></i>")));
        builder.CloseComponent();
    }

    /// <summary>
    /// Opens the row's document through OpenDocumentAsync. Its sequence numbers are base to base +
    /// 3 in this builder and base + 4 inside the content.
    /// </summary>
    private void BuildViewDocumentButton(RenderTreeBuilder builder, int sequence, string buttonClass, DtoForSubscriptionDetail subscription)
    {
        builder.OpenComponent<ScomsButton>(sequence);
        builder.AddComponentParameter(sequence + 1, "ButtonClass", buttonClass);
        builder.AddComponentParameter(sequence + 2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDocumentAsync(subscription)));
        builder.AddComponentParameter(sequence + 3, "ChildContent", (RenderFragment)(contentBuilder => contentBuilder.AddContent(sequence + 4, "View Document")));
        builder.CloseComponent();
    }

    /// <summary>
    /// Completed and CompletedWithoutBilling get the success style and Cancelled gets the danger
    /// style. Any other status, such as Pending, gets the neutral style.
    /// </summary>
    private static void BuildStatusBadge(RenderTreeBuilder builder, DtoForSubscriptionDetail subscription)
    {
        var badgeClass = subscription.PaymentStatus switch
        {
            SubscriptionPaymentStatus.Completed or SubscriptionPaymentStatus.CompletedWithoutBilling => "badge bg-success",
            SubscriptionPaymentStatus.Cancelled => "badge bg-danger",
            _ => "badge bg-secondary"
        };

        builder.OpenElement(260, "span");
        builder.AddAttribute(261, "class", badgeClass);
        builder.AddContent(262, subscription.PaymentStatus);
        builder.CloseElement();
    }

    /// <summary>
    /// The three confirmation dialogs are always in the tree, and their ShowDialog value controls
    /// visibility. The entry component is added only while ShowSubscriptionEntryDialog is true.
    /// </summary>
    private void BuildDialogs(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsDialog>(338);
        builder.AddComponentParameter(339, "OnClose", EventCallback.Factory.Create<bool>(this, DeleteSubscriptionAsync));
        builder.AddComponentParameter(340, "DisablePrimaryButton", DisableSubscriptionDeleteConfirmationBtn);
        builder.AddComponentParameter(341, "PrimaryButtonText", SubscriptionDeleteConfirmationBtnText);
        builder.AddComponentParameter(342, "ShowDialog", ShowSubscriptionDeleteConfirmation);
        builder.AddComponentParameter(343, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(344, "Confirmation")));
        builder.AddComponentParameter(345, "ChildContent", (RenderFragment)(contentBuilder =>
            contentBuilder.AddMarkupContent(346, "<p>Are you sure you want to delete this subscription?</p>")));
        builder.CloseComponent();

        builder.OpenComponent<ScomsDialog>(348);
        builder.AddComponentParameter(349, "ShowDialog", ShowUpdateStatusConfirmation);
        builder.AddComponentParameter(350, "Width", "600px");
        builder.AddComponentParameter(351, "PrimaryButtonText", UpdateStatusConfirmationPrimaryBtnText);
        builder.AddComponentParameter(352, "DisablePrimaryButton", DisableUpdateStatusConfirmationPrimaryBtn);
        builder.AddComponentParameter(353, "OnClose", EventCallback.Factory.Create<bool>(this, UpdateSubscriptionStatusAsync));
        builder.AddComponentParameter(354, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(355, "Confirmation")));
        builder.AddComponentParameter(356, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenElement(357, "p");
            contentBuilder.AddContent(358, "Are you sure you want to make subscription status as ");
            contentBuilder.OpenElement(359, "b");
            contentBuilder.AddContent(360, SubscriptionDetailForUpdate.PaymentStatus);
            contentBuilder.CloseElement();
            contentBuilder.AddContent(361, " for ");
            // The client name is looked up in Vendors by the row's AccountId. If no client
            // matches, nothing is shown after " for ".
            contentBuilder.AddContent(362, Vendors?.FirstOrDefault(x => x.AccountId == SubscriptionDetailForUpdate.AccountId)?.Name);
            contentBuilder.AddContent(363, "?");
            contentBuilder.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<ScomsDialog>(365);
        builder.AddComponentParameter(366, "PrimaryButtonText", ReprocessConfirmationPrimaryBtnText);
        builder.AddComponentParameter(367, "DisablePrimaryButton", DisableReprocessConfirmationPrimaryBtn);
        builder.AddComponentParameter(368, "OnClose", EventCallback.Factory.Create<bool>(this, ReprocessPaymentAsync));
        builder.AddComponentParameter(369, "ShowDialog", ShowReprocessConfirmation);
        builder.AddComponentParameter(370, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(371, "Confirmation")));
        builder.AddComponentParameter(372, "ChildContent", (RenderFragment)(contentBuilder =>
            contentBuilder.AddMarkupContent(373, "<p>Are you sure you want to reprocess this payment?</p>")));
        builder.CloseComponent();

        if (ShowSubscriptionEntryDialog)
        {
            // NewEntry is passed as true both for renewals, where SubscriptionId is 0, and for
            // edits, where it holds the row's id. The current AccountId goes with them.
            builder.OpenComponent<SubscriptionEntryComponent>(374);
            builder.AddComponentParameter(375, "SubscriptionId", SubscriptionId);
            builder.AddComponentParameter(376, "NewEntry", true);
            builder.AddComponentParameter(377, "AccountId", AccountId);
            builder.AddComponentParameter(378, "OnClose", EventCallback.Factory.Create<bool>(this, OnRenewClose));
            builder.CloseComponent();
        }
    }

    #endregion

}
