/*
 * Builds and submits miscellaneous bills or payments for a student and previews the resulting
 * receipt. AddItemToInvoice appends one invoice line per income type from the form fields.
 * OnMiscBillPayment copies component state onto TransactionProcessing: student, class, office,
 * year, user and the invoice lines, plus the receive account and amounts when it is a payment. It
 * then sends the request through the billing client, refreshes the transaction list and loads the
 * new entry's details. DisplayBillPaymentSuccessDialog adds the amount in words, falls back to the
 * office's default receipt template, and renders HTML through a JavaScript function into the
 * previewer.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using NepDate;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared;
using CYRODEX.Shared.Dtos;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;

namespace Allevik.Scoms.Students.Components.StudentProfile
{
    public partial class StudentProfileTransactionComponent : ComponentBase
    {

        async Task AddItemToInvoice()
        {
            // Both amount and income type must be positive; otherwise only the amount is cleared,
            // and the selected type, discount and month stay as they were.
            if (InvoiceAmount > 0 && IncomeTypeId > 0)
            {
                DtoForIncomeType? dtoForIncomeType = IncomeTypes.FirstOrDefault(x => x.IncomeTypeId == IncomeTypeId);
                // InvoiceDetail.Id stores the income type id, so each income type can appear only
                // once. A second add opens the already-exists dialog and leaves the list
                // unchanged.
                var invoiceEntity = InvoiceDetails.FirstOrDefault(x => x.Id == IncomeTypeId);

                if (invoiceEntity is not null)
                {
                    IncomeTypeAlreadyExistsDialog = true;
                    return;
                }

                InvoiceDetails.Add(new InvoiceDetail()
                {
                    Id = IncomeTypeId,
                    AccountHead = dtoForIncomeType?.AccountName,
                    Amount = InvoiceAmount,
                    Discount = DiscountForInvoiceUpdate,
                    MonthId = SelectedMonthForInvoiceUpdate?.MonthID ?? 0,
                    MonthName = SelectedMonthForInvoiceUpdate?.MonthName ?? string.Empty,
                });
                // Clears the entry fields so the next line starts blank.
                IncomeTypeId = 0;
                InvoiceAmount = 0M;
                DiscountForInvoiceUpdate = 0M;
                SelectedMonthForInvoiceUpdate = null;
                // The list has just gained an item, so this evaluates to false and enables the
                // submit button.
                DisableMiscBillSubmitBtn = InvoiceDetails?.Any() == false;
                // Moves focus back to the income type dropdown so the next line can be entered
                // straight away.
                await IncomeTypeDropdown.FocusAsync().ConfigureAwait(false);

            }
            else
            {
                InvoiceAmount = 0M;
            }


        }

        public async Task DisplayBillPaymentSuccessDialog(FeePaymentResponse feePaymentResponse)
        {
            // Only the first student info gets the amount in words, and only when its master
            // record carries a tender amount.
            var studentInfo = feePaymentResponse.IntimationInfo?.StudentInfos?.FirstOrDefault();

            var tenderAmount = feePaymentResponse.IntimationInfo?.StudentInfos?.FirstOrDefault()?.IntimationMaster?.TenderAmount;

            // The cast to long drops any fraction before conversion, so 1250.75 is spelled out as
            // 1250.
            if (tenderAmount is not null)
                studentInfo.InWords = StringHelper.AmountToWords((long)tenderAmount);


            // A response without a template gets the office's default receipt template attached.
            // If that one also has no TemplateMaster, an error toast is shown and no preview
            // opens.
            if (feePaymentResponse?.IntimationInfo?.TransactionTemplate is null)
            {
                var transaction = await TemplateClient.GetDefaultTemplateAsync(OfficeId, TemplateType.Receipt).ConfigureAwait(false);
                feePaymentResponse.IntimationInfo.TransactionTemplate = new()
                {
                    TemplateMaster = transaction?.TemplateMaster,
                    ReceiptTemplate = transaction?.ReceiptTemplate
                };

                if (feePaymentResponse?.IntimationInfo?.TransactionTemplate?.TemplateMaster is null)
                {
                    ToastService.ShowError("Receipt template is missing, please design the receipt template first, or contact with service provider.");
                    return;
                }
            }



            // The JavaScript function generateInvoicePdf takes the student infos and both template
            // parts and returns an HTML string. The previewer then shows it under the title
            // "Receipt" with an empty close callback.
            var htmlContent = await JsRuntime.InvokeAsync<string>(
                "generateInvoicePdf",
                feePaymentResponse?.IntimationInfo?.StudentInfos,
                feePaymentResponse?.IntimationInfo?.TransactionTemplate?.TemplateMaster,
                feePaymentResponse?.IntimationInfo?.TransactionTemplate?.ReceiptTemplate
            );


            Previewer.OpenPreviewer(htmlContent, "Receipt", () =>
            {
            });
        }

        /// <summary>
        /// A false status means the dialog was cancelled: it is hidden and the bound close
        /// callback, if any, is invoked. A true status validates and submits the request.
        /// </summary>
        public async Task OnMiscBillPayment(bool status)
        {
            try
            {

                if (!status)
                {
                    ShowMiscBillDialog = false;

                    if(OnBillDialogClose.HasDelegate)  await OnBillDialogClose.InvokeAsync().ConfigureAwait(false);
                    return;
                }

                //validate remarks
                if (string.IsNullOrEmpty(TransactionProcessing.Remarks))
                {
                    ToastService.ShowError("Remarks is required");
                    return;
                }

                // The button is disabled and relabelled while saving. The finally block restores
                // it on every exit, including validation returns, the cancel path and failures.
                DisableMiscBillSubmitBtn = true;
                MiscBillSubmitBtnText = "Saving...";

                //set studentId etc
                TransactionProcessing.StudentId = StudentId;
                TransactionProcessing.ClassId = (int)ClassId;
                TransactionProcessing.OfficeId = OfficeId;
                TransactionProcessing.YearId = YearId;
                TransactionProcessing.VOfficeId = (short)OfficeDetails?.vOfficeID!;
                TransactionProcessing.IOfficeId = (short)OfficeDetails?.IOfficeID!;
                TransactionProcessing.UserId = (short)AuthResponse?.EmployeeInfo?.StaffId!;
                TransactionProcessing.InvoiceDetails = InvoiceDetails;
                TransactionProcessing.MonthName = "";

                // Only a payment needs a receive account, account amount and tender amount. A
                // plain misc bill skips this block.
                if (IsMiscBillPayment)
                {
                    //validate payment account
                    if (SelectedFeeReceiveAccount is null || SelectedFeeReceiveAccount?.Id <= 0)
                    {
                        ToastService.ShowError("Please select an account");
                        return;
                    }

                    //set payment account
                    TransactionProcessing.PaymentAccounts = new List<DtoForPaymentAccount>
                {
                    new DtoForPaymentAccount
                    {
                         AccountId = SelectedFeeReceiveAccount.Id,
                         Amount = FeeReceiveAmount
                    }
                };

                    TransactionProcessing.TenderAmount = TotalPaidAmount;

                    // The amount is checked after PaymentAccounts is built, so a rejected zero
                    // amount leaves that list on TransactionProcessing until the next attempt
                    // overwrites it.
                    if (FeeReceiveAmount <= 0)
                    {
                        ToastService.ShowError("Invalid amount");
                        return;
                    }

                }

                // The default date is the current Nepali date. A stored entryDate replaces it only
                // when the tenant allows back-date entry.
                TransactionProcessing.DateTime = NepaliDate.Now.ToString();
                //get entry date
                var entryDate = await LocalStorageService.GetItemAsync<string>("entryDate").ConfigureAwait(false);
                if (!string.IsNullOrWhiteSpace(entryDate))
                {
                    var clientTenantInfo = await AuthService.GetTenantInfoAsync(AuthResponse?.OrgnId.ToString()!).ConfigureAwait(false);
                    if (clientTenantInfo.EnableBackDateEntry)
                        TransactionProcessing.DateTime = entryDate;
                }


                var response = await BillingClient.MiscInvoiceAsync(TransactionProcessing).ConfigureAwait(false);


                if (response.IsSuccess)
                {
                    ToastService.ShowSuccess("Misc bill transaction successfull");

                    // The list is refreshed first, so the new receipt or bill is in it when its
                    // details are looked up below.
                    await RefreshTransactionAsync().ConfigureAwait(false);

                    //showing success dialog
                    if (IsMiscBillPayment)
                    {
                        // A payment looks up its receipt id with the code "P", and a bill looks up
                        // its invoice id with "B".
                        await TransactionDetailsAsync(response.ReceiptId!, "P", ClassId).ConfigureAwait(false);

                    }
                    else
                    {
                        await TransactionDetailsAsync(response.InvoiceId!, "B", ClassId).ConfigureAwait(false);

                    }

                    ShowMiscBillDialog = false;

                    // The callback is wrapped in InvokeAsync so it runs on the component's
                    // dispatcher, because the earlier ConfigureAwait(false) awaits may have left
                    // that context.
                    if(OnBillDialogClose.HasDelegate) await InvokeAsync(() => OnBillDialogClose.InvokeAsync()).ConfigureAwait(false);
                }
                else
                {
                    // A failed response shows the server's message and keeps the dialog open so
                    // the user can correct the input.
                    ToastService.ShowError(response.Message!);
                }
            }
            catch (HttpRequestException httpRequestException)
            {
                // HTTP failures go to the shared handler; any other exception shows its own
                // message as a toast.
                HandleException.HttpRequestException(httpRequestException, ToastService);
            }
            catch (Exception exception)
            {
                ToastService.ShowError(exception.Message);
            }
            finally
            {
                DisableMiscBillSubmitBtn = false;
                MiscBillSubmitBtnText = "Save";
            }
        }
    }
}
