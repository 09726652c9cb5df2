/*
 * Prepares the dialogs for editing a tuition-fee receipt, editing a miscellaneous invoice, and
 * reversing an invoice. Each edit method first raises the OnBillDialogOpen callback, then sets the
 * dialog flags and button text. It then loads the invoice's transaction details by master id and
 * pre-fills shared component state such as amounts, remarks, invoice lines and payment accounts.
 * The reverse method either clears the detail selection for a whole-invoice reversal or loads the
 * invoice lines so single lines can be picked. HTTP failures go to HandleException and other
 * exceptions show their message as a toast, and each finally block turns its spinner off.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Shared;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.Library;
using CYRODEX.UI.Components.Interface;
using NepDate;
using Allevik.Scoms.Shared.Helper;
using System.Net.Http;
using System.Runtime.ExceptionServices;

namespace Allevik.Scoms.Students.Components.StudentProfile
{
    public partial class StudentProfileTransactionComponent : ComponentBase
    {

        /// <summary>
        /// Opens the tuition-fee receipt dialog in edit mode for masterId and fills it from the
        /// stored payment so the user sees the current amounts and account.
        /// </summary>
        private async Task FeeReceiveForTt(int masterId, int classId)
        {
            try
            {
                if (OnBillDialogOpen.HasDelegate)
                {
                    await OnBillDialogOpen.InvokeAsync().ConfigureAwait(false);
                }


                MasterId = masterId;
                IsFeeReceiveEdit = true;
                ShowFeeRecieveDialog = true;
                DisableFeeReceiveSubmitBtn = false;
                FeeReceiveSubmitBtnText = @"Save";
                FeeReceiveSpinner = true;

                // The master id is passed for both id arguments, so the result holds the single
                // invoice being edited.
                var transactionDetails = await TransactionClient.GetTransactionDetailsAsync(masterId, masterId, IntimationType.TutionFee, true, classId, 0).ConfigureAwait(false);

                // Only an empty StudentInfos list stops here, and the finally block still clears
                // the spinner. When StudentInfos is null the comparison is not true, so the method
                // goes on, and the .Value reads below throw InvalidOperationException, which the
                // general catch shows as a toast.
                if (transactionDetails?.StudentInfos?.Any() == false)
                {
                    ToastService.ShowError("Transaction details not found");
                    return;
                }
                TotalPaidAmount = (transactionDetails?.StudentInfos?.FirstOrDefault()?.IntimationMaster?.CrAmount).Value;
                // Due amount rebuilds the invoice's gross total from the stored split: balance
                // plus paid plus discount. For example, balance 200, paid 700 and discount 100
                // give 1000, and the net amount before any edit is that less the discount, 900.
                DueAmount = (transactionDetails?.StudentInfos?.FirstOrDefault()?.IntimationMaster?.Balance).Value + TotalPaidAmount + (transactionDetails?.StudentInfos?.FirstOrDefault()?.IntimationMaster?.Discount).Value;
                // Taking the discount back off leaves balance plus paid, which is 900 in the
                // example above.
                NetAmount = DueAmount - (transactionDetails?.StudentInfos?.FirstOrDefault()?.IntimationMaster?.Discount).Value;
                // Return, advance and tender start at zero so the edit begins with no overpayment
                // split carried over.
                ReturnAmount = decimal.Zero;
                AdvanceAmount = decimal.Zero;
                TenderAmount = decimal.Zero;
                FeeReceiveDiscountAmount = (transactionDetails?.StudentInfos?.FirstOrDefault()?.IntimationMaster?.Discount).Value;
                // The receive amount starts at the amount already credited, the same value as
                // TotalPaidAmount.
                FeeReceiveAmount = (transactionDetails?.StudentInfos?.FirstOrDefault()?.IntimationMaster?.CrAmount).Value;
                // Only Remarks is overwritten, so the rest of the existing TransactionProcessing
                // object is kept.
                TransactionProcessing.Remarks = transactionDetails?.StudentInfos?.FirstOrDefault()?.IntimationMaster?.Remarks;
                PaymentAccounts = new List<DtoForPaymentAccount>();
                AdvanceAmountConfirmationDialogUsed = false;
                AdvanceAmountConfirm = false;
                ShowReturnAmountTextBox = false;
                ShowAdvanceAmountTextBox = false;
                // The account list has to load before the next line, because the selection is
                // looked up in it.
                await LoadFeeReceivedAccounts().ConfigureAwait(false);
                // Picks the account whose Id equals the invoice's current account head. If none
                // matches, the selection is null.
                SelectedFeeReceiveAccount = FeeReceivedAccounts?.FirstOrDefault(_ => _.Id == transactionDetails?.StudentInfos?.FirstOrDefault()?.IntimationMaster?.CurrentAccHead);
            }
            catch (HttpRequestException httpRequestException)
            {
                HandleException.HttpRequestException(httpRequestException, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                FeeReceiveSpinner = false;
            }
        }

        /// <summary>
        /// Opens the miscellaneous invoice edit dialog and rebuilds its editable line list from the
        /// stored invoice.
        /// </summary>
        private async Task FeeReceiveForMisc(int masterId, int classId)
        {
            try
            {
                if (OnBillDialogOpen.HasDelegate)
                {
                    await OnBillDialogOpen.InvokeAsync().ConfigureAwait(false);
                }

                MasterId = masterId;
                ShowMiscInvoiceEditDialog = true;
                DisableMiscBillSubmitBtn = false;
                MiscBillSubmitBtnText = @"Save";
                MiscBillSpinner = true;
                DiscountForInvoiceUpdate = decimal.Zero;
                SelectedMonthForInvoiceUpdate = default;

                TransactionDetailsForInvoice = await TransactionClient.GetTransactionDetailsAsync(masterId, masterId, IntimationType.MonthlyFee, true, classId, 0).ConfigureAwait(false);

                if (TransactionDetailsForInvoice?.StudentInfos?.Any() == false)
                {
                    ToastService.ShowError("Transaction details not found");
                    return;
                }

                // Unlike the tuition path, this replaces TransactionProcessing with a new object
                // that carries only the stored remarks.
                TransactionProcessing = new DtoForTransactionProcessing
                {
                    Remarks = TransactionDetailsForInvoice?.StudentInfos?.FirstOrDefault()?.IntimationMaster?.Remarks,
                };
                DisableIndividualBillPrimaryBtn = true;
                UpCommingBilledMonthsForGrid = new List<DtoForUpCommingBilledMonth>();
                InvoiceDetails = new List<InvoiceDetail>();
                // If Details is null, the foreach throws, the general catch shows the error, and
                // InvoiceDetails stays empty.
                foreach (var detail in TransactionDetailsForInvoice?.StudentInfos?.FirstOrDefault()?.IntimationMaster?.Details)
                {
                    // Each stored line becomes an editable row. Id takes the income type id, cast
                    // to int, and Amount takes the line's debit amount.
                    InvoiceDetails.Add(new InvoiceDetail
                    {
                        Id = (int)(detail?.IncomeTypeId).Value,
                        AccountHead = detail?.AccountName,
                        MonthId = (detail?.MonthId).Value,
                        Amount = (detail?.DrAmount).Value,
                        Discount = (detail?.Discount).Value,
                        DetailId = (detail?.DetailId).Value,
                        MonthName = detail?.MonthName
                    });
                }

                PaymentAccounts = new List<DtoForPaymentAccount>();
                IncomeTypes = await IncomeTypeClient.GetIncomeTypesAsync().ConfigureAwait(false);
                // These fields are reset so that values from an earlier invoice do not show in the
                // new-line inputs.
                FeeReceiveAmount = decimal.Zero;
                InvoiceAmount = decimal.Zero;
                IncomeTypeId = 0;
            }
            catch (HttpRequestException httpRequestException)
            {
                HandleException.HttpRequestException(httpRequestException, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                MiscBillSpinner = false;
                // The re-render is sent through InvokeAsync because ConfigureAwait(false) can let
                // this code resume away from the renderer's context.
                await InvokeAsync(() => StateHasChanged()).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Handles the choice between reversing the whole invoice and reversing chosen lines.
        /// InvoiceReverse and ClassIdForInvoiceReverse must already be set.
        /// </summary>
        private async Task FeeReverseForTt(bool entireInvoice)
        {
            ReverseEntireInvoice = entireInvoice;

            try
            {
                // A whole-invoice reversal needs no line choice, so the loaded lines and the
                // chosen detail ids are cleared and nothing is fetched.
                if (ReverseEntireInvoice)
                {
                    IntimationDetailsForReverse?.Clear();
                    InvoiceReverse?.DetailIds?.Clear();
                    return;
                }

                ShowReverseSpinner = true;
                var transactionDetails = await TransactionClient.GetTransactionDetailsAsync(InvoiceReverse.MasterId, InvoiceReverse.MasterId, IntimationType.MonthlyFee, true, ClassIdForInvoiceReverse, 0).ConfigureAwait(false);

                // The lines are stored for the user to pick from. This is null when the response
                // has no student info.
                IntimationDetailsForReverse = transactionDetails?.StudentInfos?.FirstOrDefault()?.IntimationMaster?.Details;
            }
            catch (HttpRequestException httpRequestException)
            {
                HandleException.HttpRequestException(httpRequestException, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowReverseSpinner = false;
            }
        }
    }
}
