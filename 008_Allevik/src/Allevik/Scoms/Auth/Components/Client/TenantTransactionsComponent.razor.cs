/*
 * Shows a tenant's transaction ledger in a grid and turns one transaction into a watermarked
 * invoice or receipt PDF for preview. Initialization reads the organisation info stored under
 * "orgnInfo" in local storage, can load the client list and pick its first client, and then loads
 * transactions for TenantId and the fiscal year in ScomsConfig. Choosing another client in the
 * dropdown rewrites TenantId and reloads, so TenantId is the shared state that the grid load and
 * the PDF detail lookups both read. A row's View Details button fetches the full transaction,
 * fills an HTML template by plain string replacement, converts it to a PDF through JS interop, and
 * opens the returned URL in the previewer. The markup is built in code, with fixed sequence
 * numbers, by BuildRenderTree.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NepDate;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Auth.Components.Client;
/// <summary>
/// A code-only Blazor component: BuildRenderTree below produces all of its markup, and the parent
/// supplies the tenant, the callbacks and the layout options through the parameters.
/// </summary>
public class TenantTransactionsComponent : ComponentBase
{
    #region Parameters
    /// <summary>
    /// The tenant whose transactions are listed and whose detail records the PDFs fetch; the
    /// component also assigns it itself when the client list loads and whenever another client is
    /// picked.
    /// </summary>
    [Parameter]
    public Guid TenantId { get; set; }
    /// <summary>
    /// Raised by the Process Payment button, which renders only when EnableProcessPayment is true
    /// and the user is in the Super Admin role.
    /// </summary>
    [Parameter]
    public EventCallback OnProcessPayment { get; set; }
    /// <summary>
    /// Raised by the Renew button, which renders only when the logged-in organisation is the
    /// development tenant.
    /// </summary>
    [Parameter]
    public EventCallback OnRenew { get; set; }

    /// <summary>
    /// When true, initialization loads the client list and selects its first entry; the dropdown
    /// itself is rendered either way and is fed by Clients.
    /// </summary>
    [Parameter]
    public bool ShowClientsDropdown { get; set; }

    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter]
    public string ApplicationUrl { get; set; }

    [Parameter]
    public string MenuUrl { get; set; }

    /// <summary>
    /// Gates the role-protected Process Payment button in the header.
    /// </summary>
    [Parameter]
    public bool EnableProcessPayment { get; set; } = true;

    /// <summary>
    /// Passed straight to the grid's MaxHeight, so it takes a CSS length string.
    /// </summary>
    [Parameter]
    public string MaxGridHeight { get; set; } = "200px";

    /// <summary>
    /// Not marked as a parameter, so it keeps its default of true unless code sets it; true shows
    /// the fixed Refresh and export buttons, false builds the buttons from SubMenu.Actions instead.
    /// </summary>
    public bool ShowStaticActions { get; set; } = true;
    #endregion

    #region Properties
    /// <summary>
    /// Its Actions list supplies the header buttons when ShowStaticActions is false; each action's
    /// Function and Method values are handed to ActionService.
    /// </summary>
    public DtoForSubMenus SubMenu { get; set; }
    public List<DtoForProducts> Products { get; set; }
    /// <summary>
    /// The grid's data source; replaced as a whole on each successful refresh and left unchanged
    /// when a fetch fails.
    /// </summary>
    public List<DtoForClientTransaction> ClientTransactions { get; set; }
    #endregion

    #region Injections
    [Inject]
    public IClientService ClientService { get; set; }

    [Inject]
    public IExportService ExportService { get; set; }

    [Inject]
    public IPreviewer Previewer { get; set; }

    [Inject]
    public JsInteropService JsInteropService { get; set; }

    [Inject]
    public ITenantTransactionClient TenantTransactionClient { get; set; }

    [Inject]
    public IToastService ToastService { get; set; }

    [Inject]
    private IProductClient ProductClient { get; set; }

    [Inject]
    public ILocalStorageService LocalStorageService { get; set; }
    #endregion

    #region Properties
    private bool ShowSpinner { get; set; }
    /// <summary>
    /// Organisation info read from local storage at startup; it is the fallback recipient on
    /// invoices and receipts and decides whether the Renew button appears.
    /// </summary>
    private DtosForOrgnAuthResponse AuthResponse { get; set; }

    /// <summary>
    /// Filled only when ShowClientsDropdown is true; it feeds the dropdown and the SelectedClient
    /// lookup.
    /// </summary>
    public List<DtoForScomsClientRegister> Clients { get; set; }
    // The client picked in the dropdown, whose invoices and receipts are addressed to it; null without a client list.
    private DtoForScomsClientRegister? SelectedClient => Clients?.FirstOrDefault(c => c.OrgnId == TenantId);
    /// <summary>
    /// Set by the component reference capture at the end of BuildRenderTree, so it stays null until
    /// the grid has rendered once; search and export both go through it.
    /// </summary>
    private ScomsGridView<DtoForClientTransaction> ClientTransactionsGrid { get; set; }

    /// <summary>
    /// Cleared after each successful transaction reload.
    /// </summary>
    private bool ShowProcessPaymentPanel { get; set; }
    private bool ShowProcessPaymentPanelSpinner { get; set; }
    private bool DisableProcessPaymentPanelPrimaryBtn { get; set; }
    private string ProcessPaymentPanelPrimaryBtnText { get; set; }

    private DtoForClientTransaction PaymentProcessTransaction { get; set; }
    /// <summary>
    /// Holds the detail record fetched for the most recent View Details click; both PDF builders
    /// fill their templates from it.
    /// </summary>
    private DtoForClientTransaction PaymentProcessTransactionForPdf { get; set; }

    /// <summary>
    /// While true, a centered spinner labelled for PDF export renders above the card; it covers
    /// both the detail fetch and the PDF conversion.
    /// </summary>
    private bool ShowPdfSpinner { get; set; }
    #endregion

    #region Methods
    /// <summary>
    /// Blazor renders after the first incomplete await here, so the spinner set below is what the
    /// user sees while the client list and transactions load.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;

            // Every later read of AuthResponse is null-conditional, so a missing stored value
            // leaves the recipient fallback empty and the dev-tenant check false.
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

            // Load Clients if ClientDropdown is enabled
            if (ShowClientsDropdown)
            {
                Clients = await ClientService.ScomsClientListAsync().ConfigureAwait(false);
                // Selects the first client. With an empty list FirstOrDefault gives null, and
                // .Value on a null Guid? throws InvalidOperationException; the general catch below
                // shows that as a toast and the transaction load is skipped.
                TenantId = (Clients.FirstOrDefault()?.OrgnId).Value;
            }

            // Loads with whatever TenantId now holds: the parameter value, or the first client's
            // id when the list was loaded.
            await RefreshTransactionsAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException httpEx)
        {
            HandleException.HttpRequestException(httpEx, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Also clears the spinner when client loading fails before RefreshTransactionsAsync
            // gets to run its own finally.
            ShowSpinner = false;
        }
    }

    /// <summary>
    /// Reloads the grid for the current TenantId and the fiscal year in ScomsConfig; it runs at
    /// startup, from the Refresh button and after a client change, and being public it can also be
    /// called by code holding a reference to the component.
    /// </summary>
    public async Task RefreshTransactionsAsync()
    {
        try
        {
            ShowSpinner = true;
            // On failure ClientTransactions keeps its previous rows and the payment panel flag
            // below stays as it was, because the next line is skipped.
            ClientTransactions = await TenantTransactionClient.GetTransactionDetailsAsync(TenantId, ScomsConfig.FiscalYearId).ConfigureAwait(false);
            ShowProcessPaymentPanel = false;
        }
        catch (HttpRequestException httpEx)
        {
            HandleException.HttpRequestException(httpEx, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
            // The awaits above use ConfigureAwait(false), so the continuation may run off the
            // renderer's context; InvokeAsync queues StateHasChanged back onto the component's
            // dispatcher so the new rows and the cleared spinner get rendered.
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Routes a grid row to the matching document builder: only Invoice rows produce an invoice,
    /// and every other transaction type produces a receipt.
    /// </summary>
    private async Task ShowTransactionDetailsAsync(DtoForClientTransaction clientTransaction)
    {
        bool isTransactionTypeInvoice = clientTransaction.TransactionType == TenantTransactionType.Invoice;

        if (isTransactionTypeInvoice)
            await ShowInvoiceAsync(clientTransaction).ConfigureAwait(false);
        else
            await ShowReceiptAsync(clientTransaction).ConfigureAwait(false);
    }

    /// <summary>
    /// Builds an invoice PDF for one transaction: fetch its detail, fill the template, convert it
    /// to PDF, open the preview. The spinner flag becomes visible because a handler created through
    /// EventCallback lets the component re-render at its first await.
    /// </summary>
    private async Task ShowInvoiceAsync(DtoForClientTransaction clientTransaction)
    {
        try
        {
            ShowPdfSpinner = true;
            // The grid row supplies only TransactionId; every figure on the invoice comes from
            // this detail record, looked up under the current TenantId.
            PaymentProcessTransactionForPdf = await TenantTransactionClient.GetTransactionDetailAsync(this.TenantId, clientTransaction.TransactionId).ConfigureAwait(false);

            // A raw string literal without the $ prefix, so the double-brace tokens stay plain
            // text for ReplacePlaceholders to swap out; adding interpolation would make the
            // compiler treat those braces as holes. The ::before rule lays a rotated, faint
            // watermark across the page, and the print block shrinks the fonts and the logo.
            string html = """
<style>
                                 
    .invoice-container {
        position: relative;
        width: 100%;
        margin: 10px auto;
        background-color: #fff;
        padding: 14px;
        border: 1px solid #ccc;
        box-shadow: 0px 0px 10px #ccc;
    }

    .invoice-container::before {
        content: "This is not actual invoice";
        position: absolute;
        top: 50%;
        left: 50%;
        transform: translate(-50%, -50%) rotate(-45deg); /* Diagonal rotation */
        font-size: 50px;
        color: rgba(0, 0, 0, 0.1); /* Light watermark */
        white-space: nowrap;
        z-index: 100;
        pointer-events: none; /* Prevent interaction */
    }

    /* Ensure all content in the invoice is above the watermark */
    .invoice-container * {
        position: relative;
        z-index: 1;
    }

    table {
        width: 100%;
        border-collapse: collapse;
        margin-bottom: 20px;
        border: 1px solid #ccc;
    }

    th,
    td {
        padding: 3px;
        text-align: left;
        border: 1px solid #ccc;
    }


    @media print {
        * {
            font-size: 12px;
            background-color: white;
        }

        .invoice-container {
            width: 100%;
            box-shadow: none;
            margin: 0;
            border: none;
            padding: 1px;
        }

        .invoice-container .img-container{
            height: 60px!important;
            width: 60px!important;
        }
    }
</style>

<div class="invoice-container">
    <div style="display: flex; gap: 2px; justify-content: space-between;margin: 0;">
        <div style="display: flex; gap: 20px; flex-grow: 1;">
            <div class="img-container" style="height: 80; width: 80px;">
                <img src="{{Logo}}"
                    style="height: auto; width: 100%;">
            </div>
            <div>
                <h2>Example Systems Pvt. Ltd.</h2>
                <p>1 Sample Road, Sample City</p>
                <p>+977-00-000000</p>
            </div>
        </div>
        <div style="flex-grow: 1; text-align: end;">
            <p><strong>Invoice To,</strong></p>
            <p>{{RecipientName}}</p>
            <P>{{RecipientAddress}}</P>
        </div>
    </div>

    <hr style="margin: 10px 0;">

    <div style="display: flex; gap: 15px;">
        <div>
            <img src="{{Qr}}"
                style="height: 80px; width: 80px; margin: 0;">
        </div>
        <div style="flex-grow: 1;">
            <table style="background-color: whitesmoke; margin: 0;">
                <thead>
                    <tr>
                        <th>Month(s)</th>
                        <th>Invoice Date</th>
                        <th>Invoice No.</th>
                        <th>Bill Amount</th>
                        <th>Vat</th>
                        <th>Grand Total</th>
                    </tr>
                </thead>
                <tbody>
                    <tr>
                        <td>{{InvoiceMonth}}</td>
                        <td>{{InvoiceDate}}</td>
                        <td>{{InvoiceNo}}</td>
                        <td>{{BillAmount}}</td>
                        <td>{{VatAmount}}</td>
                        <td>{{GrandTotal}}</td>
                    </tr>
                </tbody>
            </table>
            <div style="background-color: whitesmoke; margin-top: 4px; padding: 2px 5px; border: 1px solid #ccc;">
                <p style="font-style: italic;"><strong>In words:</strong> {{AmountInWords}}</p>
            </div>
        </div>
    </div>

    <hr style="margin: 7px 0;">
    <div>
        <p style="text-align: center;">MONTHLY INVOICE</h3>
    </div>
    <table style="margin: 0;">
        <thead>
            <tr>
                <th>S.N.</th>
                <th>Descriptions</th>
                <th style="text-align: right;">Amount</th>
            </tr>
        </thead>
        <tbody>
            <tr>
                <td style="border: none!important; border-right: 1px solid #ccc!important;">{{SN}}</td>
                <td style="border: none!important; border-right: 1px solid #ccc!important;">{{RowDescription}}</td>
                <td style="border: none!important; text-align: right;">{{RowAmount}}</td>
            </tr>
           
            <tr>
                <td colspan="2" style="text-align:right; font-weight:bold;">Total Amount</td>
                <td style="text-align: right; font-weight:bold;">{{BillAmount}}</td>
            </tr>
            <tr>
                <td colspan="2" style="text-align:right; font-weight:bold;">Vat 13 %</td>
                <td style="text-align: right; font-weight:bold;">{{VatAmount}}</td>
            </tr>
            <tr>
                <td colspan="2" style="text-align:right; font-weight:bold;">Grand Total</td>
                <td style="text-align: right; font-weight:bold;">{{GrandTotal}}</td>
            </tr>
        </tbody>
    </table>
    <div style="margin-top: 6px; display: flex; justify-content: space-between; gap: 10px;">
        <p>Any quesetion regarding your bill, please contact us at: +977-0000000000</p>
        <p><strong>Office Hours: </strong>Sunday - Friday, 8:00 AM - 4:00 PM</p>
    </div>
</div>
""";

            // Maps each token to its text. The date is the current Nepali calendar date at
            // generation time, not the transaction's date. The recipient prefers the selected
            // client and falls back to the logged-in organisation. Bill and row amounts use the
            // debit amount. The long cast truncates the amount in words, so a total of 1130.75 is
            // spelled as 1130. If the detail call returned null, the month cast or the TotalAmount
            // read throws and the general catch shows it as a toast.
            Dictionary<string, string> dictionary = new()
            {
                { "{{Logo}}", "/images/allevik-logo.png" },
                { "{{Qr}}", "/images/allevik-qr.jpg" },
                { "{{RecipientName}}", SelectedClient?.OrgnName ?? AuthResponse?.TenantOfficesProfile?.OrgnName },
                { "{{RecipientAddress}}", SelectedClient?.Address ?? AuthResponse?.TenantOfficesProfile?.Address },
                { "{{InvoiceDate}}", NepaliDate.Now.ToString() },
                { "{{InvoiceNo}}", PaymentProcessTransactionForPdf?.InvoiceNo },
                { "{{BillAmount}}", PaymentProcessTransactionForPdf?.DrAmount.ToString() },
                { "{{GrandTotal}}", PaymentProcessTransactionForPdf?.TotalAmount.ToString() },
                { "{{VatAmount}}", PaymentProcessTransactionForPdf?.Vat.ToString() },
                { "{{InvoiceMonth}}", ((Months)PaymentProcessTransactionForPdf?.MonthId!).ToString() },

                { "{{SN}}", "1"},
                { "{{RowDescription}}", PaymentProcessTransactionForPdf?.Description },
                { "{{RowAmount}}", PaymentProcessTransactionForPdf?.DrAmount.ToString() },

                { "{{AmountInWords}}", StringHelper.AmountToWords((long)PaymentProcessTransactionForPdf.TotalAmount) },
            };

            // Every occurrence of a token is replaced, so BillAmount fills both the summary table
            // and the Total Amount row; a null value removes its token and leaves that cell empty.
            var content = ReplacePlaceholders(html, dictionary);
            // The JS side turns the HTML into a PDF and returns a URL for it; an empty or
            // whitespace result opens no preview and raises no error.
            var url = await JsInteropService.HtmlStringToPdf(content).ConfigureAwait(false);

            if (!string.IsNullOrWhiteSpace(url))
            {
                Previewer.OpenPreviewer(url, "Transaction Details");
            }
        }
        catch (HttpRequestException httpEx)
        {
            HandleException.HttpRequestException(httpEx, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Runs on success and on failure, so the export spinner is cleared after an error
            // toast as well.
            ShowPdfSpinner = false;
        }
    }

    /// <summary>
    /// Same flow as ShowInvoiceAsync, used for every non-invoice transaction, with a receipt
    /// template that has no QR image and no VAT line.
    /// </summary>
    private async Task ShowReceiptAsync(DtoForClientTransaction clientTransaction)
    {
        try
        {
            ShowPdfSpinner = true;
            PaymentProcessTransactionForPdf = await TenantTransactionClient.GetTransactionDetailAsync(this.TenantId, clientTransaction.TransactionId).ConfigureAwait(false);

            // Same raw-string template approach as the invoice; its summary table has five columns
            // and the totals section has no VAT row.
            string html = """
<style>
                                 
    .invoice-container {
        position: relative;
        width: 100%;
        margin: 10px auto;
        background-color: #fff;
        padding: 14px;
        border: 1px solid #ccc;
        box-shadow: 0px 0px 10px #ccc;
    }

    .invoice-container::before {
        content: "This is not actual receipt";
        position: absolute;
        top: 50%;
        left: 50%;
        transform: translate(-50%, -50%) rotate(-45deg); /* Diagonal rotation */
        font-size: 50px;
        color: rgba(0, 0, 0, 0.1); /* Light watermark */
        white-space: nowrap;
        z-index: 100;
        pointer-events: none; /* Prevent interaction */
    }

    /* Ensure all content in the invoice is above the watermark */
    .invoice-container * {
        position: relative;
        z-index: 1;
    }

    table {
        width: 100%;
        border-collapse: collapse;
        margin-bottom: 20px;
        border: 1px solid #ccc;
    }

    th,
    td {
        padding: 3px;
        text-align: left;
        border: 1px solid #ccc;
    }


    @media print {
        * {
            font-size: 12px;
            background-color: white;
        }

        .invoice-container {
            width: 100%;
            box-shadow: none;
            margin: 0;
            border: none;
            padding: 1px;
        }

        .invoice-container .img-container{
            height: 60px!important;
            width: 60px!important;
        }
    }
</style>

<div class="invoice-container">
    <div style="display: flex; gap: 2px; justify-content: space-between;margin: 0;">
        <div style="display: flex; gap: 20px; flex-grow: 1;">
            <div class="img-container" style="height: 80; width: 80px;">
                <img src="{{Logo}}"
                    style="height: auto; width: 100%;">
            </div>
            <div>
                <h2>Example Systems Pvt. Ltd.</h2>
                <p>1 Sample Road, Sample City</p>
                <p>+977-00-000000</p>
            </div>
        </div>
        <div style="flex-grow: 1; text-align: end;">
            <p><strong>Receipt To,</strong></p>
            <p>{{RecipientName}}</p>
            <P>{{RecipientAddress}}</P>
        </div>
    </div>

    <hr style="margin: 10px 0;">

    <div style="display: flex; gap: 15px;">
        <div style="flex-grow: 1;">
            <table style="background-color: whitesmoke; margin: 0;">
                <thead>
                    <tr>
                        <th>Month(s)</th>
                        <th>Receipt Date</th>
                        <th>Receipt No.</th>
                        <th>Bill Amount</th>
                        <th>Grand Total</th>
                    </tr>
                </thead>
                <tbody>
                    <tr>
                        <td>{{InvoiceMonth}}</td>
                        <td>{{InvoiceDate}}</td>
                        <td>{{InvoiceNo}}</td>
                        <td>{{BillAmount}}</td>
                        <td>{{GrandTotal}}</td>
                    </tr>
                </tbody>
            </table>
            <div style="background-color: whitesmoke; margin-top: 4px; padding: 2px 5px; border: 1px solid #ccc;">
                <p style="font-style: italic;"><strong>In words:</strong> {{AmountInWords}}</p>
            </div>
        </div>
    </div>

    <hr style="margin: 7px 0;">
    <div>
        <p style="text-align: center;">MONTHLY RECEIPT</h3>
    </div>
    <table style="margin: 0;">
        <thead>
            <tr>
                <th>S.N.</th>
                <th>Descriptions</th>
                <th style="text-align: right;">Amount</th>
            </tr>
        </thead>
        <tbody>
            <tr>
                <td style="border: none!important; border-right: 1px solid #ccc!important;">{{SN}}</td>
                <td style="border: none!important; border-right: 1px solid #ccc!important;">{{RowDescription}}</td>
                <td style="border: none!important; text-align: right;">{{RowAmount}}</td>
            </tr>
           
            <tr>
                <td colspan="2" style="text-align:right; font-weight:bold;">Total Amount</td>
                <td style="text-align: right; font-weight:bold;">{{BillAmount}}</td>
            </tr>
            <tr>
                <td colspan="2" style="text-align:right; font-weight:bold;">Grand Total</td>
                <td style="text-align: right; font-weight:bold;">{{GrandTotal}}</td>
            </tr>
        </tbody>
    </table>
    <div style="margin-top: 6px; display: flex; justify-content: space-between; gap: 10px;">
        <p>Any quesetion regarding your bill, please contact us at: +977-0000000000</p>
        <p><strong>Office Hours: </strong>Sunday - Friday, 8:00 AM - 4:00 PM</p>
    </div>
</div>
""";

            // Unlike the invoice, bill and row amounts come from the credit amount, and there are
            // no Qr or VatAmount entries because the receipt template has no such tokens. The same
            // null-detail and long-truncation behaviour applies.
            Dictionary<string, string> dictionary = new()
            {
                { "{{Logo}}", "/images/allevik-logo.png" },
                { "{{RecipientName}}", SelectedClient?.OrgnName ?? AuthResponse?.TenantOfficesProfile?.OrgnName },
                { "{{RecipientAddress}}", SelectedClient?.Address ?? AuthResponse?.TenantOfficesProfile?.Address },
                { "{{InvoiceDate}}", NepaliDate.Now.ToString() },
                { "{{InvoiceNo}}", PaymentProcessTransactionForPdf?.InvoiceNo },
                { "{{BillAmount}}", PaymentProcessTransactionForPdf?.CrAmount.ToString() },
                { "{{GrandTotal}}", PaymentProcessTransactionForPdf?.TotalAmount.ToString() },
                { "{{InvoiceMonth}}", ((Months)PaymentProcessTransactionForPdf?.MonthId!).ToString() },

                { "{{SN}}", "1"},
                { "{{RowDescription}}", PaymentProcessTransactionForPdf?.Description },
                { "{{RowAmount}}", PaymentProcessTransactionForPdf?.CrAmount.ToString() },

                { "{{AmountInWords}}", StringHelper.AmountToWords((long)PaymentProcessTransactionForPdf.TotalAmount) },
            };

            var content = ReplacePlaceholders(html, dictionary);
            var url = await JsInteropService.HtmlStringToPdf(content).ConfigureAwait(false);

            if (!string.IsNullOrWhiteSpace(url))
            {
                Previewer.OpenPreviewer(url, "Transaction Details");
            }
        }
        catch (HttpRequestException httpEx)
        {
            HandleException.HttpRequestException(httpEx, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowPdfSpinner = false;
        }
    }

    /// <summary>
    /// Substitutes each key into the template in turn with an ordinal string replace; keys that do
    /// not appear change nothing, and each pass works on the output of the one before.
    /// </summary>
    static string ReplacePlaceholders(string template, Dictionary<string, string> placeholders)
    {
        foreach (var placeholder in placeholders)
        {
            template = template.Replace(placeholder.Key, placeholder.Value);
        }

        return template;
    }

    #region Export Methods
    /// <summary>
    /// Reads what the grid exposes as its visible column headings and visible rows rather than the
    /// raw ClientTransactions list; both parts are null while the grid reference has not been
    /// captured.
    /// </summary>
    private (List<string> columns, List<object> data) PrepareExportData()
    {
        var columns = ClientTransactionsGrid?.GetVisibleColumns()?.Select(x => x.Heading)?.ToList();
        var data = ClientTransactionsGrid?.GetVisibleData();
        return (columns, data);
    }

    /// <summary>
    /// Exports the grid as a PDF titled Client Transactions; errors are written to the console and
    /// rethrown with their stack intact, so they still reach the Blazor event pipeline.
    /// </summary>
    private async Task ExportToPdfAsync()
    {
        try
        {
            var (columns, data) = PrepareExportData();

            await ExportService.ExportToPdfAsync(columns, data, title: "Client Transactions").ConfigureAwait(false);
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    /// Same as the PDF export but to an Excel file named Client_Transactions; exceptions propagate
    /// unhandled to the event callback.
    /// </summary>
    private async Task ExportToExcelAsync()
    {
        var (columns, data) = PrepareExportData();

        await ExportService.ExportToExcelAsync(columns, data, "Client_Transactions", title: "Client Transactions").ConfigureAwait(false);
    }

    private bool DisableExportBtn()
    {
        // Compares against true so a null from the null-conditional chain counts as empty: no
        // grid, no data source or zero rows all return true, meaning disabled.
        return ClientTransactionsGrid?.SortedDataSource?.Any() != true;
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Row background for the grid: invoices get the first hex colour and every other transaction
    /// type the second, matching the invoice/receipt split in ShowTransactionDetailsAsync.
    /// </summary>
    private static string TransactionGridRowColorProvider(DtoForClientTransaction transaction)
    {
        if (transaction.TransactionType == CYRODEX.Shared.Enum.TenantTransactionType.Invoice)
            return "#f0f8ff";
        else
            return "#E0FFE0";
    }

    #endregion
    #endregion

    #region Events
    /// <summary>
    /// Handler for the dropdown: stores the chosen client id as TenantId, which also changes
    /// SelectedClient and the tenant used for later PDF detail lookups, then reloads the grid.
    /// </summary>
    private async Task OnClientChangedAsync(Guid tenantId)
    {
        TenantId = tenantId;
        await RefreshTransactionsAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Forwards the Renew click to the parent's callback; the component does no renewal work
    /// itself.
    /// </summary>
    private async Task OnRenewBtnClickedAsync()
    {
        await OnRenew.InvokeAsync().ConfigureAwait(false);
    }
    #endregion

    #region Rendering
    /// <summary>
    /// Builds the whole UI in code. Sequence numbers are fixed literals so the diffing can match
    /// frames between renders; each must stay unique and unchanged for its spot, and gaps in the
    /// numbering do no harm.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Not followed by a return, so the PDF spinner draws alongside the normal card rather than
        // replacing it.
        if (ShowPdfSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.AddComponentParameter(1, "Centered", true);
            builder.AddComponentParameter(2, "Label", "Exporting to PDF...");
            builder.CloseComponent();
        }

        // While data loads only the plain spinner renders, plus the PDF one if that is on;
        // returning here skips the card, the grid and the component reference capture.
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(3);
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "card");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "card-header py-1 px-2");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "d-flex align-items-center justify-content-between gap-1");

        // AuthorizeView shows its Authorized fragment only to users in the Super Admin role, so
        // the Process Payment button needs both this flag and that role.
        if (EnableProcessPayment)
        {
            builder.OpenComponent<AuthorizeView>(10);
            builder.AddComponentParameter(11, "Roles", "Super Admin");
            builder.AddAttribute(12, "Authorized", (RenderFragment<AuthenticationState>)(context => authorizedBuilder =>
            {
                authorizedBuilder.OpenComponent<ScomsButton>(13);
                authorizedBuilder.AddComponentParameter(14, "Title", "Process Payment");
                authorizedBuilder.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnProcessPayment.InvokeAsync()));
                authorizedBuilder.AddAttribute(16, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(17, "<i class=\"fa fa-money-bill\"></i>")));
                authorizedBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        // True only when the organisation from local storage is the development tenant set in
        // ScomsConfig; Guid.Parse throws during render if that setting is not a valid GUID string.
        bool isDevTenant = AuthResponse?.OrgnId == Guid.Parse(ScomsConfig.DevTenantId);

        // Both branches start with the same dev-tenant-only Renew button and differ in what
        // follows: fixed Refresh and export buttons, or buttons built from SubMenu.Actions.
        if (ShowStaticActions)
        {
            if (isDevTenant)
            {
                builder.OpenComponent<ScomsButton>(18);
                builder.AddComponentParameter(19, "Title", "Renew");
                builder.AddComponentParameter(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRenewBtnClickedAsync));
                builder.AddAttribute(21, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddMarkupContent(22, "Renew")));
                builder.CloseComponent();
            }

            builder.OpenComponent<ScomsButton>(23);
            builder.AddComponentParameter(24, "Title", "Refresh");
            // Refresh runs the same reload as initialization, for the current TenantId.
            builder.AddComponentParameter(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshTransactionsAsync));
            builder.AddAttribute(26, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(27, "<i class=\"fa fa-refresh\"></i>")));
            builder.CloseComponent();

            builder.OpenComponent<ScomsButton>(29);
            builder.AddComponentParameter(30, "Title", "Export To PDF");
            builder.AddComponentParameter(31, "ButtonClass", "btn-danger");
            builder.AddComponentParameter(32, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportToPdfAsync));
            builder.AddAttribute(33, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(34, "<i class=\"fa fa-file-pdf\"></i>")));
            builder.CloseComponent();

            builder.OpenComponent<ScomsButton>(36);
            builder.AddComponentParameter(37, "Title", "Export To Excel");
            builder.AddComponentParameter(38, "ButtonClass", "btn-success");
            builder.AddComponentParameter(39, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportToExcelAsync));
            builder.AddAttribute(40, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(41, "<i class=\"fa fa-file-excel\"></i>")));
            builder.CloseComponent();
        }
        else
        {
            if (isDevTenant)
            {
                builder.OpenComponent<ScomsButton>(42);
                builder.AddComponentParameter(43, "Title", "Renew");
                builder.AddComponentParameter(44, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRenewBtnClickedAsync));
                builder.AddAttribute(45, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddMarkupContent(46, "Renew")));
                builder.CloseComponent();
            }

            // Each sub-menu action becomes a button whose click and disabled state ActionService
            // resolves from the action's Function and Method values, with this component passed as
            // the target.
            foreach (var action in SubMenu.Actions)
            {
                builder.OpenComponent<ScomsButton>(47);
                builder.AddComponentParameter(48, "ButtonClass", action?.ButtonClass);
                builder.AddComponentParameter(49, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddComponentParameter(50, "Title", action?.Title);
                builder.AddComponentParameter(51, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                builder.AddComponentParameter(52, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddAttribute(53, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.OpenElement(54, "i");
                    iconBuilder.AddAttribute(55, "class", action?.Icon);
                    iconBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
        }

        // The client picker renders whatever ShowClientsDropdown is; its items come from Clients,
        // shown by OrgnName and keyed by OrgnId.
        builder.OpenComponent<ScomsDropdownList<Guid, DtoForScomsClientRegister>>(56);
        builder.AddComponentParameter(57, "EnableFilter", true);
        builder.AddComponentParameter(58, "Placeholder", "Select Client");
        builder.AddComponentParameter(59, "GetItemValue", new Func<DtoForScomsClientRegister, Guid>(item => item.OrgnId));
        builder.AddComponentParameter(60, "GetItemText", new Func<DtoForScomsClientRegister, string>(item => item.OrgnName));
        builder.AddComponentParameter(61, "SelectedValue", TenantId);
        // Selecting a client runs OnClientChangedAsync, which updates TenantId and reloads the
        // transactions.
        builder.AddComponentParameter(62, "SelectedValueChanged", EventCallback.Factory.Create<Guid>(this, OnClientChangedAsync));
        builder.AddComponentParameter(63, "DataSource", (IEnumerable<DtoForScomsClientRegister>)Clients);
        builder.CloseComponent();

        // An empty auto-margin div that pushes the search box to the far end of the flex header
        // row.
        builder.AddMarkupContent(64, "<div class=\"mx-auto\"></div>");

        builder.OpenElement(65, "div");
        builder.OpenComponent<ScomsTextBox>(66);
        builder.AddComponentParameter(67, "Placeholder", "Search");
        // Typing forwards the text to the grid's own Search; this relies on the grid reference
        // captured below, which is set once the grid has rendered.
        builder.AddComponentParameter(68, "OnInput", EventCallback.Factory.Create<string>(this, (Action<string>)(searchText => ClientTransactionsGrid.Search(searchText))));
        builder.CloseComponent();
        builder.CloseElement();

        // Closes the flex row, the card header and the card, in that order.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // The grid sorts on column clicks, takes each row's tint from
        // TransactionGridRowColorProvider and is capped at MaxGridHeight.
        builder.OpenComponent<ScomsGridView<DtoForClientTransaction>>(69);
        builder.AddComponentParameter(70, "DataSource", (IEnumerable<DtoForClientTransaction>)ClientTransactions);
        builder.AddComponentParameter(71, "SetGridRowColor", new Func<DtoForClientTransaction, string>(TransactionGridRowColorProvider));
        builder.AddComponentParameter(72, "MaxHeight", MaxGridHeight);
        builder.AddComponentParameter(73, "EnableSorting", true);
        builder.AddAttribute(74, "ChildContent", (RenderFragment)(gridBuilder =>
        {
            gridBuilder.OpenComponent<GridColumns>(75);
            gridBuilder.AddAttribute(76, "ChildContent", (RenderFragment)(columnsBuilder =>
            {
                columnsBuilder.OpenComponent<GridColumn>(77);
                columnsBuilder.AddComponentParameter(78, "Field", "SaveDate");
                columnsBuilder.AddComponentParameter(79, "Heading", "Date");
                columnsBuilder.CloseComponent();

                columnsBuilder.OpenComponent<GridColumn>(81);
                columnsBuilder.AddComponentParameter(82, "Field", "InvoiceNo");
                columnsBuilder.AddComponentParameter(83, "Heading", "Invoice No");
                columnsBuilder.CloseComponent();

                columnsBuilder.OpenComponent<GridColumn>(85);
                columnsBuilder.AddComponentParameter(86, "Field", "DrAmount");
                columnsBuilder.AddComponentParameter(87, "Heading", "Dr Amount");
                columnsBuilder.CloseComponent();

                columnsBuilder.OpenComponent<GridColumn>(89);
                columnsBuilder.AddComponentParameter(90, "Field", "CrAmount");
                columnsBuilder.AddComponentParameter(91, "Heading", "Cr Amount");
                columnsBuilder.CloseComponent();

                columnsBuilder.OpenComponent<GridColumn>(93);
                columnsBuilder.AddComponentParameter(94, "Field", "Vat");
                columnsBuilder.AddComponentParameter(95, "Heading", "Vat");
                columnsBuilder.CloseComponent();

                columnsBuilder.OpenComponent<GridColumn>(97);
                columnsBuilder.AddComponentParameter(98, "Field", "Balance");
                columnsBuilder.AddComponentParameter(99, "Heading", "Balance");
                columnsBuilder.CloseComponent();

                columnsBuilder.OpenComponent<GridColumn>(101);
                columnsBuilder.AddComponentParameter(102, "Heading", "Action");
                columnsBuilder.AddComponentParameter(103, "Exportable", false);
                // The Action column has no field and is marked not exportable; it holds only the
                // per-row View Details button.
                columnsBuilder.AddAttribute(104, "Template", (RenderFragment<object>)(context => templateBuilder =>
                {
                    // The template receives the row as object; the as cast yields null if the row
                    // is not a DtoForClientTransaction.
                    var clientTransaction = context as DtoForClientTransaction;

                    templateBuilder.OpenComponent<ScomsButton>(105);
                    templateBuilder.AddComponentParameter(106, "ButtonClass", "brand-color p-1 m-0 border-0");
                    // Each button captures its own row, so its click opens the invoice or receipt
                    // for that transaction.
                    templateBuilder.AddComponentParameter(107, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowTransactionDetailsAsync(clientTransaction)));
                    templateBuilder.AddComponentParameter(108, "Title", "View Details");
                    templateBuilder.AddAttribute(109, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(110, "<i class=\"fa fa-file-pdf\"></i>")));
                    templateBuilder.CloseComponent();
                }));
                columnsBuilder.CloseComponent();
            }));
            gridBuilder.CloseComponent();
        }));
        // Stores the rendered grid instance in ClientTransactionsGrid; search, export and
        // DisableExportBtn all go through this reference.
        builder.AddComponentReferenceCapture(111, value => ClientTransactionsGrid = (ScomsGridView<DtoForClientTransaction>)value);
        builder.CloseComponent();
    }
    #endregion
}
