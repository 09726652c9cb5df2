/*
 * Lists vouchers for a date range and lets the user filter, export, preview and add them,
 * including a quick two-line single-entry voucher. Initialization reads the fiscal year,
 * organisation and office details from local storage, sets the default range from the first day of
 * the current month to today in Nepali dates, and loads the list. The date, type and dialog
 * handlers all write to the shared FromDate, ToDate and VoucherType state and then call
 * GetVouchersListAsync, which refetches and refilters. The single-entry dialog must be opened
 * first, because that creates the Voucher object the later handlers write into.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using NepDate;
using NepDate.Extensions;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.General;
using IBankClient = CYRODEX.Client.Interface.Accounting.IBankClient;
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.General;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.AppInsights;
using Allevik.Scoms.Shared.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Allevik.Scoms.Accounting.Components.BookKeeping;

public partial class VouchersComponent : ComponentBase
{
    [Inject]
    public IAuthService AuthService { get; set; }
    [Inject]
    public AuthenticationStateProvider AuthenticationStateProvider { get; set; }

    [Inject]
    public IApplicationInsights ApplicationInsights { get; set; }
    [Inject]
    public IPdfGenerationService PdfGenerationService { get; set; }

    [Inject]
    public IBankClient BankClient { get; set; }

    [Inject]
    public JsInteropService JsInteropService { get; set; }

    [Inject]
    public IStorageClient StorageClient { get; set; }

    [Inject]
    public IVoucherEvidenceClient VoucherEvidenceClient { get; set; }

    [Inject]
    public IPreviewer Previewer { get; set; }

    [Inject]
    public ITemplateDesignClient TemplateClient { get; set; }

    [Inject]
    public IExportService ExportService { get; set; }

    [Inject]
    public IJSRuntime JsRuntime { get; set; }

    [Inject]
    public IVoucherClient VoucherClient { get; set; }

    [Inject]
    public IToastService ToastService { get; set; }

    [Inject]
    public ILocalStorageService LocalStorageService { get; set; }

    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter]
    public string ApplicationUrl { get; set; }

    [Parameter]
    public string MenuUrl { get; set; }

    /// <summary>
    /// The full set returned by the server for the current date range; it is replaced on every
    /// fetch.
    /// </summary>
    public List<VoucherListDto> VoucherLists { get; set; }
    /// <summary>
    /// The rows the grid shows: the same list instance as VoucherLists when VoucherType is All,
    /// otherwise a new list holding only rows of that type.
    /// </summary>
    public List<VoucherListDto> FilteredVoucherLists { get; set; }
    public ScomsGridView<VoucherListDto> VoucherGridView { get; set; }

    public bool ShowSpinner { get; set; }

    /// <summary>
    /// The English-calendar range is only used outside Nepal, where GetVouchersListAsync converts
    /// it to Nepali dates before fetching.
    /// </summary>
    public DateTime FromEnglishDate { get; set; } = DateTime.UtcNow;

    public DateTime ToEnglishDate { get; set; } = DateTime.UtcNow;

    /// <summary>
    /// Nepali-date strings sent to the server as the range bounds and also used in the Excel file
    /// name.
    /// </summary>
    public string FromDate { get; set; }

    public string ToDate { get; set; }

    public VoucherTypes VoucherType { get; set; }

    public bool ShowVoucherEntryForm { get; set; }

    /// <summary>
    /// Zero opens the entry form for a new voucher; any other value is the voucher the form loads.
    /// </summary>
    public int MasterId { get; set; }

    public short FiscalYearId { get; set; }

    public List<DtoForFiscalYear> FiscalYears { get; set; }

    public int PageSize { get; set; }
    public DtosForOrgnAuthResponse AuthResponse { get; set; }
    public DtoForOfficeDetail OfficeDetail { get; set; }

    public DtoForSubMenus SubMenu { get; set; }

    public bool ShowPdfSpinner { get; set; }

    /// <summary>
    /// Records which voucher the document dialog is for, set from the clicked row's MasterId.
    /// </summary>
    public int VoucherIdForDocuments { get; set; }

    public bool ShowDocumentUploadDialog { get; set; }

    public bool ShowSingleEntryVoucherDialog { get; set; }

    public string SingleEntryVoucherPrimaryBtnText { get; set; }

    public bool DisableSingleEntryVoucherPrimaryBtn { get; set; }

    public VoucherSaveDto Voucher { get; set; }

    public int AccountId { get; set; }

    /// <summary>
    /// The cash or bank side of a single-entry voucher: the configured cash account for cash
    /// payments, or the chosen bank for cheques. Zero means none is chosen yet.
    /// </summary>
    public int CashOrBankId { get; set; }
    public List<BankInfoDto> Banks { get; set; }

    public List<SubLedgerDto> SubLedgers { get; set; }

    public bool ShowSingleEntrySpinner { get; set; }

    public bool ShowBankSpinner { get; set; }

    public VoucherPaymentType PaymentType { get; set; }

    public VoucherTransactionType TransactionType { get; set; }

    public List<string> UserRoles { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // Lets the whole setup run a second time after the first HttpRequestException; a second
        // such failure shows the error and stops.
        bool hasUnauthorizedRetry = false;
        bool retry = false;
        do
        {
            // Cleared at the start of each pass, so the loop repeats only when the catch below
            // asks for it.
            retry = false;
            try
            {
                ShowSpinner = true;

                SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
                // The page size comes from the browser, by a script function that must exist on
                // the host page.
                PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
                FiscalYearId = await LocalStorageService.GetItemAsync<short>("fiscalYearId").ConfigureAwait(false);
                FiscalYears = await LocalStorageService.GetItemAsync<List<DtoForFiscalYear>>("fiscalYears").ConfigureAwait(false);
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
                UserRoles = await AuthService.GetRolesFromClaimAsync(AuthenticationStateProvider).ConfigureAwait(false);

                // Default range: first day of the current month to today, both in Nepali dates.
                FromDate = StringHelper.FirstDateOfCurrentMonthInNepali().ToString();
                ToDate = DateTime.Now.ToNepaliDate().ToString();

                await GetVouchersListAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // Second HTTP failure: report it and leave the loop. The first one only sets the
                // flags and retries.
                if (hasUnauthorizedRetry)
                {
                    HandleException.HttpRequestException(ex, ToastService);
                    break;
                }
                retry = true;
                hasUnauthorizedRetry = true;
            }
            catch (Exception ex)
            {
                // Any other error is shown once and not retried, because retry stays false.
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Runs on every pass, so a retried pass sets the spinner again and clears it when
                // it ends.
                ShowSpinner = false;
            }
        } while (retry);
    }

    private async Task GetVouchersListAsync()
    {
        try
        {
            ShowSpinner = true;
            // When AuthResponse or its profile is missing the country reads as not Nepal, so the
            // English dates are converted and they override any Nepali dates already set.
            if (AuthResponse?.TenantOfficesProfile?.CountryId != (int)Countries.Nepal)
            {
                FromDate = FromEnglishDate.ToNepaliDate().ToString();
                ToDate = ToEnglishDate.ToNepaliDate().ToString();
            }
            VoucherLists = await VoucherClient.GetVouchersListAsync(FromDate, ToDate, ScomsConfig.VOfficeId).ConfigureAwait(false);
            // The same type filter as VoucherTypeChanged, run again here so a refetch keeps the
            // chosen type.
            if (VoucherType == VoucherTypes.All)
            {
                FilteredVoucherLists = VoucherLists;
            }
            else
                FilteredVoucherLists = VoucherLists.Where(x => x.VType == VoucherType).ToList();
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
            // Asks for a re-render through the component dispatcher, since the flag changes above
            // happen after awaits.
            InvokeAsync(StateHasChanged);
        }
    }
    /// <summary>
    /// Filters the rows already loaded, with no server call. Before the first load it only stores
    /// the type, which the next fetch then applies.
    /// </summary>
    private void VoucherTypeChanged(VoucherTypes voucherType)
    {
        VoucherType = voucherType;

        if (VoucherLists is null)
            return;
        if (VoucherType == VoucherTypes.All)
        {
            FilteredVoucherLists = VoucherLists;
        }
        else
            FilteredVoucherLists = VoucherLists.Where(x => x.VType == VoucherType).ToList();
    }
    private async Task GoBackAsync()
    {
        await JsRuntime.InvokeVoidAsync("history.back").ConfigureAwait(false);
    }
    private async Task OnFromDateSelectedAsync(string fromDate)
    {
        // A from date later than the current to date is refused and the state is left unchanged.
        // Equal dates pass, so a single-day range is allowed.
        if(NepaliDate.Parse(fromDate) > NepaliDate.Parse(ToDate))
        {
            ToastService.ShowError("From date should be less than to date.");
            return;
        }
        FromDate = fromDate;
        await GetVouchersListAsync().ConfigureAwait(false);
    }
    private async Task OnToDateSelectedAsync(string toDate)
    {
        // Mirrors the from-date check: a to date before the current from date is refused, and
        // equal dates pass.
        if (NepaliDate.Parse(toDate) < NepaliDate.Parse(FromDate))
        {
            ToastService.ShowError("To date should be greater than from date.");
            return;
        }
        ToDate = toDate;
        await GetVouchersListAsync().ConfigureAwait(false);
    }

    private void OnAddBtnClicked()
    {
        // Master id 0 opens the entry form for a new voucher.
        OpenVoucherEntryForm(0);
    }
    private bool DisableExportBtn()
    {
        // Disabled when the grid is not yet bound, has no sorted data source, or that source is
        // empty.
        return VoucherGridView?.SortedDataSource?.Any() != true;
    }
    private void OpenVoucherEntryForm(int masterId)
    {
        MasterId = masterId;
        ShowVoucherEntryForm = true;
    }
    private async Task HandleVoucherEntryFormAsync(bool status)
    {
        // A false status closes the form without refetching. A true status closes it and reloads
        // the list. MasterId goes back to 0 in both cases so the next open starts fresh.
        if (!status)
        {
            ShowVoucherEntryForm = false;
            MasterId = 0;
        }
        else
        {
            ShowVoucherEntryForm = false;
            await GetVouchersListAsync().ConfigureAwait(false);
            MasterId = 0;
        }
    }

    private (List<string> columns, List<object> data) PrepareExportData()
    {
        // Headings and row data come only from the grid's visible columns, so the export matches
        // what is on screen.
        var columns = VoucherGridView?.GetVisibleColumns()?.Select(x => x.Heading).ToList();
        var data = VoucherGridView?.GetVisibleData();
        return (columns, data);
    }

    private async Task ExportToPdfAsync()
    {
        var (columns, data) = PrepareExportData();
        await ExportService.ExportToPdfAsync(columns, data, null, "Voucher List", null, true).ConfigureAwait(false);
    }
    private async Task ExportToExcelAsync()
    {
        var (columns, data) = PrepareExportData();
        // The file name embeds the current range strings, for example
        // Vouchers_{FromDate}_to_{ToDate}.
        await ExportService.ExportToExcelAsync(columns, data, $"Vouchers_{FromDate}_to_{ToDate}").ConfigureAwait(false);
    }
    private static string RowColorProvider(VoucherListDto voucher)
    {
        // Posted vouchers get a light blue row; unposted ones a light red row.
        return voucher.Posted ? "#D6EAF8" : "#FFEBEB";
    }
    private async Task VoucherExportToPdfAsync(int masterId)
    {
        try
        {
            ShowPdfSpinner = true;
            // Loads the full voucher, including ledgers and the creating and approving staff,
            // which the list row lacks.
            var voucher = await VoucherClient.GetVoucherByIdAsync(masterId, (int)ScomsConfig.VOfficeId).ConfigureAwait(false);
            var pdfDto = new VoucherPdfDto
            {
                Vno = (int)voucher?.Vno,
                SaveDate = voucher?.SaveDate,
                Amount = (float)voucher?.Amount,
                VType = (VoucherTypes)voucher?.VType,
                Narration = voucher?.Narration,
                InWords = voucher?.InWord,
                Encloser = voucher?.Encloser,
                CStaffName = voucher?.CreatedBy?.DisplayName,
                CPositionName = voucher?.CreatedBy?.PositionName,
                AStaffName = voucher?.ApprovedBy?.DisplayName,
                APositionName = voucher?.ApprovedBy?.PositionName,
                Ledgers = voucher?.Ledgers
            };

            // Looks up the office's default voucher template by ScomsConfig.OfficeId, whereas the
            // voucher itself is looked up by VOfficeId.
            var template = await TemplateClient.GetDefaultTemplateAsync(ScomsConfig.OfficeId, TemplateType.Voucher, "");

            // The template needs both a master and at least one receipt entry. Otherwise the user
            // is told to design one and nothing is generated; the finally block still clears the
            // spinner.
            if (template?.TemplateMaster is null || template?.ReceiptTemplate?.Any() != true)
            {
                ToastService.ShowError("Voucher template is missing, please design the voucher template first, or contact with service provider.", false);
                return;
            }

            // The PDF is built in the browser by a script function from the data and the two
            // template parts; the returned string goes straight to the previewer.
            var pdfData = await JsRuntime.InvokeAsync<string>("generateVoucherPdf", pdfDto, template.TemplateMaster, template.ReceiptTemplate);

            Previewer.OpenPreviewer(pdfData, "Voucher");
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
            ShowPdfSpinner = false;
        }
    }
    /// <summary>
    /// Takes both bounds from the picker at once and refetches. The from/to order check used by the
    /// single-date handlers is not applied here.
    /// </summary>
    private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
    {
        FromDate = dateRange.FromDate;
        ToDate = dateRange.ToDate;
        await GetVouchersListAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Starts from an empty voucher so that a failed fetch, after its toast, still returns an
    /// object instead of throwing to the caller.
    /// </summary>
    private async Task<VoucherSaveDto> GetDataSource(VoucherListDto voucherList)
    {
        VoucherSaveDto voucher = new();
        try
        {
            voucher = await VoucherClient.GetVoucherByIdAsync(voucherList.MasterId, (int)ScomsConfig.VOfficeId).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        return voucher;
    }

    /// <summary>
    /// Supplies a grid row's ledger lines on demand, one server call per call. After a failed fetch
    /// it returns the Ledgers of the empty default voucher.
    /// </summary>
    private async Task<IEnumerable<LedgerDto>> GetDetailDataAsync(VoucherListDto context)
    {
        var voucher = await GetDataSource(context).ConfigureAwait(false);
        return voucher.Ledgers;
    }
    private void OpenDocumentsDialog(VoucherListDto voucher)
    {
        VoucherIdForDocuments = voucher.MasterId;
        ShowDocumentUploadDialog = true;
    }
    /// <summary>
    /// Clears every input of the previous single-entry attempt before the dialog shows, so a
    /// reopened dialog starts blank.
    /// </summary>
    private async Task OpenSingleEntryVoucherDialogAsync()
    {
        try
        {
            ShowSingleEntryVoucherDialog = true;
            ShowSingleEntrySpinner = true;
            Voucher = new();
            PaymentType = default;
            TransactionType = default;
            CashOrBankId = 0;
            AccountId = 0;

            // The sub-ledger list is fetched with 0 as its first argument. If the fetch fails the
            // button text and enabled state are not set here.
            SubLedgers = await VoucherClient.GetSubLedgerListAsync(0, (int)ScomsConfig.VOfficeId).ConfigureAwait(false);
            SingleEntryVoucherPrimaryBtnText = "Create";
            DisableSingleEntryVoucherPrimaryBtn = false;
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
            ShowSingleEntrySpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }
    private async Task SubmitSingleEntryVoucherAsync(bool status)
    {
        // A false status is a cancel: the dialog closes and nothing is saved.
        if (!status)
        {
            ShowSingleEntryVoucherDialog = false;
        }
        else
        {
            try
            {
                DisableSingleEntryVoucherPrimaryBtn = true;
                SingleEntryVoucherPrimaryBtnText = "Creating...";
                Voucher.CUserId = (short)AuthResponse?.EmployeeInfo?.StaffId;
                Voucher.CDate = DateTime.UtcNow;
                Voucher.AUserId = (short)OfficeDetail?.ApprovedBy;
                Voucher.MUserId = (short)AuthResponse?.EmployeeInfo?.StaffId;
                Voucher.MDate = DateTime.UtcNow;
                Voucher.FYearId = FiscalYearId;
                Voucher.OfficeId = ScomsConfig.VOfficeId;
                Voucher.SaveDate = DateTime.Now.ToNepaliDate().ToString();
                // Expenses become Payment vouchers and any other transaction type becomes a
                // Journal, and the ledger sides below follow that choice.
                Voucher.VType = TransactionType == VoucherTransactionType.Expenses ? VoucherTypes.Payment : VoucherTypes.Journal;
                Voucher.Ledgers = new()
                {
                    new LedgerDto
                    {
                        // An expense (cash or cheque) debits the chosen account and credits
                        // CashOrBankId. Income (cash or cheque) debits CashOrBankId and
                        // credits the chosen account. For example, cash income of 1,000 gives Dr
                        // cash 1,000 and Cr account 1,000.
                        AccountId = Voucher.VType == VoucherTypes.Payment ? AccountId : CashOrBankId,
                        Particulars = string.Empty,
                        OfficeId = (int)ScomsConfig.VOfficeId,
                        DrAmount = Voucher.Amount,
                        CrAmount = 0
                    },
                    new LedgerDto
                    {
                        AccountId =  Voucher.VType == VoucherTypes.Payment ? CashOrBankId : AccountId,
                        Particulars = string.Empty,
                        OfficeId = (int)ScomsConfig.VOfficeId,
                        DrAmount = 0,
                        CrAmount = Voucher.Amount
                    }
                };
                // Sorting by credit amount puts the debit line (credit 0) ahead of the credit line
                // whenever the amount is positive; for example 1,000 gives Dr then Cr.
                Voucher.Ledgers = Voucher.Ledgers.OrderBy(x => x.CrAmount).ToList();
                // The amount in words is built from the amount's string form.
                Voucher.InWord = StringHelper.NepaliAmountToWords(Voucher.Amount.ToString());
                var response = await VoucherClient.SubmitVoucherSaveAsync(Voucher).ConfigureAwait(false);
                // On a failed save the error is logged with tenant, user and staff ids and shown
                // to the user. The dialog stays open, so the entries can be corrected and sent
                // again.
                if (!response.IsSuccess)
                {
                    await ApplicationInsights.TrackException(new Exception($"[TenantId: {AuthResponse?.TenantOfficesProfile?.OrgnId} UserId: {AuthResponse?.UserId}] StaffId: {AuthResponse?.EmployeeInfo?.StaffId}]" + response.Message)).ConfigureAwait(false);
                    ToastService.ShowError(response.Message);
                    return;
                }
                ShowSingleEntryVoucherDialog = false;
                await ApplicationInsights.TrackTrace($"[TenantId: {AuthResponse?.TenantOfficesProfile?.OrgnId} UserId: {AuthResponse?.UserId} StaffId: {AuthResponse?.EmployeeInfo?.StaffId}]] Single Entry Voucher Saved Successfully").ConfigureAwait(false);
                ToastService.ShowSuccess("Voucher saved successfully.");
                ShowPdfSpinner = true;
                // After a successful save a PDF is generated for the new voucher by its returned
                // id, and then the list is refetched so the new row appears.
                await PdfGenerationService.GenerateVoucherPdfAsync(response.Id).ConfigureAwait(false);
                ShowPdfSpinner = false;
                await GetVouchersListAsync().ConfigureAwait(false);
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
                // Puts the button back to "Create" on success and on failure alike, so it is never
                // left disabled after an attempt.
                DisableSingleEntryVoucherPrimaryBtn = false;
                SingleEntryVoucherPrimaryBtnText = "Create";
                ShowPdfSpinner = false;
            }
        }
    }

    private bool DisableSingleEntryVoucher()
    {
        // The Create button stays disabled until an account, a positive amount, a cash or bank
        // side and a narration are present, no save or load is running, and both type selections
        // are non-negative.
        return AccountId <= 0 ||
                Voucher?.Amount <= 0 ||
                CashOrBankId <= 0 ||
                DisableSingleEntryVoucherPrimaryBtn ||
                ShowSingleEntrySpinner ||
                string.IsNullOrWhiteSpace(Voucher?.Narration) ||
                (int)PaymentType < 0 ||
                (int)TransactionType < 0;
    }

    private async Task OnPaymentTypeChangedAsync(VoucherPaymentType paymentType)
    {
        try
        {
            ShowBankSpinner = true;
            PaymentType = paymentType;
            // A cheque clears CashOrBankId so a bank must be chosen from the fetched list. Any
            // other payment type uses the configured cash account directly.
            if (PaymentType is VoucherPaymentType.Cheque)
            {
                Banks = await BankClient.GetBankInfoesAsync((int)ScomsConfig.OfficeId).ConfigureAwait(false);
                CashOrBankId = 0;
            }
            else
            {
                CashOrBankId = ScomsConfig.CashAcId;
            }
            // Changing the payment type clears the account, amount and narration, because the
            // entries depend on which cash or bank side applies.
            AccountId = 0;
            Voucher.Amount = 0;
            Voucher.Narration = string.Empty;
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
            ShowBankSpinner = false;
        }
    }
    /// <summary>
    /// Changing the transaction type clears the payment type and every entry below it, because the
    /// debit and credit sides swap between expense and income.
    /// </summary>
    private void OnTransactionTypeChanged(VoucherTransactionType transactionType)
    {
        TransactionType = transactionType;
        PaymentType = default;
        CashOrBankId = 0;
        AccountId = 0;
        Voucher.Amount = 0;
        Voucher.Narration = string.Empty;
    }
    /// <summary>
    /// The chosen bank becomes the cash or bank side of the voucher, and the dependent entries are
    /// cleared as with the other selectors.
    /// </summary>
    private void OnBankChanged(int bankId)
    {
        CashOrBankId = bankId;
        AccountId = 0;
        Voucher.Amount = 0;
        Voucher.Narration = string.Empty;
    }
    /// <summary>
    /// Refetches whatever the status is, since documents may have been added before the dialog
    /// closed.
    /// </summary>
    private async Task CloseVoucherDocumentsDialogAsync(bool status)
    {
        ShowDocumentUploadDialog = false;
        await GetVouchersListAsync().ConfigureAwait(false);
    }
}
