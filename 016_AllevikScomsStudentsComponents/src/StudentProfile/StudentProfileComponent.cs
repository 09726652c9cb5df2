/*
 * Builds and shows a student payment receipt. PrintReceipt writes the tender amount in words onto
 * the first student entry, and uses the office's default student-receipt template when the
 * response has none. It then passes the students and the template to a JavaScript function whose
 * returned PDF URL opens in the previewer.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Allevik.Scoms.Shared.Helper;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared;
using CYRODEX.Shared.Enum;
using Microsoft.JSInterop;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.General;
using Blazored.LocalStorage;
using Allevik.Scoms.Shared.Interface;
#nullable disable
namespace Allevik.Scoms.Students.Components.StudentProfile
{
    public partial class StudentProfileComponent : ComponentBase, IAsyncDisposable
    {
        public ValueTask DisposeAsync() => ValueTask.CompletedTask;

        async Task PrintReceipt(CYRODEX.Shared.Dtos.Response.Response response)
        {
            // Only the first student entry gets the amount in words; an empty or absent list
            // leaves every entry unchanged.
            var firstStudentInfo = response?.IntimationInfo?.StudentInfos?.FirstOrDefault();
            // Runs only when a tender amount is present; the long cast drops any fraction, so
            // 1250.75 is worded as 1250.
            if (firstStudentInfo?.IntimationMaster?.TenderAmount is { } tenderAmount)
                firstStudentInfo.InWords = Allevik.Scoms.Shared.Helper.StringHelper.AmountToWords((long)tenderAmount);
            if (response?.IntimationInfo?.TransactionTemplate == null)
            {
                var defaultTemplate = await TemplateClient.GetDefaultTemplateAsync(OfficeId, TemplateType.StudentReceipt, "").ConfigureAwait(false);
                response.IntimationInfo.TransactionTemplate =new TransactionTemplate()
                {
                    TemplateMaster =defaultTemplate?.TemplateMaster, 
                    ReceiptTemplate = defaultTemplate?.ReceiptTemplate
                };
                // A fetched default with no template master or an empty receipt layout shows an
                // error and ends the method before any PDF is generated.
                if (response?.IntimationInfo?.TransactionTemplate?.TemplateMaster is null || response?.IntimationInfo?.TransactionTemplate?.ReceiptTemplate?.Any()==false)
                {
                    ToastService.ShowError("Receipt template is missing, please design the receipt template first, or contact with service provider.");
                    return;
                }
                defaultTemplate = null;
            }
            // All student entries are passed, not just the first, and the returned string is used
            // as the preview URL.
            var pdfUrl = await JSRuntime.InvokeAsync<string>("generateInvoicePdf", response?.IntimationInfo?.StudentInfos,response?.IntimationInfo?.TransactionTemplate?.TemplateMaster, response?.IntimationInfo?.TransactionTemplate?.ReceiptTemplate);
            Previewer.OpenPreviewer(pdfUrl, "Receipt", async () =>
            {

            });
        }
    }
}
