/*
 * Submits the fee-receive dialog along one of two paths. When IsFeeReceiveEdit is set, it sends an
 * update of an existing receipt to BillingClient. Otherwise it fills the shared
 * TransactionProcessing object, optionally splits the tendered amount over unpaid months, picks
 * the entry date, and posts the payment to FeePaymentClient. On success it prints the receipt and
 * refreshes the transaction. Both paths share the validation at the top and the button-state reset
 * in the finally block.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using NepDate;
using Allevik.Scoms.Shared.Helper;

namespace Allevik.Scoms.Students.Components.StudentProfile
{
    public partial class StudentProfileTransactionComponent : ComponentBase
    {
        /// <summary>
        /// Handle Fee Receive
        /// </summary>
        public async Task HandleFeeReceiveAsync(bool status)
        {
            try
            {
                // A false status means the dialog was cancelled, so it is closed and the parent is
                // notified without any validation or saving.
                if (!status)
                {
                    ShowFeeRecieveDialog = false;

                    if (OnBillDialogClose.HasDelegate) await OnBillDialogClose.InvokeAsync().ConfigureAwait(false);

                    return;
                }
                else if (string.IsNullOrEmpty(TransactionProcessing.Remarks))
                {
                    // Validation failures return early, but they still pass through the finally
                    // block, which resets the button.
                    ToastService.ShowError("Remarks is required");
                    return;
                }
                else if (SelectedFeeReceiveAccount == null || SelectedFeeReceiveAccount.Id <= 0)
                {
                    ToastService.ShowError("Payment account is required");
                    return;
                }

                // show update operation in progress
                DisableFeeReceiveSubmitBtn = true;
                // The button stays disabled during every await below. The finally block re-enables
                // it on each exit path, including returns and exceptions.
                FeeReceiveSubmitBtnText = "Saving...";


                // check if it is fee receive update, then handle it
                if (IsFeeReceiveEdit)
                {
                    // create fee receive update request
                    DtoForFeeReceivedUpdate updateFeeReceived = new()
                    {
                        MasterId = MasterId,
                        UserId = (int)AuthResponse?.EmployeeInfo?.StaffId,
                        Discount = FeeReceiveDiscountAmount,
                        Amount = FeeReceiveAmount,
                        Remarks = TransactionProcessing?.Remarks,
                        AccountId = SelectedFeeReceiveAccount?.Id ?? 0,
                        TenantId = AuthResponse?.OrgnId.ToString(),
                        MonthName = TransactionProcessing?.MonthName ?? string.Empty
                    };


                    // call Billing client to update fee received
                    var feeReceivedUpdateResponse = await BillingClient.UpdateFeeReceivedAsync(updateFeeReceived).ConfigureAwait(false);

                    // check if fee receive update is failed
                    if (!feeReceivedUpdateResponse.IsSuccess)
                    {
                        // On a failed update the dialog stays open so the user can retry.
                        ToastService.ShowError(feeReceivedUpdateResponse.Message);
                        return;
                    }
                    // show success message
                    ToastService.ShowSuccess("Fee payment updated successfully");

                    // refresh transaction
                    await RefreshTransactionAsync().ConfigureAwait(false);

                    // close fee receive dialog
                    ShowFeeRecieveDialog = false;
                    // The edit path ends here, so it neither prints a receipt nor invokes
                    // OnBillDialogClose, unlike the new-payment path.
                    return;
                }

                // assign input value from UI to dto object
                TransactionProcessing.StudentId = StudentId;
                TransactionProcessing.ClassId = (int)ClassId;
                TransactionProcessing.OfficeId = OfficeId;
                TransactionProcessing.YearId = YearId;
                TransactionProcessing.TenderAmount = TotalPaidAmount;
                TransactionProcessing.VOfficeId = (short)OfficeDetails?.vOfficeID;
                TransactionProcessing.IOfficeId = (short)OfficeDetails?.IOfficeID;
                TransactionProcessing.UserId = (short)AuthResponse?.EmployeeInfo?.StaffId;
                // A fresh list drops invoice details from an earlier submit. It stays empty unless
                // the rebate distribution below fills it.
                TransactionProcessing.InvoiceDetails = new List<InvoiceDetail>();
                TransactionProcessing.TenantId = (AuthResponse?.OrgnId).ToString();

                // set the payment account
                TransactionProcessing.PaymentAccounts.Clear();
                // After Clear, exactly one payment account entry carries the whole amount and
                // discount for this submit.
                TransactionProcessing.PaymentAccounts.Add(new DtoForPaymentAccount
                {
                    AccountId = SelectedFeeReceiveAccount?.Id ?? 0,
                    Amount = FeeReceiveAmount,
                    DiscountAmount = FeeReceiveDiscountAmount
                });

                // distribute the paid amount over the unpaid months
                if (EnableRebeatInFeePayment)
                {
                    var unPaidAccounts = PaymentInitialization?.PaymentCalculation?.UnPaidAccounts;
                    // The amount to spread starts from TenderAmount, which was just set from
                    // TotalPaidAmount.
                    decimal remainingAmount = TransactionProcessing.TenderAmount;

                    // A null unpaid list is treated as empty, so no invoice details are added.
                    foreach (var unPaidAccount in unPaidAccounts ?? new List<DtoForUnPaidAccount>())
                    {
                        // Months are filled in list order. The first month whose balance covers
                        // what is left gets the remainder, and the walk stops. For example, with
                        // 2500 tendered and balances 1000, 1000 and 1000, the first two months get
                        // 1000 each and the third gets 500.
                        if (remainingAmount <= unPaidAccount.Balance)
                        {
                            InvoiceDetail partialInvoiceDetail = new()
                            {
                                MonthId = (short)unPaidAccount.MonthId,
                                Amount = remainingAmount,
                                DetailId = unPaidAccount.DetailId
                            };
                            TransactionProcessing.InvoiceDetails.Add(partialInvoiceDetail);
                            break;
                        }

                        // This month's balance is smaller than what is left, so it is paid in full
                        // and the walk moves on. If the tender exceeds all balances, every month
                        // is paid in full and the surplus gets no invoice detail.
                        InvoiceDetail fullInvoiceDetail = new()
                        {
                            MonthId = (short)unPaidAccount.MonthId,
                            Amount = unPaidAccount.Balance,
                            DetailId = unPaidAccount.DetailId
                        };
                        TransactionProcessing.InvoiceDetails.Add(fullInvoiceDetail);

                        remainingAmount -= unPaidAccount.Balance;

                        if (remainingAmount <= 0) break;
                    }
                }

                // use the entry date when back date entry is enabled
                string entryDate = await LocalStorageService.GetItemAsync<string>("entryDate").ConfigureAwait(false);

                // The current Nepali date is the default. It is replaced only by a stored entry
                // date that the tenant allows.
                TransactionProcessing.DateTime = NepaliDate.Now.ToString();

                if (!string.IsNullOrWhiteSpace(entryDate))
                {
                    // The tenant settings are fetched only when a stored entry date exists, which
                    // saves a call in the common case.
                    var tenantInfo = await AuthService.GetTenantInfoAsync(AuthResponse?.OrgnId.ToString()).ConfigureAwait(false);

                    if (tenantInfo.EnableBackDateEntry)
                    {
                        TransactionProcessing.DateTime = entryDate;
                    }
                }


                // call Scoms client to process fee payment
                var feePaymentResponse = await FeePaymentClient.FeePaymentProcessAsync(TransactionProcessing).ConfigureAwait(false);

                // check if fee payment is successful
                if (!feePaymentResponse.IsSuccess)
                {
                    // A failed payment leaves the dialog open and skips printing and refreshing.
                    ToastService.ShowError(feePaymentResponse.Message);
                    return;
                }

                // show success message
                ToastService.ShowSuccess("Fee payment successful");

                // print fee receipt
                await PrintFeeReceiptAsync(feePaymentResponse).ConfigureAwait(false);

                // refresh transaction
                await RefreshTransactionAsync().ConfigureAwait(false);

                // close fee receive dialog
                ShowFeeRecieveDialog = false;

                // close fee receive dialog
                if (OnBillDialogClose.HasDelegate) await InvokeAsync(() => OnBillDialogClose.InvokeAsync()).ConfigureAwait(false);
            }
            catch (HttpRequestException httpRequestException)
            {
                // HTTP failures go to the shared helper, which reports them through ToastService.
                // Any other exception shows its message directly.
                Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(httpRequestException, ToastService);
            }
            catch (Exception exception)
            {
                ToastService.ShowError(exception.Message);
            }
            finally
            {
                // reset the fee receive submit button
                DisableFeeReceiveSubmitBtn = false;
                // This runs after success, early returns and caught exceptions alike, so the
                // button never stays stuck on "Saving...".
                FeeReceiveSubmitBtnText = "Save";
            }
        }
    }
}
