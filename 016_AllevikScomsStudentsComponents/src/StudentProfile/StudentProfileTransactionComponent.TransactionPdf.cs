/*
 * Builds a PDF for a student transaction (invoice, receipt or one of their reversals) and shows it
 * to the user. ViewPdfAsync loads the transaction's details from the server, fills each student's
 * amount-in-words text, and falls back to the office's default template when the transaction has
 * none. A JavaScript function renders the document and returns a URL. That URL is either
 * downloaded through PdfDownloadAsync or opened in the previewer, with RemovePdfIframe as the
 * close callback. ShowPdfSpinner stays raised for the whole run and is cleared in the finally
 * block on every exit.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Allevik.Scoms.Students.Components.StudentProfile;

public partial class StudentProfileTransactionComponent : ComponentBase
{
    #region Wait for Pdff Download

    public async Task ViewPdfAsync(int masterId, string? transactionRef, int classId)
    {
        try
        {
            ShowPdfSpinner = true;

            // Any value matching none of the first three names, null included, is treated as
            // ReceiptReverse. For example, "Invoice" maps to Invoice, while "Refund" maps to
            // ReceiptReverse.
            var refType = transactionRef == IntimationType.Invoice.ToString() ? IntimationType.Invoice :
                transactionRef == IntimationType.Receipt.ToString() ? IntimationType.Receipt :
                transactionRef == IntimationType.InvoiceReverse.ToString() ? IntimationType.InvoiceReverse :
                IntimationType.ReceiptReverse;

            // masterId is passed as both of the first two arguments, and showDetails false
            // requests the summary form.
            DtoForIntimationInfo? transactionDetails = await TransactionClient.GetTransactionDetailsAsync(masterId, masterId, refType, showDetails: false, classId: classId, ScomsConfig.OfficeId).ConfigureAwait(false);
            // This check covers a null result, null StudentInfos and an empty list alike. The
            // early return still runs finally, so the spinner is cleared.
            if (transactionDetails?.StudentInfos?.Any() != true)
            {
                ToastService.ShowError("Transaction details not found");
                return;
            }

            // The device check is made once, up front, so each branch below can choose between
            // downloading and previewing.
            var isMobile = await JsRuntime.InvokeAsync<bool>("isMobileDevice").ConfigureAwait(false);
            // The download path is taken only on mobile devices when server storage is enabled.
            if (transactionRef == IntimationType.Receipt.ToString())
            {
                foreach (var item in transactionDetails.StudentInfos)
                {
                    // If IntimationMaster or Balance is missing, this conversion throws, and the
                    // general catch below shows the exception message as a toast.
                    item.InWords = StringHelper.AmountToWords((long)item?.IntimationMaster?.Balance!);
                }

                // The office default receipt template is loaded only when the transaction has no
                // template of its own. The replacement keeps just the two template parts.
                if (transactionDetails?.TransactionTemplate is null)
                {
                    TransactionTemplate? defaultReceiptTemplate = await TemplateClient.GetDefaultTemplateAsync(OfficeId, TemplateType.Receipt).ConfigureAwait(false);
                    transactionDetails.TransactionTemplate = new TransactionTemplate
                    {
                        TemplateMaster = defaultReceiptTemplate?.TemplateMaster,
                        ReceiptTemplate = defaultReceiptTemplate?.ReceiptTemplate,
                    };
                    // If the default has no TemplateMaster either, the document cannot be
                    // rendered, so the user is told and the method stops.
                    if (transactionDetails?.TransactionTemplate?.TemplateMaster is null)
                    {
                        ToastService.ShowError("Invoice template is missing, please design the invoice template first, or contact with service provider.");
                        return;
                    }
                }

                // The same JavaScript renderer serves every branch. It receives the students, both
                // template parts, an empty organization object and the server-storage flag.
                var pdfUrl = await JsRuntime.InvokeAsync<string>("generateInvoicePdf", transactionDetails?.StudentInfos, transactionDetails?.TransactionTemplate?.TemplateMaster, transactionDetails?.TransactionTemplate?.ReceiptTemplate, new OrganizationInfoDto(), ScomsConfig.UseServerStorageInMobileForExport);
                if (isMobile && ScomsConfig.UseServerStorageInMobileForExport)
                    await PdfDownloadAsync(pdfUrl!).ConfigureAwait(false);
                else
                    Previewer.OpenPreviewer(pdfUrl!, "Invoice", () => RemovePdfIframe(pdfUrl));
            }
            else
            if (transactionRef == IntimationType.InvoiceReverse.ToString())
            {
                // Unlike the receipt branch, this one looks up no default template, so a
                // transaction without a template is rendered with null template parts.
                foreach (var item in transactionDetails.StudentInfos)
                {
                    item.InWords = StringHelper.AmountToWords((long)item?.IntimationMaster?.Balance!);
                }

                var pdfUrl = await JsRuntime.InvokeAsync<string>("generateInvoicePdf", transactionDetails?.StudentInfos, transactionDetails?.TransactionTemplate?.TemplateMaster, transactionDetails?.TransactionTemplate?.ReceiptTemplate, new OrganizationInfoDto(), ScomsConfig.UseServerStorageInMobileForExport);
                if (isMobile && ScomsConfig.UseServerStorageInMobileForExport)
                    await PdfDownloadAsync(pdfUrl!).ConfigureAwait(false);
                else
                    Previewer.OpenPreviewer(pdfUrl!, "Invoice Reverse", () => RemovePdfIframe(pdfUrl));
            }
            else
            {
                // This branch serves both Invoice and ReceiptReverse. Only the first student's
                // words are set, and they come from TenderAmount rather than Balance.
                var studentInfo = transactionDetails.StudentInfos.FirstOrDefault();
                // FirstOrDefault cannot return null here, because the earlier check ensures at
                // least one student exists.
                studentInfo.InWords = StringHelper.AmountToWords((long)transactionDetails.StudentInfos.FirstOrDefault()!.IntimationMaster!.TenderAmount!);
                if (transactionDetails?.TransactionTemplate is null)
                {
                    // The fallback here is the office default Invoice template, applied the same
                    // way as the receipt fallback above.
                    TransactionTemplate? defaultInvoiceTemplate = await TemplateClient.GetDefaultTemplateAsync(OfficeId, TemplateType.Invoice).ConfigureAwait(false);
                    transactionDetails.TransactionTemplate = new TransactionTemplate
                    {
                        TemplateMaster = defaultInvoiceTemplate?.TemplateMaster,
                        ReceiptTemplate = defaultInvoiceTemplate?.ReceiptTemplate,
                    };
                    if (transactionDetails?.TransactionTemplate?.TemplateMaster is null)
                    {
                        ToastService.ShowError("Receipt template is missing, please design the receipt template first, or contact with service provider.");
                        return;
                    }
                }

                var pdfUrl = await JsRuntime.InvokeAsync<string>("generateInvoicePdf", transactionDetails?.StudentInfos, transactionDetails?.TransactionTemplate?.TemplateMaster, transactionDetails?.TransactionTemplate?.ReceiptTemplate, new OrganizationInfoDto(), ScomsConfig.UseServerStorageInMobileForExport);
                if (isMobile && ScomsConfig.UseServerStorageInMobileForExport)
                    await PdfDownloadAsync(pdfUrl!).ConfigureAwait(false);
                else
                    Previewer.OpenPreviewer(pdfUrl!, "Receipt", () => RemovePdfIframe(pdfUrl));
            }
        }
        catch (HttpRequestException ex)
        {
            // Network failures from the server calls go to the shared HTTP handler, which reports
            // them through the toast service.
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            // Any other failure, including a JavaScript interop error, is shown only as its
            // message text.
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowPdfSpinner = false;
        }
    }
    #endregion
}
