/*
 * Drives the transactions area of a student profile. On initialization it reads device type,
 * office, organisation, months, roles and year from JavaScript, local storage, claims and
 * parameters, then loads the view picked by TransactionType. Each loader turns on ShowSpinner and
 * calls a client. HTTP failures go to HandleException, other failures become a toast, and the
 * finally block clears the spinner and re-renders. The account setup dialog picks the student's
 * detail row for YearId, loads the setup rows and keeps a deep copy as a baseline, which
 * IsAccountSetupChanged compares against. The discount handlers keep each row's amount and percent
 * consistent with its Rate.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.StudentTransaction;
using CYRODEX.Shared.Tenant;
using CYRODEX.Shared.Tenants;
using CYRODEX.UI.Components;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Students.Components.Reports;
using System.Text.Json;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;

namespace Allevik.Scoms.Students.Components.StudentProfile;

public partial class StudentProfileTransactionComponent : ComponentBase
{
    /// <summary>
    /// Blazor dependency injection sets these services before OnInitializedAsync runs; the null!
    /// initializers only silence nullable warnings until then.
    /// </summary>
    [Inject] public ITenantPaymentGatewayConfigurationClient TenantPaymentGatewayConfigurationClient { get; set; } = null!;
    [Inject] public IPaymentQrGenerator PaymentQrGenerator { get; set; } = null!;
    [Inject] public IMasterDataService MasterDataService { get; set; } = null!;
    [Inject] public IStorageClient StorageClient { get; set; } = null!;
    [Inject] public AuthenticationStateProvider AuthenticationStateProvider { get; set; } = null!;
    [Inject] public IPreviewer Previewer { get; set; } = null!;
    [Inject] public IParentClient ParentClient { get; set; } = null!;
    [Inject] public IAuthService AuthService { get; set; } = null!;
    [Inject] public ITemplateDesignClient TemplateClient { get; set; } = null!;
    [Inject] public IExportService ExportService { get; set; } = null!;
    [Inject] public IJSRuntime JsRuntime { get; set; } = null!;
    [Inject] public StateContainerService ContainerService { get; set; } = null!;
    [Inject] public IOfficeClient OfficeClient { get; set; } = null!;
    [Inject] public ILocalStorageService LocalStorageService { get; set; } = null!;
    [Inject] public ITransactionClient TransactionClient { get; set; } = null!;
    [Inject] public IToastService ToastService { get; set; } = null!;
    [Inject] public IBillingClient BillingClient { get; set; } = null!;
    [Inject] public IFeePaymentClient FeePaymentClient { get; set; } = null!;
    [Inject] public IIncomeTypeClient IncomeTypeClient { get; set; } = null!;
    /// <summary>
    /// The parent sets these; StudentId is the key passed to the transaction, statement, discount
    /// report and account setup calls below.
    /// </summary>
    [Parameter] public int ParentId { get; set; }
    [Parameter] public int StudentId { get; set; }
    [Parameter] public short ClassId { get; set; }
    [Parameter] public short GroupId { get; set; }
    [Parameter] public short ShiftId { get; set; }
    [Parameter] public short LevelId { get; set; }
    [Parameter] public string StudentName { get; set; } = null!;
    [Parameter] public string? ParentName { get; set; }
    [Parameter] public string? MobileNo { get; set; }
    [Parameter] public StudentInfoDto PdfStudentInfo { get; set; } = null!;
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; } = null!;
    [Parameter] public string MenuUrl { get; set; } = null!;
    [Parameter] public bool ShowStaticActionsOnly { get; set; }
    [Parameter] public bool ShowTransactionActionIconsOnly { get; set; }
    [Parameter] public EventCallback OnBillDialogOpen { get; set; }
    [Parameter] public EventCallback OnBillDialogClose { get; set; }
    [Parameter] public Func<string, Task> OnPdfExport { get; set; } = null!;
    /// <summary>
    /// When set, these override the office and year that initialization would otherwise read from
    /// the officeId and userYear local storage keys.
    /// </summary>
    [Parameter] public short? OfficeIdFromParameter { get; set; }
    [Parameter] public short? YearIdFromParameter { get; set; }
    /// <summary>
    /// Raised after transactions load, with the balance converted to double, or 0 when no
    /// transaction data came back.
    /// </summary>
    [Parameter] public EventCallback<double> OnBalanceAmountRefresh { get; set; }

    public bool IsMobileDevice { get; set; }
    public short OfficeId { get; set; }
    public ScomsGridView<DtoForStudentTransactions> StudentTransactionsGridView { get; set; } = null!;
    public DtoForStudentTransaction StudentTransaction { get; set; } = null!;
    public DtoForOfficeDetail OfficeDetails { get; set; } = null!;
    public DtosForOrgnAuthResponse AuthResponse { get; set; } = null!;
    public List<DtoForIncomeType> IncomeTypes { get; set; } = null!;
    public List<DtoForUpCommingBilledMonth> UpCommingBilledMonths { get; set; } = null!;
    public short IncomeTypeId { get; set; }
    public DtoForMonth SelectedMonthForInvoiceUpdate { get; set; } = null!;
    public decimal InvoiceAmount { get; set; }
    public short YearId { get; set; }
    public bool ShowSpinner { get; set; }
    public bool AccountSetupSpinner { get; set; }
    public bool MiscBillSpinner { get; set; }
    public string MiscBillSubmitBtnText { get; set; } = "Generate Invoice";
    public bool ShowIndividualInvoiceSpinner { get; set; }
    public DtoForUpCommingBilledMonth UpCommingBilledMonth { get; set; } = null!;
    public bool DisableFeeReceiveSubmitBtn { get; set; }
    public string FeeReceiveSubmitBtnText { get; set; } = "Save";
    public DtoForSubMenus SubMenu { get; set; } = null!;
    public bool BulkIndividualInvoiceCheck { get; set; }
    public bool BulkAccountSetupCheck { get; set; }
    public ScomsNumericTextBox<decimal> FeeReceiveAmountTextBox { get; set; } = null!;

    public ScomsDropdownList<short, DtoForIncomeType> IncomeTypeDropdown { get; set; } = null!;
    public bool ShowPdfSpinner { get; set; }
    public DtoForParentShortProfile ParentShortProfile { get; set; } = null!;
    public DtoForStudentTransactions TransactionForDelete { get; set; } = null!;
    public bool ShowDeleteTransactionConfirmation { get; set; }
    public bool DisableDeleteTransactionConfirmationPrimaryBtn { get; set; }
    public string DeleteTransactionConfirmationPrimaryBtnText { get; set; } = "Yes";
    public bool ShowMiscInvoiceEditDialog { get; set; }
    public DtoForIntimationInfo TransactionDetailsForInvoice { get; set; } = null!;
    public int MasterId { get; set; }
    public decimal DiscountForInvoiceUpdate { get; set; }
    public List<DtoForMonth> Months { get; set; } = null!;
    public List<string>? UserRoles { get; set; }
    public bool ShowReverseTransactionPanel { get; set; }
    public bool DisableReverseTransactionPrimaryBtn { get; set; }
    public string ReverseTransactionPrimaryBtnText { get; set; } = "Save";
    public bool ReverseEntireInvoice { get; set; } = false;
    public bool ShowReverseSpinner { get; set; } = false;
    public List<IntimationDetails> IntimationDetailsForReverse { get; set; } = null!;
    public DtoForInvoiceReverse InvoiceReverse { get; set; } = null!;
    public List<DtoForStudentStatement> StudentStatements { get; set; } = null!;
    public ScomsGridView<DtoForStudentStatement> StudentStatementsGridView { get; set; } = null!;
    public ScomsGridView<DtoForStudentDiscountReport> DiscountReportsGridView { get; set; } = null!;
    public bool IsEstimatedInvoice { get; set; }
    /// <summary>
    /// Selects which loader RefreshTransactionAsync runs; the value it holds when initialization
    /// runs decides what is loaded first.
    /// </summary>
    public StudentProfileTransactionType TransactionType { get; set; }
    /// <summary>
    /// Refreshed through RefreshTransactionAsync; Blazor assigns a component reference only after
    /// the child renders, so that case needs the child on the page first.
    /// </summary>
    public OnlinePaymentsComponent OnlinePaymentsComponent { get; set; } = null!;
    public bool ShowQrDialog { get; set; }
    public bool ShowQrSpinner { get; set; }
    public PaymentQrResponseDto PaymentQrResponse { get; set; } = null!;
    public DtoForOfficeDetail OfficeDetailForMobile { get; set; } = null!;
    public IEnumerable<DtoForStudentDiscountReport> StudentDiscountReports { get; set; } = null!;
    public DtoForStudentDetail StudentDetailForAccountSetup { get; set; } = null!;
    public int ClassIdForInvoiceReverse { get; set; }
    /// <summary>
    /// Reset to an enabled Save button each time account setups load, so every load of the dialog
    /// starts in the same state.
    /// </summary>
    public bool DisableAcSetupPrimaryBtn { get; set; }
    public string AcSetupPrimaryBtnText { get; set; } = "Save";
    /// <summary>
    /// Set during initialization; true only when the signed-in organisation's id equals
    /// ScomsConfig.DevTenantId.
    /// </summary>
    public bool EnableRebeatInFeePayment { get; set; }
    public DtoForScomsPaymentInitialization PaymentInitialization { get; set; } = null!;
    public ExternalStatementsComponent ExternalStatementsComponent { get; set; } = null!;

    public List<DtoForYear> Years { get; set; } = new();
    public string FromDate { get; set; } = null!;
    public string ToDate { get; set; } = null!;
    public string ConfirmationMessage { get; set; } = string.Empty;
    public DtoForUpcomingMonthInvoice UpcomingMonth { get; set; } = new();
    public bool IsFlatDiscount { get; set; }
    public decimal TotalDiscountAmount { get; set; }
    public decimal TotalInvoiceAmount { get; set; }
    public decimal TotalFeeReceiveAmount { get; set; }
    public bool IsIncludePreviousDue { get; set; }
    public DtoForPaymentCalculation? PaymentCalculation { get; set; }
    public DtoForStudentPaymentInfo? LoadedStudent { get; set; }
    public decimal Discount { get; set; }
    public string? ChequeDate { get; set; }
    public string? ChequeNo { get; set; }
    public string? BranchName { get; set; }
    public string? AdvanceRef { get; set; }
    public DtoForIntimationInfo? IntimationInfo { get; set; }
    public string PreviewRef { get; set; } = "pos";
    public int MiscInvoiceEditVoucherId { get; set; }

    private const string IncomeTypeAlreadyExist = "Income type";
    private const string IncomeTypeAlreadyExistVerifyMsg = "already exists. Would you like to add the amount to the existing one ?";
    private const string Receive_Amount_Exceeds_Invoice_Amount = "Receive amount can't be greater than invoice amount";
    private const string Nothing_Account_Balance_Message = "No payment account has enough balance for this amount";
    private const string Loading = "Loading...";
    private const string InvoiceGenerateSuccessMsg = "Invoice generated successfully";
    private const string PreInvoiceSave = "Invoice saved";

    private static class ClientConfig
    {
        public const string Custom_post_request_success_msg = "Saved successfully";
        public const int OriginalValueOfZero = 0;
    }

    /// <summary>
    /// The steps run in order because OfficeId and YearId must be resolved before
    /// RefreshTransactionAsync queries with them; any exception skips the remaining steps, leaving
    /// later fields at their defaults.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            // get menu and sub menu form a common place by passing individual menus
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

            // Calls a JavaScript function named isMobileDevice; if the call fails, the exception
            // lands in the generic catch as a toast.
            IsMobileDevice = await JsRuntime.InvokeAsync<bool>("isMobileDevice").ConfigureAwait(false);
            // Office, organisation and month data are read from the browser's local storage under
            // fixed keys instead of being fetched from a client.
            OfficeDetails = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails")
                .ConfigureAwait(false);
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo")
                .ConfigureAwait(false);
            Months = await LocalStorageService.GetItemAsync<List<DtoForMonth>>("months").ConfigureAwait(false);
            UserRoles = await AuthService.GetRolesFromClaimAsync(AuthenticationStateProvider).ConfigureAwait(false);

            Years = await MasterDataService.GetYearsAsync().ConfigureAwait(false);
            // Guid.Parse throws FormatException if DevTenantId is not a valid GUID, which the
            // generic catch reports.
            EnableRebeatInFeePayment = AuthResponse.OrgnId == Guid.Parse(ScomsConfig.DevTenantId);
            // The parameter takes priority, and the stored officeId is read only when the
            // parameter is null.
            OfficeId = OfficeIdFromParameter.HasValue
                ? OfficeIdFromParameter.Value
                : await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);

            if (ScomsConfig.IsMobileDevice)
            { // get office details for online payment
                // Relies on OfficeId having been resolved just above.
                OfficeDetailForMobile = await OfficeClient.GetOfficeDetailAsync(OfficeId)
                    .ConfigureAwait(false);
            }

            YearId = YearIdFromParameter.HasValue
                ? YearIdFromParameter.Value
                : await LocalStorageService.GetItemAsync<short>("userYear").ConfigureAwait(false);

            // Loads only the currently selected view; the other views load when
            // RefreshTransactionAsync runs with another TransactionType.
            await RefreshTransactionAsync().ConfigureAwait(false);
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

    /// <summary>
    /// Picks the first active gateway configuration for the organisation. When the returned list is
    /// null or empty, the property keeps its earlier value. When no entry is active, it becomes
    /// null.
    /// </summary>
    private async Task LoadTenantPaymentGatewayConfigurationAsync()
    {
        try
        {
            ShowSpinner = true;

            // When AuthResponse or its OrgnId is null, .Value throws InvalidOperationException,
            // which the generic catch turns into a toast.
            var tenantPaymentGatewayConfigurations =
                await TenantPaymentGatewayConfigurationClient.GetTenantPaymentGatewayConfigurations(
                    (AuthResponse?.OrgnId)!.Value).ConfigureAwait(false);

            if (tenantPaymentGatewayConfigurations?.Any() == true)
            {
                TenantPaymentGatewayConfiguration =
                    tenantPaymentGatewayConfigurations?.FirstOrDefault(x => x.IsActive);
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
        }
    }

    private async Task RefreshTransactionAsync()
    {
        // Dispatches one loader per tab; a TransactionType outside these five cases loads nothing.
        switch (TransactionType)
        {
            case StudentProfileTransactionType.Transactions:
                await LoadStudentTransactionsAsync().ConfigureAwait(false);
                break;
            case StudentProfileTransactionType.Statements:
                await LoadStudentStatementsAsync().ConfigureAwait(false);
                break;
            case StudentProfileTransactionType.DiscountReport:
                await LoadDiscountReportsAsync().ConfigureAwait(false);
                break;
            case StudentProfileTransactionType.OnlinePayments:
                await OnlinePaymentsComponent.RefreshPaymentTransactionsAsync().ConfigureAwait(false);
                break;
            case StudentProfileTransactionType.ExternalStatements:
                await ExternalStatementsComponent.RefreshExternalStatements().ConfigureAwait(false);
                break;
        }
    }

    /// <summary>
    /// Loads the transaction history for the student.
    /// </summary>
    private async Task LoadStudentTransactionsAsync()
    {
        try
        {
            ShowSpinner = true;
            StudentTransaction = await TransactionClient
                .TransactionsAsync(StudentId, OfficeId, RequestType).ConfigureAwait(false);
            // A null StudentTransaction makes the cast yield null, so the balance falls back to 0.
            BalanceAmount = (double?)StudentTransaction?.Balance ?? 0;
            // The callback fires only when a parent bound it. It goes through InvokeAsync because
            // ConfigureAwait(false) may resume off the renderer's context.
            if (OnBalanceAmountRefresh.HasDelegate)
                await InvokeAsync(() => OnBalanceAmountRefresh.InvokeAsync(BalanceAmount.GetValueOrDefault())).ConfigureAwait(false);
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
            // Runs on success and on failure alike, so the spinner always disappears;
            // StateHasChanged is marshalled for the same ConfigureAwait(false) reason.
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }

    private async Task LoadStudentStatementsAsync()
    {
        try
        {
            ShowSpinner = true;
            // The list is replaced as a whole only on success; on a failed call, the previously
            // loaded statements stay in place.
            StudentStatements = await TransactionClient.GetStatementAsync(StudentId).ConfigureAwait(false);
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
            await InvokeAsync(() => StateHasChanged()).ConfigureAwait(false);
        }
    }

    private async Task LoadDiscountReportsAsync()
    {
        try
        {
            ShowSpinner = true;
            // As with statements, a failed call leaves the earlier report data unchanged.
            StudentDiscountReports = await TransactionClient.GetStudentDiscountReportAsync(StudentId).ConfigureAwait(false);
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
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Opens the dialog before loading so the spinner shows inside it; a non-HTTP failure closes it
    /// again, while an HTTP failure leaves it open.
    /// </summary>
    private async Task ShowStudentAccountSetupDialogAsync()
    {
        try
        {
            ShowAccountSetupDialog = true;
            AccountSetupSpinner = true;

            // When no detail row matches the selected year, this stays null and the load below
            // fails inside its own catch with a toast.
            StudentDetailForAccountSetup = StudentDetails.FirstOrDefault(x => x.AYearId == YearId)!;

            await LoadStudentAccountSetupsAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
            ShowAccountSetupDialog = false;
        }
        finally
        {
            AccountSetupSpinner = false;
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }

    private async Task LoadStudentAccountSetupsAsync()
    {
        try
        {
            DisableAcSetupPrimaryBtn = false;
            AcSetupPrimaryBtnText = "Save";
            AccountSetupSpinner = true;

            // Every id comes from the chosen year's detail row; .Value throws
            // InvalidOperationException if that row or one of its ids is null.
            StudentAccountSetupList = await BillingClient.AccountSetupAsync(StudentId,
                (StudentDetailForAccountSetup?.ClassId)!.Value, (StudentDetailForAccountSetup?.AYearId)!.Value,
                (StudentDetailForAccountSetup?.GroupId)!.Value,
                (StudentDetailForAccountSetup?.ShiftId)!.Value, (StudentDetailForAccountSetup?.OfficeId)!.Value
            ).ConfigureAwait(false);

            // A JSON round trip makes a deep copy, so edits to the live rows leave this baseline
            // untouched. Because the copy is taken before Discount is recomputed below, a server
            // Discount that differs from the rounded value already counts as a change.
            ExistingStudentAccountSetupList = JsonSerializer.Deserialize<List<DtoForStudentAccountSetup>>(
                JsonSerializer.Serialize(StudentAccountSetupList))!;

            StudentAccountSetupList.ForEach(x =>
            {
                // Discount is recomputed from Rate and percent and rounded to a whole number with
                // Math.Round's default to-even midpoint rule: Rate 1255 at 10 percent gives 125.5,
                // which becomes 126, and multiplying by 1.00m gives 126.00.
                x.Discount = Math.Round(x.Rate * x.DiscountPercent / 100, 0) * 1.00m;
            });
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
            AccountSetupSpinner = false;
        }
    }

    /// <summary>
    /// Walks the baseline rows and finds edited rows by IncomeTypeId, taking the first match.
    /// Baseline rows with no match are skipped, edited rows absent from the baseline are never
    /// examined, and Period is not compared.
    /// </summary>
    private bool IsAccountSetupChanged()
    {
        foreach (var item in ExistingStudentAccountSetupList)
        {
            // get student account setup by income type id.
            var accountSetup = StudentAccountSetupList.FirstOrDefault(x => x.IncomeTypeId == item.IncomeTypeId);
            if (accountSetup is null)
                continue;

            // Any single differing field is enough, and the check stops at the first difference
            // found.
            if (accountSetup.Applicable != item.Applicable) return true;
            if (accountSetup.DiscountPercent != item.DiscountPercent) return true;
            if (accountSetup.Discount != item.Discount) return true;
            if (accountSetup.BondAmount != item.BondAmount) return true;
            if (accountSetup.ExtraPlus != item.ExtraPlus) return true;
            if (accountSetup.Remarks != item.Remarks) return true;
        }

        return false;
    }

    /// <summary>
    /// A percent over 100 shows an error and resets both fields to 0. Otherwise the amount is Rate
    /// times percent over 100, kept to two places, e.g. Rate 1255 at 10 gives 125.50, unlike the
    /// whole-number rounding used when rows load.
    /// </summary>
    private async Task HandleDiscountPercentChangeAsync(decimal discountPercent, DtoForStudentAccountSetup context)
    {
        if (discountPercent > 100)
        {
            ToastService.ShowError("Discount percent can't be greater than 100", true);
            await Task.Delay(30).ConfigureAwait(false);
            context.DiscountPercent = 0;
            context.Discount = 0;
        }
        else
        {
            context.DiscountPercent = discountPercent;
            context.Discount = Math.Round(context.Rate * discountPercent / 100, 2);
        }

        // The render is queued but not awaited, so the method returns before the re-render
        // finishes.
        InvokeAsync(StateHasChanged);
    }

    private async Task HandleDiscountAmountChangeAsync(decimal discountAmount, DtoForStudentAccountSetup context)
    {
        // An amount above Rate resets both fields to 0 after the error toast; an amount equal to
        // Rate is accepted and gives 100 percent.
        if (discountAmount > context.Rate)
        {
            ToastService.ShowError("Discount amount can't be greater than rate", true);
            await Task.Delay(30).ConfigureAwait(false);
            context.DiscountPercent = 0;
            context.Discount = 0;
        }
        else
        {
            context.Discount = discountAmount;
            // The percent is derived back from the amount. For example, 125.50 on Rate 1255 gives
            // 10.00, and 100 on Rate 300 gives 33.33. A Rate of 0 gives 0.
            context.DiscountPercent = context.Rate == 0 ? 0 : Math.Round(discountAmount / context.Rate * 100, 2);
        }

        InvokeAsync(StateHasChanged);
    }

    private void OnIndividualAccountSetupCheckChanged(DtoForStudentAccountSetup accountSetup)
    {
        // Flips the current value instead of reading the checkbox state, so each click must call
        // it exactly once to stay in sync.
        accountSetup.Applicable = !accountSetup.Applicable;
    }

    private void OnExtraAmountInput(decimal extraAmount, DtoForStudentAccountSetup accountSetup)
    {
        accountSetup.ExtraPlus = extraAmount;
    }

    private void OnPeriodInput(string period, DtoForStudentAccountSetup accountSetup)
    {
        accountSetup.Period = period;
    }

    /// <summary>
    /// Completes synchronously, returning a finished task so it fits an asynchronous callback
    /// signature.
    /// </summary>
    private Task FeeReceiptAsPdf(string depositData, bool print)
    {
        Previewer.OpenPreviewer(depositData, "Receipt");
        return Task.CompletedTask;
    }

    private void RemovePdfIframe(string pdfUrl)
    {
        // Releases a browser object URL made for a PDF; the JavaScript call is not awaited, so its
        // errors are not observed here.
        _ = JsRuntime.InvokeVoidAsync("URL.revokeObjectURL", pdfUrl);
    }

    private void OnBulkBulkAccountSetupCheckChanged(bool status)
    {
        // Applies the bulk checkbox state to every row's Applicable flag, overriding any
        // individual toggles made before.
        BulkAccountSetupCheck = status;
        if (status)
            StudentAccountSetupList.ForEach(x => x.Applicable = true);
        else
            StudentAccountSetupList.ForEach(x => x.Applicable = false);
    }
}
