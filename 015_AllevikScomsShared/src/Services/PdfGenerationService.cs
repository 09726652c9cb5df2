/*
 * Builds printable PDFs for vouchers, sales and return invoices, proforma invoices, entrance admit
 * cards and student intimations, and shows each one in a previewer. Each document method loads its
 * record through an API client and shapes it into a print DTO. It then finds a default print
 * template for the office and passes the data and the template to a named browser-side JavaScript
 * function, which returns a URL for the previewer. Admit cards skip the template step and send the
 * given forms with organization details taken from local storage. Every public method reports
 * failures as toasts rather than throwing, and each method that loads a record toasts and returns
 * early when the record, its detail rows or the template is missing. When an intimation preview
 * closes, a reprint update is sent for each student in it.
 */
using Blazored.LocalStorage;
using Microsoft.JSInterop;
using NepDate;
using NepDate.Extensions;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.StudentEntrance;
using CYRODEX.Shared.ScomsInventory;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Pos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;

namespace Allevik.Scoms.Shared.Services
{
    /// <summary>
    /// Service responsible for generating PDF documents and managing print operations
    /// </summary>
    public class PdfGenerationService : IPdfGenerationService
    {
        /// <summary>
        /// The template client supplies the default print template for every document except admit
        /// cards, which send no template to their JavaScript function.
        /// </summary>
        private readonly ITemplateDesignClient _templateClient;
        private readonly IVoucherClient _voucherClient;
        private readonly IJSRuntime _jsRuntime;
        private readonly IToastService _toastService;
        private readonly ISalesClient _salesClient;
        private readonly IPerformaClient _performaClient;
        private readonly ITransactionClient _transactionClient;
        /// <summary>
        /// Local storage is read under the key "orgnInfo" for the signed-in employee and
        /// organization profile; a missing entry gives null, so the dependent fields such as
        /// PrintedBy or the admit card header values become null instead of failing.
        /// </summary>
        private readonly ILocalStorageService _localStorageService;
        /// <summary>
        /// The previewer receives the URL that each JavaScript PDF function returns, plus a title
        /// and an optional callback that runs when the preview is closed.
        /// </summary>
        private readonly IPreviewer _previewer;
        
        /// <summary>
        /// Stores the injected clients and services as they are given; no null checks are made
        /// here, so a missing dependency fails only when a method first uses it.
        /// </summary>
        public PdfGenerationService(
            ITemplateDesignClient templateClient,
            IVoucherClient voucherClient,
            IJSRuntime jsRuntime,
            IToastService toastService,
            ISalesClient salesClient,
            IPerformaClient performaClient,
            ITransactionClient transactionClient,
            ILocalStorageService localStorageService,
            IPreviewer previewer)
        {
            _templateClient = templateClient;
            _voucherClient = voucherClient;
            _jsRuntime = jsRuntime;
            _toastService = toastService;
            _salesClient = salesClient;
            _performaClient = performaClient;
            _transactionClient = transactionClient;
            _localStorageService = localStorageService;
            _previewer = previewer;
        }

        /// <summary>
        /// Generates PDF for vouchers
        /// </summary>
        public async Task GenerateVoucherPdfAsync(int masterId)
        {
            // Any exception in the steps below ends in a toast, so callers never see this method
            // throw.
            try
            {
                // The voucher is looked up with the configured VOfficeId, while the template
                // further down uses OfficeId.
                var result = await _voucherClient.GetVoucherByIdAsync(masterId, (int)ScomsConfig.VOfficeId).ConfigureAwait(false);
                
                // If the lookup returns null, the casts of Vno, Amount and VType to non-nullable
                // types throw InvalidOperationException, which the general catch shows as a toast;
                // the other fields simply become null.
                var voucher = new VoucherPdfDto()
                {
                    Vno = (int)result?.Vno!,
                    SaveDate = result?.SaveDate,
                    Amount = (float)result?.Amount!,
                    VType = (VoucherTypes)result?.VType!,
                    Narration = result?.Narration,
                    InWords = result?.InWord,
                    Encloser = result?.Encloser,
                    CStaffName = result?.CreatedBy?.DisplayName,
                    CPositionName = result?.CreatedBy?.PositionName,
                    AStaffName = result?.ApprovedBy?.DisplayName,
                    APositionName = result?.ApprovedBy?.PositionName,
                    Ledgers = result?.Ledgers
                };

                // Get templates
                var templateResult = await _templateClient.GetDefaultTemplateAsync(ScomsConfig.OfficeId, CYRODEX.Shared.Enum.TemplateType.Voucher, "").ConfigureAwait(false);
                // Vouchers always use the caller's own OfficeId and an empty tenant id, so unlike
                // invoices they never switch to the Allevik template.
                TransactionTemplate? transactionTemplate = templateResult;

                // The lifted comparison is false when ReceiptTemplate is null, so this stops only
                // on a null template or a non-null empty receipt list.
                if (transactionTemplate == null || transactionTemplate?.ReceiptTemplate?.Count <= 0)
                {
                    _toastService.ShowError("Voucher template is missing, please design the voucher template first, or contact with service provider.", true);
                    return;
                }

                // Generate PDF
                string url = await _jsRuntime.InvokeAsync<string>("generateVoucherPdf", voucher, transactionTemplate.TemplateMaster, transactionTemplate.ReceiptTemplate);
                _previewer.OpenPreviewer(url, "Voucher");
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, _toastService);
            }
            catch (JSException ex)
            {
                // JavaScript failures show a fixed message; the exception text is not shown to the
                // user.
                _toastService.ShowError("Error occurred while generating pdf", true);
            }
            catch (Exception ex)
            {
                _toastService.ShowError(ex.Message, true);
            }
        }

        /// <summary>
        /// requestTenantId is used both to load the sale and to pick whose template prints it;
        /// onCloseCallback is handed on to the previewer unchanged.
        /// </summary>
        public async Task GenerateSalesInvoicePdfAsync(int masterId, string requestTenantId = "", IPreviewer.OnCloseCallback? onCloseCallback = null)
        {
            try
            {
                // A blank tenant id is passed through as is to the sales lookup.
                var result = await _salesClient.GetSalesAsync(masterId, requestTenantId).ConfigureAwait(false);
                var sales = result;

                if (sales == null)
                {
                    _toastService.ShowError("Sales not found", true);
                    return;
                }

                // A null SalesDetails makes the lifted comparison false, so only a non-null empty
                // list stops here.
                if (sales.SalesDetails?.Count <= 0)
                {
                    _toastService.ShowError("Sales details not found", true);
                    return;
                }

                // The stored organization info supplies the name printed as PrintedBy.
                var orgnInfo = await _localStorageService.GetItemAsync<DtosForOrgnAuthResponse?>("orgnInfo").ConfigureAwait(false);

                // Builds the "Invoice" copy. SaveDate is parsed as a Nepali date and converted to
                // its Gregorian date for InvoiceDateAd; a date that does not parse throws and ends
                // in the general catch. When Ref is the Return name, amounts keep their stored
                // sign; for any other Ref they print as absolute values, so a stored SubTotal of
                // -1500 prints as 1500. PrintedDateTime uses the local clock, while PrintDateBsAd
                // shows the current UTC date in both calendars.
                var salesInvoice = new PrintSalesDto()
                {
                    InvoiceDate = sales.SaveDate,
                    InvoiceDateAd = NepaliDate.Parse(sales.SaveDate).EnglishDate.ToString(),
                    InvoiceType = "Invoice",
                    InvoiceNo = sales.RefNo,
                    CustomerName = sales.AccountName,
                    CustomerAddress = sales.CustomerAddress,
                    CustomerPanNo = sales.CustomerPanNo,
                    Remarks = sales.Remarks,
                    InWords = sales.Ref == RefType.Return.ToString() ? AmountHelper.NepaliAmountToWords(sales.NetAmount.ToString()) : AmountHelper.NepaliAmountToWords(Math.Abs(sales.NetAmount).ToString()),
                    SubTotal = sales.Ref == RefType.Return.ToString() ? sales.SubTotal : Math.Abs(sales.SubTotal),
                    Discount = sales.Ref == RefType.Return.ToString() ? sales.Discount : Math.Abs(sales.Discount),
                    TaxableAmount = sales.Ref == RefType.Return.ToString() ? sales.TaxableAmount : Math.Abs(sales.TaxableAmount),
                    NonTaxableAmount = sales.Ref == RefType.Return.ToString() ? sales.NonTaxableAmount : Math.Abs(sales.NonTaxableAmount),
                    TaxAmount = sales.Ref == RefType.Return.ToString() ? sales.Tax : Math.Abs(sales.Tax),
                    GrandTotal = sales.Ref == RefType.Return.ToString() ? sales.NetAmount : Math.Abs(sales.NetAmount),
                    PCount = sales.PCount,
                    PrintedBy = orgnInfo?.EmployeeInfo?.DisplayName,
                    PrintedDateTime = $"{NepaliDate.Now} {DateTime.Now:hh:mm:ss tt}",
                    PrintDateBsAd = $"{DateTime.UtcNow.ToNepaliDate().ToString()} B.S. ({DateTime.UtcNow:yyyy/MM/dd} A.D. )",
                    Details = sales.SalesDetails
                };

                // Builds a "Tax Invoice" copy with the same values; it is printed only for
                // returns, as the list further down shows.
                var printSales = new PrintSalesDto()
                {
                    InvoiceDate = sales.SaveDate,
                    InvoiceDateAd = NepaliDate.Parse(sales.SaveDate).EnglishDate.ToString(),
                    InvoiceType = "Tax Invoice",
                    InvoiceNo = sales.RefNo,
                    CustomerName = sales.AccountName,
                    CustomerAddress = sales.CustomerAddress,
                    CustomerPanNo = sales.CustomerPanNo,
                    Remarks = sales.Remarks,
                    InWords = sales.Ref == RefType.Return.ToString() ? AmountHelper.NepaliAmountToWords(sales.NetAmount.ToString()) : AmountHelper.NepaliAmountToWords(Math.Abs(sales.NetAmount).ToString()),
                    SubTotal = sales.Ref == RefType.Return.ToString() ? sales.SubTotal : Math.Abs(sales.SubTotal),
                    Discount = sales.Ref == RefType.Return.ToString() ? sales.Discount : Math.Abs(sales.Discount),
                    TaxableAmount = sales.Ref == RefType.Return.ToString() ? sales.TaxableAmount : Math.Abs(sales.TaxableAmount),
                    NonTaxableAmount = sales.Ref == RefType.Return.ToString() ? sales.NonTaxableAmount : Math.Abs(sales.NonTaxableAmount),
                    TaxAmount = sales.Ref == RefType.Return.ToString() ? sales.Tax : Math.Abs(sales.Tax),
                    GrandTotal = sales.Ref == RefType.Return.ToString() ? sales.NetAmount : Math.Abs(sales.NetAmount),
                    PCount = sales.PCount,
                    PrintedBy = orgnInfo?.EmployeeInfo?.DisplayName,
                    PrintedDateTime = $"{NepaliDate.Now} {DateTime.Now:hh:mm:ss tt}",
                    PrintDateBsAd = $"{DateTime.UtcNow.ToNepaliDate().ToString()} B.S. ({DateTime.UtcNow:yyyy/MM/dd} A.D. )",
                    Details = sales.SalesDetails
                };

                // SN is the one-based position that IndexOf finds, so the first detail row gets 1
                // and the third gets 3. Each line amount, quantity and rate follows the same sign
                // rule as the totals: unchanged for returns, absolute for any other Ref.
                salesInvoice?.Details?.ForEach(x =>
                {
                    x.SN = salesInvoice.Details.IndexOf(x) + 1;
                    x.Discount = sales.Ref == RefType.Return.ToString() ? x.Discount : Math.Abs(x.Discount);
                    x.Tax = sales.Ref == RefType.Return.ToString() ? x.Tax : Math.Abs(x.Tax);
                    x.NetAmount = sales.Ref == RefType.Return.ToString() ? x.NetAmount : Math.Abs(x.NetAmount);
                    x.SubTotal = sales.Ref == RefType.Return.ToString() ? x.SubTotal : Math.Abs(x.SubTotal);
                    x.Quantity = sales.Ref == RefType.Return.ToString() ? x.Quantity : Math.Abs(x.Quantity);
                    x.Rate = sales.Ref == RefType.Return.ToString() ? x.Rate : Math.Abs(x.Rate);
                });

                // Rows here take their SN from their positions in salesInvoice.Details and go
                // through the same sign rule as the rows above.
                printSales?.Details?.ForEach(x =>
                {
                    x.SN = salesInvoice.Details.IndexOf(x) + 1;
                    x.Discount = sales.Ref == RefType.Return.ToString() ? x.Discount : Math.Abs(x.Discount);
                    x.Tax = sales.Ref == RefType.Return.ToString() ? x.Tax : Math.Abs(x.Tax);
                    x.NetAmount = sales.Ref == RefType.Return.ToString() ? x.NetAmount : Math.Abs(x.NetAmount);
                    x.SubTotal = sales.Ref == RefType.Return.ToString() ? x.SubTotal : Math.Abs(x.SubTotal);
                    x.Quantity = sales.Ref == RefType.Return.ToString() ? x.Quantity : Math.Abs(x.Quantity);
                    x.Rate = sales.Ref == RefType.Return.ToString() ? x.Rate : Math.Abs(x.Rate);
                });
                
                // This picks whose template prints the document. A tenant id equal to
                // ScomsConfig.AllevikTenantId uses AllevikOfficeId. Any other valid tenant id, a
                // blank value or a value that does not parse uses the caller's own OfficeId.
                int officeId = 0;

                #region <----- Changed as on 11/19/2024 requestTenantId is Used for differentiating Allevik Template from Organizational Template ----->
                if (!String.IsNullOrWhiteSpace(requestTenantId) && Guid.TryParse(requestTenantId, out var TenantId))
                {
                    // Guid.Parse throws FormatException if ScomsConfig.AllevikTenantId is not a
                    // valid Guid. The general catch reports that as a toast.
                    officeId = TenantId == Guid.Parse(ScomsConfig.AllevikTenantId) ? ScomsConfig.AllevikOfficeId : ScomsConfig.OfficeId;
                }
                else
                {
                    officeId = ScomsConfig.OfficeId;
                }
                #endregion

                // Return sales print with the BillReturn template; every other Ref uses the Bill
                // template.
                var type = sales.Ref == RefType.Return.ToString() ? CYRODEX.Shared.Enum.TemplateType.BillReturn : CYRODEX.Shared.Enum.TemplateType.Bill;
                // The office id chosen above is narrowed to short for the template lookup, and the
                // tenant id goes with it so the service can tell whose template to return.
                var templateResult = await _templateClient.GetDefaultTemplateAsync((short)officeId, type, requestTenantId).ConfigureAwait(false);
                TransactionTemplate? transactionTemplate = templateResult;

                if (transactionTemplate == null || transactionTemplate?.ReceiptTemplate?.Count <= 0)
                {
                    _toastService.ShowError("Invoice template is missing, please design the invoice template first, or contact with service provider.", true);
                    return;
                }

                // The JavaScript renderer takes a list, so a single sale can produce more than one
                // printed copy.
                var printableInvoice = new List<PrintSalesDto>();

                // For a return the list holds two entries, the "Tax Invoice" copy first and then
                // the "Invoice" copy; any other sale gives a list of one.
                if (sales.Ref == RefType.Return.ToString())
                {
                    printableInvoice.Add(printSales);
                }

                printableInvoice.Add(salesInvoice);

                // The list and both template parts go to the shared sales invoice renderer, which
                // proforma invoices use as well.
                string url = await _jsRuntime.InvokeAsync<string>("generateSalesInvoicePdf", printableInvoice, transactionTemplate?.TemplateMaster, transactionTemplate?.ReceiptTemplate);
                // The close callback from the caller runs when the user closes this preview.
                _previewer.OpenPreviewer(url, "Invoice", onCloseCallback);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, _toastService);
            }
            catch (JSException ex)
            {
                // Unlike the voucher method, this catch shows the JavaScript exception text
                // itself.
                _toastService.ShowError(ex.Message, true);
            }
            catch (Exception ex)
            {
                _toastService.ShowError(ex.Message, true);
            }
        }

        /// <summary>
        /// Generates Performa Invoice PDF
        /// </summary>

        public async Task GeneratePerformaInvoicePdfAsync(int masterId, string requestTenantId = "", IPreviewer.OnCloseCallback? onCloseCallback = null)
        {
            try
            {
                // The proforma record is loaded with the same tenant id that later selects the
                // template.
                var result = await _performaClient.GetPerformaAsync(masterId, requestTenantId).ConfigureAwait(false);
                var performa = result;

                if (performa == null)
                {
                    _toastService.ShowError("Performa not found", true);
                    return;
                }

                // As with sales, a null detail list passes this check and only an empty one
                // returns.
                if (performa.PerformaDetails?.Count <= 0)
                {
                    _toastService.ShowError("Performa details not found", true);
                    return;
                }

                var orgnInfo = await _localStorageService.GetItemAsync<DtosForOrgnAuthResponse?>("orgnInfo").ConfigureAwait(false);

                // Proforma amounts are copied as stored, with no sign handling, and the amount in
                // words comes from NetAmount as it is. The document type text is "Invoice", while
                // the preview title further down reads "Proforma".
                var performaInvoice = new PrintPerformaDto()
                {
                    InvoiceDate = performa.SaveDate,
                    InvoiceDateAd = NepaliDate.Parse(performa.SaveDate).EnglishDate.ToString(),
                    InvoiceType = "Invoice",
                    InvoiceNo = performa.RefNo,
                    CustomerName = performa.AccountName,
                    CustomerAddress = performa.CustomerAddress,
                    CustomerPanNo = performa.CustomerPanNo,
                    Remarks = performa.Remarks,
                    InWords = AmountHelper.NepaliAmountToWords(performa.NetAmount.ToString()),
                    SubTotal = performa.SubTotal,
                    Discount = performa.Discount,
                    TaxableAmount = performa.TaxableAmount,
                    NonTaxableAmount = performa.NonTaxableAmount,
                    TaxAmount = performa.Tax,
                    GrandTotal = performa.NetAmount,
                    PrintedBy = orgnInfo?.EmployeeInfo?.DisplayName,
                    PrintedDateTime = $"{NepaliDate.Now} {DateTime.Now:hh:mm:ss tt}",
                    PrintDateBsAd = $"{DateTime.UtcNow.ToNepaliDate().ToString()} B.S. ({DateTime.UtcNow:yyyy/MM/dd} A.D. )",
                    Details = performa.PerformaDetails
                };

                // Gives each detail row a one-based SN from its position; Details must be non-null
                // here, or the call throws and the general catch reports it.
                performaInvoice.Details.ForEach(x =>
                {
                    x.SN = performaInvoice.Details.IndexOf(x) + 1;
                });

                int officeId = 0;

                #region <----- Changed as on 11/19/2024 requestTenantId is Used for differentiating Allevik Template from Organizational Template ----->
                // This is the same office rule as for sales invoices: the Allevik tenant id
                // selects AllevikOfficeId and anything else selects the caller's own OfficeId.
                if (!String.IsNullOrWhiteSpace(requestTenantId) && Guid.TryParse(requestTenantId, out var TenantId))
                {
                    officeId = TenantId == Guid.Parse(ScomsConfig.AllevikTenantId) ? ScomsConfig.AllevikOfficeId : ScomsConfig.OfficeId;
                }
                else
                {
                    officeId = ScomsConfig.OfficeId;
                }
                #endregion

                // Proforma invoices always use the Performa template type, whatever the office.
                var type = CYRODEX.Shared.Enum.TemplateType.Performa;
                var templateResult = await _templateClient.GetDefaultTemplateAsync((short)officeId, type, requestTenantId).ConfigureAwait(false);
                TransactionTemplate? transactionTemplate = templateResult;

                if (transactionTemplate == null || transactionTemplate?.ReceiptTemplate?.Count <= 0)
                {
                    _toastService.ShowError("Performa template is missing, please design the performa template first, or contact with service provider.", true);
                    return;
                }

                // The single proforma is wrapped in a list so that the sales invoice renderer can
                // print it unchanged.
                var printableInvoice = new List<PrintPerformaDto>() { performaInvoice };
                
                // Calls the same JavaScript function as sales invoices, passing proforma DTOs
                // instead of sales DTOs.
                string url = await _jsRuntime.InvokeAsync<string>("generateSalesInvoicePdf", printableInvoice, transactionTemplate?.TemplateMaster, transactionTemplate?.ReceiptTemplate);
                // The preview is titled "Proforma", and the caller's callback runs when it closes.
                _previewer.OpenPreviewer(url, "Proforma", onCloseCallback);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, _toastService);
            }
            catch (JSException ex)
            {
                _toastService.ShowError("Error occurred while generating pdf", true);
            }
            catch (Exception ex)
            {
                _toastService.ShowError(ex.Message, true);
            }
        }

        /// <summary>
        /// Generates PDF for entrance admit cards
        /// </summary>
        public async Task GenerateEntranceAdmitCardPdfAsync(List<DtoForStudentEntranceForm> studentEntranceForms, string examDate, string reportingTime, string examTime, string examCenter, string year)
        {
            try
            {
                // Organization info may be null; the name, address and logo then go to JavaScript
                // as nulls.
                var orgnInfo = await _localStorageService.GetItemAsync<DtosForOrgnAuthResponse?>("orgnInfo").ConfigureAwait(false);

                // The forms and exam details go straight to JavaScript in the order that function
                // expects; no template is looked up and no check is made for an empty list of
                // forms.
                string url = await _jsRuntime.InvokeAsync<string>("entranceAdmitCardPdf", studentEntranceForms, orgnInfo?.TenantOfficesProfile?.OrgnName, orgnInfo?.TenantOfficesProfile?.Address, orgnInfo?.TenantOfficesProfile?.LogoUrl, examDate, reportingTime, examTime, examCenter, year).ConfigureAwait(false);
                // There is no HttpRequestException handler here because this method makes no API
                // client calls of its own.
                _previewer.OpenPreviewer(url, "Entrance Admit Card");
            }
            catch (JSException ex)
            {
                _toastService.ShowError("Error occurred while generating pdf", true);
            }
            catch (Exception ex)
            {
                _toastService.ShowError(ex.Message, true);
            }
        }

        /// <summary>
        /// Generates PDF for intimations
        /// </summary>
        public async Task GenerateIntimationPdfAsync(int fromMasterId, int toMasterId, IntimationType intimationType, int classId, short officeId, Action? onPdfDownload = null)
        {
            try
            {
                #region <----- Get Transaction Details ----->
                // A single call loads the student infos, and a template if one is set, for the
                // master ids from fromMasterId to toMasterId, filtered by intimation type, class
                // and office.
                var transactionDetails = await _transactionClient.GetTransactionDetailsAsync(fromMasterId, toMasterId, intimationType, false, classId, officeId).ConfigureAwait(false);

                // This returns only when StudentInfos exists and is empty; a null response or a
                // null list compares as null, not false, and carries on.
                if (transactionDetails?.StudentInfos?.Any() == false)
                {
                    _toastService.ShowError("Transaction details not found");
                    return;
                }
                #endregion
                
                #region <----- Get Active Template ----->
                // The default template is fetched only when the transaction details did not come
                // with one.
                if (transactionDetails?.TransactionTemplate is null)
                {
                    // Fees map to the Fee template, Fine to Fine, Bus to BusFee, and any other
                    // intimation type to the general Intimation template.
                    var transactionTemplate = await _templateClient.GetDefaultTemplateAsync(
                                    officeId: officeId,
                                    templateType: intimationType switch
                                    {
                                        IntimationType.Fees => CYRODEX.Shared.Enum.TemplateType.Fee,
                                        IntimationType.Fine => CYRODEX.Shared.Enum.TemplateType.Fine,
                                        IntimationType.Bus => CYRODEX.Shared.Enum.TemplateType.BusFee,
                                        _ => CYRODEX.Shared.Enum.TemplateType.Intimation
                                    }).ConfigureAwait(false);

                    // If transactionDetails is null, this line throws NullReferenceException and the
                    // general catch shows its message. A missing template leaves both parts null,
                    // which the check below reports.
                    transactionDetails.TransactionTemplate = new TransactionTemplate
                    {
                        TemplateMaster = transactionTemplate?.TemplateMaster,
                        ReceiptTemplate = transactionTemplate?.ReceiptTemplate
                    };
                }

                // Both template parts are needed; a missing master or an empty receipt list toasts
                // with the intimation type's name and stops.
                if (transactionDetails?.TransactionTemplate?.TemplateMaster is null || transactionDetails?.TransactionTemplate?.ReceiptTemplate.Count <= 0)
                {
                    _toastService.ShowError($"{intimationType.ToString()} template is missing, please design the {intimationType.ToString()} template first, or contact with service provider.", true);
                    return;
                }
                #endregion

                #region <----- Generate PDF ----->
                // Fees and Bus intimations print the outstanding Balance in words; any other type
                // prints the TenderAmount.
                if (intimationType is IntimationType.Fees or IntimationType.Bus)
                {
                    foreach (var studentInfo in transactionDetails?.StudentInfos ?? new List<DtoForIntimationStudentInfo>())
                    {
                        // The cast to long drops any fraction before the amount is put into words,
                        // so a balance of 1250.75 is worded as 1250; a null balance makes the cast
                        // throw, and the general catch reports it.
                        studentInfo.InWords = Helper.StringHelper.AmountToWords((long)studentInfo?.IntimationMaster?.Balance!);
                    }

                    // The renderer gets every student's info, both template parts, an empty
                    // OrganizationInfoDto and the setting for using server storage on mobile when
                    // exporting.
                    string url = await _jsRuntime.InvokeAsync<string>("generateInvoicePdf", transactionDetails?.StudentInfos, transactionDetails?.TransactionTemplate?.TemplateMaster, transactionDetails?.TransactionTemplate?.ReceiptTemplate, new OrganizationInfoDto(), ScomsConfig.UseServerStorageInMobileForExport);
                    
                    // On a mobile device with server storage turned on, the preview is skipped and
                    // onPdfDownload runs instead; the returned URL is not used in that case.
                    if (ScomsConfig.IsMobileDevice && ScomsConfig.UseServerStorageInMobileForExport)
                    {
                        onPdfDownload?.Invoke();
                        return;
                    }
                    
                    // Closing the preview records a reprint for every student in the batch through
                    // RePrintIntimationAsync, using the details loaded above.
                    _previewer.OpenPreviewer(url, intimationType.ToString(), async () =>
                    {
                        await RePrintIntimationAsync(transactionDetails, intimationType);
                    });
                }
                else
                {
                    // For this type, each student's IntimationMaster is used without a null check,
                    // so a missing master throws, and the general catch shows its message.
                    foreach (var studentInfo in transactionDetails?.StudentInfos ?? new List<DtoForIntimationStudentInfo>())
                    {
                        // TenderAmount is cut to a whole number before it is put into words, in
                        // the same way as Balance above.
                        studentInfo.InWords = Helper.StringHelper.AmountToWords((long)studentInfo.IntimationMaster.TenderAmount);
                    }

                    string url = await _jsRuntime.InvokeAsync<string>("generateInvoicePdf", transactionDetails?.StudentInfos, transactionDetails?.TransactionTemplate?.TemplateMaster, transactionDetails?.TransactionTemplate?.ReceiptTemplate, new OrganizationInfoDto(), ScomsConfig.UseServerStorageInMobileForExport);
                    
                    if (ScomsConfig.IsMobileDevice && ScomsConfig.UseServerStorageInMobileForExport)
                    {
                        onPdfDownload?.Invoke();
                        return;
                    }
                    
                    // Same close behaviour as the Fees and Bus branch: closing the preview sends
                    // the reprint updates.
                    _previewer.OpenPreviewer(url, intimationType.ToString(), async () =>
                    {
                        await RePrintIntimationAsync(transactionDetails, intimationType);
                    });
                }
                #endregion
            }
            catch (JSException ex)
            {
                // The toasts in this method pass only the message, while the other methods also
                // pass true.
                _toastService.ShowError("Error occurred while generating pdf");
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, _toastService);
            }
            catch (Exception ex)
            {
                _toastService.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Private method to handle RePrint operations
        /// </summary>
        private async Task RePrintIntimationAsync(DtoForIntimationInfo intimationInfo, IntimationType intimationType)
        {
            try
            {
                // The current staff id comes from stored organization info; when it is missing,
                // both user ids in each update are 0.
                var orgnInfo = await _localStorageService.GetItemAsync<DtosForOrgnAuthResponse?>("orgnInfo").ConfigureAwait(false);

                #region <----- Update RePrint ----->
                // One update is built for each student in the printed batch; a null StudentInfos
                // list throws and ends in the general catch.
                foreach (var studentInfo in intimationInfo.StudentInfos)
                {
                    // UserId and PUserId both hold the printing staff id, and the timestamp is the
                    // current UTC time in default string form. A null PCount makes its cast throw,
                    // which stops the loop, while updates already started keep running.
                    var rePrintUpdate = new DtoForRePrintUpdate
                    {
                        MasterId = studentInfo.IntimationMaster.MasterId,
                        StudentId = studentInfo.StudentId,
                        UserId = orgnInfo?.EmployeeInfo?.StaffId ?? 0,
                        PUserId = orgnInfo?.EmployeeInfo?.StaffId ?? 0,
                        DateTime = DateTime.UtcNow.ToString(),
                        PCount = (short)studentInfo?.IntimationMaster?.PCount!,
                        IntimationType = intimationType
                    };

                    // Each update is started without being awaited, so the method returns before
                    // the updates finish, and their failures never reach the catch blocks below.
                    _ = Task.Run(async () =>
                    {
                        await _transactionClient.UpdateTransactionRePrintAsync(rePrintUpdate).ConfigureAwait(false);
                    });
                }
                #endregion
            }
            catch (HttpRequestException ex)
            {
                // Only errors raised while the updates are being built and started reach these
                // handlers.
                HandleException.HttpRequestException(ex, _toastService);
            }
            catch (Exception ex)
            {
                _toastService.ShowError(ex.Message);
            }
        }
    }
} 
