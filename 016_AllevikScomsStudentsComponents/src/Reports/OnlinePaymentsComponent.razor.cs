/*
 * Lists online payment transactions for one student, or for a date range within an organization or
 * a chosen tenant, and lets the user export the visible rows or re-validate a single payment.
 * OnInitializedAsync loads the stored organization info and a page size, and in admin console mode
 * the tenant list, then calls RefreshPaymentTransactionsAsync. The date-range, client-change and
 * reprocess handlers reuse that same method after updating FromDate/ToDate, ClientId or the
 * selected payment. OpenPaymentConfirmation stores the payment that ReprocessPaymentAsync later
 * validates.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Payment.ConnectIps;
using NepDate;
using NepDate.Extensions;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System.Net.Http.Json;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using CYRODEX.Shared.Dtos.Auth;
using Allevik.Scoms.Shared.Helper;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Client;
using CYRODEX.Shared.Tenant;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.Reports;
public partial class OnlinePaymentsComponent : ComponentBase
{
    [Inject]
    public IAuthService AuthService { get; set; } = default!;

    [Inject]
    public IJSRuntime JsRuntime { get; set; } = default!;

    [Inject]
    public IExportService ExportService { get; set; } = default!;

    [Inject]
    public JsInteropService JsInteropService { get; set; } = default!;

    [Inject]
    public IToastService ToastService { get; set; } = default!;

    [Inject]
    public IPaymentClient PaymentClient { get; set; } = default!;

    [Inject]
    public ILocalStorageService LocalStorageService { get; set; } = default!;

    [Parameter]
    public Guid SubMenuId { get; set; } = default!;

    [Parameter]
    public string ApplicationUrl { get; set; } = default!;

    [Parameter]
    public string MenuUrl { get; set; } = default!;

    [Parameter]
    public int StudentId { get; set; }

    [Parameter]
    public bool ShowHeader { get; set; } = true;

    [Parameter]
    public int? PageSize { get; set; }

    [Parameter]
    public bool ShowStaticActions { get; set; } = false;

    [Parameter]
    public bool ForAdminConsole { get; set; } = false;

    [Parameter]
    public int ListViewPageSize { get; set; } = 3;

    [Parameter]
    public string MaxHeight { get; set; } = "65vh";

    public DtoForSubMenus? SubMenu { get; set; }

    public List<PaymentTransactionDto>? PaymentTransactions { get; set; }

    public ScomsGridView<PaymentTransactionDto>? PaymentTransactionsGridView { get; set; }

    public bool ShowSpinner { get; set; } = false;

    public bool ShowConfirmationDialog { get; set; } = false;

    public bool DisableConfirmationDialogPrimaryBtn { get; set; } = false;

    public string ConfirmationDialogPrimaryBtnText { get; set; } = default!;

    public PaymentTransactionDto PaymentTransaction { get; set; } = default!;

    public bool ShowPaymentSpinner { get; set; } = false;

    /// <summary>
    /// FromDate and ToDate both start as today's Nepali date string, so the first range query
    /// covers only the current day.
    /// </summary>
    public string FromDate { get; set; } = NepaliDate.Now.ToString();

    public string ToDate { get; set; } = NepaliDate.Now.ToString();

    /// <summary>
    /// Filled from local storage during initialization. It supplies the organization id for range
    /// queries and the merchant and app ids for re-validation.
    /// </summary>
    public DtosForOrgnAuthResponse AuthResponse { get; set; } = default!;

    public List<DtoForTenantInfo>? Clients { get; set; }

    public string? ClientId { get; set; }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;

            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

            // Reads the "orgnInfo" entry saved in browser local storage. A missing entry leaves
            // AuthResponse null.
            var authResponse = LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo");
            AuthResponse = await authResponse.ConfigureAwait(false);

            // The null-coalescing assignment keeps a PageSize passed in as a parameter and asks
            // JavaScript for a size only when none was given.
            PageSize ??= await JsInteropService.GetDynamicPageSize().ConfigureAwait(false);

            if (ForAdminConsole)
            {
                Clients = await AuthService.GetTenantInfoesAsync().ConfigureAwait(false);
                // Preselects the first tenant so the initial admin query has a client. An empty
                // list leaves ClientId null.
                ClientId = Clients.FirstOrDefault()?.TenantId;
            }

            // Runs last because the refresh reads AuthResponse and ClientId, which the steps above
            // set.
            await RefreshPaymentTransactionsAsync().ConfigureAwait(false);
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
        }
    }

    public async Task RefreshPaymentTransactionsAsync()
    {
        try
        {
            ShowSpinner = true;
            // A positive StudentId fetches that student's transactions and ignores the dates.
            // Otherwise the range is sent with a tenant key. For example, StudentId 0 with
            // ForAdminConsole false sends FromDate, ToDate and AuthResponse.OrgnId as a string,
            // while admin mode sends ClientId lowercased.
            PaymentTransactions = StudentId > 0
                ? await PaymentClient.GetPaymentTransactionsAsync(StudentId).ConfigureAwait(false)
                : await PaymentClient.GetPaymentTransactionsAsync(
                    FromDate,
                    ToDate,
                    ForAdminConsole ? ClientId.ToLower() : AuthResponse.OrgnId.ToString()).ConfigureAwait(false);

            // Sorts newest first by SaveDate before the grid binds the list.
            PaymentTransactions = PaymentTransactions.OrderByDescending(x => x.SaveDate).ToList();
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
            // ConfigureAwait(false) can resume off the renderer's context, so the re-render is
            // queued through InvokeAsync rather than called directly. It is not awaited.
            InvokeAsync(StateHasChanged);
        }
    }

    private (List<string>? Columns, List<object>? Data) PrepareExportData()
    {
        // Exports follow the grid's current visible columns and rows, so hidden columns and search
        // filtering carry into the file. Both values are null while the grid reference is unset.
        var columns = PaymentTransactionsGridView?.GetVisibleColumns()?.Select(x => x.Heading).ToList();
        var data = PaymentTransactionsGridView?.GetVisibleData();

        return (columns, data);
    }

    public async Task ExportToPdfAsync()
    { 
        var (columns, data) = PrepareExportData();
        await ExportService.ExportToPdfAsync(columns, data, title: "Online Transactions").ConfigureAwait(false);
    }

    public async Task ExportToExcelAsync() 
    {
        var (columns, data) = PrepareExportData();
        // The file name ends with today's date converted to the Nepali calendar.
        await ExportService.ExportToExcelAsync(columns, data, $"OnlineTransactions_{DateTime.Now.ToNepaliDate()}", null, "Online Transactions").ConfigureAwait(false);
    }

    /// <summary>
    /// Returns true only when the grid exists and its sorted source is empty. A null grid or source
    /// gives false, which leaves export enabled.
    /// </summary>
    public bool DisableExportBtn() => PaymentTransactionsGridView?.SortedDataSource?.Any() == false;

    /// <summary>
    /// Resets the dialog button to its idle state and records which payment ReprocessPaymentAsync
    /// should validate.
    /// </summary>
    private void OpenPaymentConfirmation(PaymentTransactionDto payment)
    {
        ShowConfirmationDialog = true;
        ConfirmationDialogPrimaryBtnText = "Yes";
        DisableConfirmationDialogPrimaryBtn = false;
        PaymentTransaction = payment;
    }

    private async Task ReprocessPaymentAsync(bool status)
    {
        // A false status means the user declined. The dialog closes without any request.
        if (!status)
        {
            ShowConfirmationDialog = false;
            return;
        }

        try
        {
            // Disabling the primary button while the request runs blocks repeat submissions. The
            // finally block restores it on every path.
            DisableConfirmationDialogPrimaryBtn = true;
            ConfirmationDialogPrimaryBtnText = "Processing...";

            // Convert.ToInt32 turns a null merchant id into 0. The reference and amount come from
            // the payment chosen in OpenPaymentConfirmation.
            var paymentValidation = new PaymentValidationRequestDto
            { 
                MerchantId = Convert.ToInt32(AuthResponse?.TenantOfficesProfile?.PgMerchantId), 
                AppId = AuthResponse?.TenantOfficesProfile?.PgAppId, 
                ReferenceId = PaymentTransaction.TransactionId, 
                TxnAmt = PaymentTransaction.Amount
            };

            var response = await PaymentClient.PaymentValidationAsync(paymentValidation).ConfigureAwait(false);
            if (response.IsSuccess)
            {
                ToastService.ShowSuccess("Payment successful!");
            }
            else 
            {
                ToastService.ShowError(response.Message, false);
            }

            // The dialog closes only after a response arrives. If an exception is thrown, it stays
            // open with the button re-enabled.
            ShowConfirmationDialog = false;
           
            // Reloads the list so the validated payment shows its updated state.
            await RefreshPaymentTransactionsAsync().ConfigureAwait(false);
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
            DisableConfirmationDialogPrimaryBtn = false;
            ConfirmationDialogPrimaryBtnText = "Yes";
        }
    }

    public void SearchPaymentTransaction(string searchValue) => PaymentTransactionsGridView.Search(searchValue);

    private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
    {
        // Both dates are updated before reloading, so the query always uses the new pair.
        FromDate = dateRange.FromDate;
        ToDate = dateRange.ToDate;
        await RefreshPaymentTransactionsAsync().ConfigureAwait(false);
    }

    private async Task OnClientChangedAsync(string clientId)
    {
        // Only affects range queries, since a positive StudentId bypasses the client id.
        ClientId = clientId;
        await RefreshPaymentTransactionsAsync().ConfigureAwait(false);
    }
}
