/*
 * Runs the fee actions of a student's transaction view: saving per-account setup, opening and
 * filling the fee-receive dialog, recalculating discount, net, return and advance amounts as an
 * amount is typed, submitting the payment, deleting transactions, and loading bill or receipt
 * details for preview and PDF upload. These methods share component fields such as
 * TransactionProcessing, DueAmount, NetAmount, TenderAmount, TotalPaidAmount and the
 * advance-permission flags, which one method sets and a later one reads. ShowFeePaymentDialogAsync
 * must therefore run before the calculation and submit handlers. Typed input flows from
 * OnFeeReceiveAmountInput to FeeReceiveCalculation to GenerateRemarks, and the answer to the
 * advance prompt recalculates the same totals. Server errors are shown as toasts.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Allevik.Scoms.Students.Components.StudentProfile;

public partial class StudentProfileTransactionComponent : ComponentBase
{
    #region Account Setup

    /// <summary>
    /// Passing false closes the dialog without saving. Passing true validates the rows, stamps each
    /// one with the current office, year and student, and sends the whole list in one call. The
    /// finally block restores the button text and enabled state on every path, including the early
    /// return after validation.
    /// </summary>
    private async Task HandleAccountSetupSubmitAsync(bool status)
    {
        try
        {
            if (!status)
            {
                ShowAccountSetupDialog = false;
            }
            else
            {
                AcSetupPrimaryBtnText = "Saving...";
                DisableAcSetupPrimaryBtn = true;

                // Any row with a positive Discount and blank Remarks stops the save before any row
                // is stamped or sent.
                if (StudentAccountSetupList.Any(x => x.Discount > decimal.Zero && string.IsNullOrWhiteSpace(x.Remarks)))
                {
                    ToastService.ShowError("Remarks is required for discount amount");

                    return;
                }

                // Assign values to all entries
                StudentAccountSetupList.ForEach(x =>
                {
                    x.OfficeId = OfficeId;
                    x.AyearId = YearId;
                    x.StudentId = StudentId;
                });

                // The dialog closes only when the save succeeds, so the user keeps their edits
                // after an error.
                var response = await BillingClient.SubmitAccountSetupAsync(StudentAccountSetupList)
                    .ConfigureAwait(false);
                if (response.IsSuccess)
                {
                    ToastService.ShowSuccess("Account setup updated successfully");
                    ShowAccountSetupDialog = false;
                }
                else
                {
                    ToastService.ShowError(response.Message);
                }
            }
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, null);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            AcSetupPrimaryBtnText = "Save";
            DisableAcSetupPrimaryBtn = false;
        }
    }

    #endregion

    #region Fee Receive

    /// <summary>
    /// Loads the bill with this master id into TransactionProcessing, then opens the shared fee
    /// dialog. ShowFeePaymentDialogAsync then sets IsFeeReceiveEdit to false and overwrites the
    /// loaded PaidBy and Remarks through PayerChangedForFeeReceive and GenerateRemarks.
    /// </summary>
    private async Task ShowFeePaymentDialogForEditAsync(int masterId, int classId)
    {
        TransactionProcessing = await TransactionClient.GetStudentTransactionDetailsAsync(
                OfficeId,
                masterId,
                IntimationType.Bill,
                classId,
                false,
                null)
            .ConfigureAwait(false);
        await ShowFeePaymentDialogAsync();
    }

    /// <summary>
    /// Calculate net amount to be paid based on due and discount
    /// </summary>
    /// <returns>Task</returns>
    private async Task ShowFeePaymentDialogAsync()
    {
        try
        {
            // The parent callback goes through InvokeAsync because ConfigureAwait(false) can
            // resume the code outside the renderer's synchronization context.
            if (OnBillDialogOpen.HasDelegate) await InvokeAsync(() => OnBillDialogOpen.InvokeAsync()).ConfigureAwait(false);

            IsFeeReceiveEdit = false;

            ShowFeeRecieveDialog = true;
            DisableFeeReceiveSubmitBtn = false;
            FeeReceiveSubmitBtnText = "Save";
            FeeReceiveSpinner = true;

            // The due amount comes from one of two sources. In rebate mode, one server
            // initialization returns the parent profile, the accounts, the dues and the rebate.
            // Otherwise, the accounts and the parent profile are fetched in parallel, dues come
            // from BalanceAmount, and the discount starts at zero.
            if (EnableRebeatInFeePayment)
            {
                PaymentInitialization = await FeePaymentClient.InitializePaymentAsync(StudentId, ScomsConfig.OfficeId)
                    .ConfigureAwait(false);

                ParentShortProfile = PaymentInitialization?.ParentProfile;
                FeeReceivedAccounts = PaymentInitialization?.FeeReceivedAccount ?? new List<DtoForFeeReceivedAccount>();
                DueAmount = PaymentInitialization?.PaymentCalculation?.DuesAmount ?? 0;
                FeeReceiveDiscountAmount = PaymentInitialization?.PaymentCalculation?.Rebeat ?? 0;
            }
            else
            {
                // Fee received accounts
                var feeReceivedAccountsTask = FeePaymentClient.GetAccountsAsync(ScomsConfig.VOfficeId);

                // Short profile
                var parentShortProfileTask = ParentClient.GetParentShortProfileAsync(StudentId);

                await Task.WhenAll(feeReceivedAccountsTask, parentShortProfileTask).ConfigureAwait(false);

                FeeReceivedAccounts = feeReceivedAccountsTask.Result;
                ParentShortProfile = parentShortProfileTask.Result;
                // BalanceAmount must be set here: casting a null nullable value throws
                // InvalidOperationException, which the generic catch shows as a toast.
                DueAmount = (decimal)BalanceAmount!;
                FeeReceiveDiscountAmount = decimal.Zero;
            }

            // For example, dues of 2000 and a rebate of 100 give a NetAmount of 1900. In
            // non-rebate mode, a BalanceAmount of 1500 gives 1500.
            NetAmount = DueAmount - FeeReceiveDiscountAmount;

            // Every running total from an earlier session is cleared, and both advance flags are
            // reset, so the permission prompt can appear again for this payment.
            TotalPaidAmount = decimal.Zero;
            ReturnAmount = decimal.Zero;
            ReturnAmount = decimal.Zero;
            AdvanceAmount = decimal.Zero;
            TenderAmount = decimal.Zero;
            FeeReceiveAmount = decimal.Zero;
            PaymentAccounts = new List<DtoForPaymentAccount>();
            AdvanceAmountConfirmationDialogUsed = false;
            AdvanceAmountConfirm = false;


            ShowReturnAmountTextBox = false;
            ShowAdvanceAmountTextBox = false;

            // The first account is preselected. Both submit paths reject a selection whose Id is
            // 0.
            SelectedFeeReceiveAccount = FeeReceivedAccounts?.FirstOrDefault();

            // Father is the default payer. This step fills PaidBy from ParentShortProfile, so it
            // must come after the profile is loaded above.
            PayerChangedForFeeReceive(Payer.Father);

            // TotalPaidAmount is zero at this point, so a positive NetAmount produces a "Dues
            // upto" remark.
            GenerateRemarks();
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, null);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
            ShowAccountSetupDialog = false;
        }
        finally
        {
            // The spinner is cleared and a re-render is requested on both success and failure. The
            // cursor then moves to the amount box of the open dialog.
            FeeReceiveSpinner = false;
            await InvokeAsync(() => StateHasChanged()).ConfigureAwait(false);
            await FeeReceiveAmountTextBox.FocusAsync().ConfigureAwait(false);
        }
    }


    /// <summary>
    /// Generate remarks
    /// </summary>
    private void GenerateRemarks()
    {
        // The remark is a prefix, chosen by the sign of NetAmount minus TotalPaidAmount, followed
        // by the month name of the most recent bill row. For example, with NetAmount 1900, a paid
        // amount of 1900 gives 0 and "Dues cleared upto ". A paid amount of 2000 gives -100 and
        // "Advance upto ".
        var payableAmount = NetAmount - TotalPaidAmount;
        string paymentMessage = string.Empty;

        // The most recent bill is the row with Ref "B" that has the highest MasterId. With no
        // transactions or no bill, paidTo is null and only the prefix remains.
        string? paidTo = StudentTransaction?.Transactions?
            .Where(x => x.Ref == "B").OrderByDescending(x => x.MasterId).FirstOrDefault()?
            .MonthName;
        if (string.IsNullOrWhiteSpace(paidTo))
        {
            TransactionProcessing.Remarks = StudentTransaction?.Remarks;
        }

        // A positive amount means dues remain, zero means the dues are cleared, and a negative
        // amount means an advance.
        paymentMessage = payableAmount switch
        {
            > decimal.Zero => "Dues upto ",
            decimal.Zero => "Dues cleared upto ",
            _ => "Advance upto "
        };
        paymentMessage += paidTo;
        TransactionProcessing.Remarks = paymentMessage;
    }


    /// <summary>
    /// Change payer select textbox value
    /// </summary>
    /// <param name="payer">The payer</param>
    private void PayerChangedForFeeReceive(Payer payer)
    {
        // The name matching the selected payer is copied into TransactionProcessing.PaidBy. Any
        // payer other than Father, Mother or Student uses the Others field, and a missing profile
        // leaves PaidBy null.
        Payer = payer;
        TransactionProcessing.PaidBy = Payer switch
        {
            Payer.Father => ParentShortProfile?.FatherFullName,
            Payer.Mother => ParentShortProfile?.MotherFullName,
            Payer.Student => ParentShortProfile?.StudentDisplayName,
            _ => ParentShortProfile?.Others
        };
    }

    /// <summary>
    /// Handle discount amount change
    /// </summary>
    /// <param name="value">The amount</param>
    /// <returns>Task</returns>
    private async Task HandleFeeReceiveDiscountAmountChangeAsync(decimal value)
    {
        if (decimal.TryParse(value.ToString(), out decimal discountAmt))
        {
            // The discount is cleared and the net is reset to the due amount before the new value
            // is checked, so a rejected discount leaves no discount applied. For example, with a
            // due amount of 1500, a discount of 2000 shows an error and the net stays 1500. A
            // discount of 200 gives a net of 1300.
            FeeReceiveDiscountAmount = decimal.Zero;
            NetAmount = DueAmount;

            if (discountAmt > DueAmount)
            {
                ToastService.ShowError("Discount amount can not be greater than due amount");
                await Task.Delay(30).ConfigureAwait(false);
                FeeReceiveDiscountAmount = decimal.Zero;
                NetAmount = DueAmount;
            }
            else
            {
                FeeReceiveDiscountAmount = discountAmt;
                NetAmount = DueAmount - FeeReceiveDiscountAmount;
            }

            // Return and advance are recalculated only when the tender or the paid total now
            // exceeds the new net. Otherwise their earlier values stay. For example, a tender of
            // 1500 against a net of 1300 gives a return of 200.
            if (TenderAmount > NetAmount)
            {
                ReturnAmount = TenderAmount - NetAmount;
            }

            if (TotalPaidAmount > NetAmount)
            {
                AdvanceAmount = TotalPaidAmount - NetAmount;
            }
        }
        else
        {
            FeeReceiveDiscountAmount = decimal.Zero;
            NetAmount = DueAmount;
        }
    }

    /// <summary>
    /// Replaces the account list for ScomsConfig.VOfficeId. SelectedFeeReceiveAccount is left
    /// unchanged.
    /// </summary>
    private async Task LoadFeeReceivedAccounts()
    {
        FeeReceivedAccounts = await FeePaymentClient.GetAccountsAsync(ScomsConfig.VOfficeId).ConfigureAwait(false);
    }


    /// <summary>
    /// Payer on key down handler
    /// </summary>
    /// <param name="args">The key arguments</param>
    /// <returns>Task</returns>
    private async Task OnPayerKeyDownAsync(KeyboardEventArgs args)
    {
        // Pressing Enter in the payer field submits the payment from the keyboard. The key is
        // ignored while a save is running or the advance prompt is open, so it cannot skip that
        // prompt. Account and amount are checked here before status true is passed to
        // HandleFeeReceiveAsync.
        if (args.Key == "Enter")
        {
            if (DisableFeeReceiveSubmitBtn || AdvanceAmountConfirmationDialog)
            {
                return;
            }

            if (SelectedFeeReceiveAccount.Id == 0)
            {
                ToastService.ShowError("Please select an account");
                return;
            }

            if (FeeReceiveAmount <= decimal.Zero)
            {
                ToastService.ShowError("Please enter valid amount");
                return;
            }

            await HandleFeeReceiveAsync(status: true).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Handle bill submit for fee receive event
    /// </summary>
    /// <param name="status">THe status</param>
    /// <returns>Task</returns>
    private async Task HandleFeePaymentSubmitAsync(bool status)
    {
        // Passing false closes the dialog and notifies the parent. Passing true checks remarks,
        // amount, account and advance permission, in that order. Each failed check shows a toast
        // and returns before the button is disabled. The request is then built from the current
        // dialog totals and sent.
        try
        {
            if (!status)
            {
                ShowFeeRecieveDialog = false;

                if (OnBillDialogClose.HasDelegate) await OnBillDialogClose.InvokeAsync().ConfigureAwait(false);
            }
            else
            {
                #region Validate

                if (string.IsNullOrEmpty(TransactionProcessing.Remarks))
                {
                    ToastService.ShowError("Remarks is required");
                    return;
                }

                if (FeeReceiveAmount <= decimal.Zero)
                {
                    ToastService.ShowError("Please enter amount");
                    return;
                }

                if (SelectedFeeReceiveAccount.Id == 0)
                {
                    ToastService.ShowError("Please select an account");
                    return;
                }

                // A tender above the net counts as an advance and needs AdvanceAmountConfirm from
                // the permission prompt. For example, a tender of 1500 against a net of 1300
                // without confirmation is rejected.
                if (!AdvanceAmountConfirm && TenderAmount > NetAmount)
                {
                    ToastService.ShowError("You can not give advance amount without permission");
                    return;
                }

                #endregion

                DisableFeeReceiveSubmitBtn = true;
                FeeReceiveSubmitBtnText = "Saving...";

                // Without rebate mode, no server initialization supplied a calculation, so one is
                // built from the identifiers alone. In rebate mode, the existing
                // PaymentCalculation field is sent as it is.
                if (!EnableRebeatInFeePayment)
                {
                    PaymentCalculation = new DtoForPaymentCalculation
                    {
                        ClassId = ClassId,
                        YearId = YearId,
                        OfficeId = OfficeId,
                        StudentId = StudentId
                    };
                }

                // In rebate mode, Rebeat carries the dialog discount. Otherwise it is 0 when
                // ScomsConfig.IsDues is set, and Discount when it is not. Remarks get ". By " and
                // the VOfficeCode appended. Tender, Return and AdvanceAmount are copied from the
                // running totals. LoadedStudent and its admission setup must be loaded.
                var request = new FeePaymentRequest()
                {
                    IsPaymentWithoutDemand = !EnableRebeatInFeePayment,
                    PaymentCalculation = PaymentCalculation!,
                    PaymentSubmission = new DtoForFeeReceivedTransaction()
                    {
                        StudentId = StudentId,
                        YearId = YearId,
                        StudentName = LoadedStudent!.StudentName,
                        ConcessionId = LoadedStudent!.StudentAdmissionSetup!.ConcessionId,
                        OfficeId = OfficeId,
                        VOfficeId = OfficeDetails?.vOfficeID ?? 0,
                        IOfficeId = OfficeDetails?.IOfficeID ?? 0,
                        ClassId = ClassId,
                        UserId = (short)AuthResponse?.EmployeeInfo?.StaffId!,
                        LoginUserId = AuthResponse?.UserId,
                        PaidBy = TransactionProcessing.PaidBy,
                        Remarks = TransactionProcessing.Remarks + ". By " + ScomsConfig.VOfficeCode,
                        Rebeat =
                            EnableRebeatInFeePayment ? FeeReceiveDiscountAmount : (ScomsConfig.IsDues ? 0 : Discount),
                        ReceivedAmount = FeeReceiveAmount,
                        ReceivedThrough = SelectedFeeReceiveAccount.AccountId,
                        UserName = ScomsConfig.UserName!,
                        ChequeDate = ChequeDate,
                        ChequeNo = ChequeNo,
                        BranchName = BranchName,
                        CashHead = AdvanceRef,
                        BkashInfoId = 0
                    },
                    Tender = TenderAmount,
                    Return = ReturnAmount,
                    AdvanceAmount = AdvanceAmount,
                    IsReceived = false,
                    FeeReceiveAmount = FeeReceiveAmount,
                    UserName = ScomsConfig.UserName!
                };

                FeePaymentResponse paymentResponse;
                // ScomsConfig.AutoPost picks the posting endpoint or the plain submit endpoint.
                // Both receive the same request.
                if (Allevik.Scoms.Shared.ScomsConfig.AutoPost)
                {
                    paymentResponse = await FeePaymentClient.PaymentWithPosting(request).ConfigureAwait(false);
                }
                else
                {
                    paymentResponse = await FeePaymentClient.SubmitPaymentAsync(request).ConfigureAwait(false);
                }

                if (paymentResponse?.ResponseMessage.IsSuccess == true)
                {
                    ToastService.ShowSuccess("Fee received transaction successfull");
                    // On success the list is refreshed first, then the receipt details are
                    // fetched, then the dialog closes.
                    await RefreshTransactionAsync().ConfigureAwait(false);

                    // TransactionDetailsAsync looks up CashReceiveId with First among the
                    // StudentTransaction rows whose ref is "R", and throws if none matches.
                    await TransactionDetailsAsync(paymentResponse.CashReceiveId!, "R", ClassId).ConfigureAwait(false);
                    ShowFeeRecieveDialog = false;

                    if (OnBillDialogClose.HasDelegate) await InvokeAsync(() => OnBillDialogClose.InvokeAsync()).ConfigureAwait(false);
                }
                else
                {
                    ToastService.ShowError(paymentResponse!.ResponseMessage.Message);
                }
            }
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, null);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            // Resets the submit button on success, on failure and after a validation return.
            DisableFeeReceiveSubmitBtn = false;
            FeeReceiveSubmitBtnText = "Save";
        }
    }

    /// <summary>
    /// Print fee receipt
    /// </summary>
    /// <param name="feePaymentResponse">The fee payment response</param>
    /// <returns>Task</returns>
    private async Task PrintFeeReceiptAsync(FeePaymentResponse feePaymentResponse)
    {
        // Renders the receipt from the response's DepositData, which must not be null, and passes
        // true as the second argument to FeeReceiptAsPdf.
        await FeeReceiptAsPdf(feePaymentResponse.DepositData!, true).ConfigureAwait(false);
    }

    #endregion

    #region Fee Receive Calculation

    /// <summary>
    /// Input fee amount
    /// </summary>
    /// <param name="amt">Received amount</param>
    private void OnFeeReceiveAmountInput(decimal amt)
    {
        // In rebate mode, only the part of the received amount above the balance of unpaid
        // accounts that are not rebate-applicable earns a discount. For example, with a
        // non-applicable balance of 500, a received amount of 1500 and RebetPer 5, the discount is
        // 5% of 1000, which is 50. The net is then DueAmount minus 50. Math.Round on a decimal
        // rounds to whole units with midpoint-to-even, so 12.5 becomes 12.
        FeeReceiveAmount = amt;

        if (EnableRebeatInFeePayment)
        {
            var paymentCalculation = PaymentInitialization?.PaymentCalculation;
            var dueAmountWithoutDiscount = paymentCalculation?.UnPaidAccounts?
                .Where(x => x.RebeatApplicable == false)
                .Sum(x => x.Balance) ?? 0;

            // A received amount at or below the non-applicable balance earns no discount, and the
            // net returns to the full due amount.
            if (FeeReceiveAmount > dueAmountWithoutDiscount)
            {
                var amountWithoutDiscount = FeeReceiveAmount - dueAmountWithoutDiscount;
                FeeReceiveDiscountAmount = Math.Round((OfficeDetails.RebetPer * amountWithoutDiscount) / 100);
                NetAmount = DueAmount - FeeReceiveDiscountAmount;
            }
            else
            {
                FeeReceiveDiscountAmount = decimal.Zero;
                NetAmount = DueAmount - FeeReceiveDiscountAmount;
            }
        }

        // Totals are recalculated before remarks because GenerateRemarks reads TotalPaidAmount.
        FeeReceiveCalculation();
        GenerateRemarks();
    }


    /// <summary>
    /// Calculation related to fee received
    /// </summary>
    private void FeeReceiveCalculation()
    {
        // The tender always equals the amount received. When it exceeds the net, the permission
        // prompt is raised once per dialog session. Without permission, the paid amount is capped
        // at the net (never below zero) and the excess is shown as a return. With permission, the
        // excess becomes an advance, or the whole tender becomes the advance when the net is
        // negative. For example, with a net of 1300 and a tender of 1500, the result is paid 1300
        // and return 200, or, with permission, advance 200.
        TenderAmount = FeeReceiveAmount;
        TotalPaidAmount = TenderAmount;

        // Only a negative tender disables the submit button here.
        DisableFeeSubmitBtn = TenderAmount < decimal.Zero;

        if (TenderAmount > NetAmount)
        {
            if (!AdvanceAmountConfirmationDialogUsed)
            {
                AdvanceAmountConfirmationDialog = true;
            }

            if (!AdvanceAmountConfirm)
            {
                TotalPaidAmount = NetAmount < decimal.Zero ? decimal.Zero : NetAmount;
                ReturnAmount = TenderAmount - TotalPaidAmount;

                ShowReturnAmountTextBox = true;
                ShowAdvanceAmountTextBox = false;
            }
            else
            {
                if (NetAmount < decimal.Zero)
                {
                    AdvanceAmount = TenderAmount;
                }
                else
                {
                    AdvanceAmount = TenderAmount - NetAmount;
                }

                ShowReturnAmountTextBox = false;
                ShowAdvanceAmountTextBox = true;
            }
        }
        else
        {
            // A tender at or below the net clears any return and advance, and the paid amount
            // equals the tender.
            ReturnAmount = decimal.Zero;
            AdvanceAmount = decimal.Zero;
        }
    }

    /// <summary>
    /// Applies the answer from the advance prompt. Yes counts the whole tender as paid and the
    /// excess over the net as an advance. No caps the paid amount at the net and returns the rest.
    /// When the net is negative, No makes the paid amount zero and disables submit. For example,
    /// with a net of -200, a tender of 500 and the answer No, the paid amount is 0 and the return
    /// is 500.
    /// </summary>
    private async Task HandleAdvanceAmountPermissionAsync(bool status)
    {
        AdvanceAmountConfirm = status;

        if (AdvanceAmountConfirm)
        {
            TotalPaidAmount = TenderAmount;

            if (NetAmount < decimal.Zero)
            {
                AdvanceAmount = TotalPaidAmount;
            }
            else
            {
                AdvanceAmount = TotalPaidAmount - NetAmount;
            }

            ReturnAmount = decimal.Zero;
            ShowReturnAmountTextBox = false;
            ShowAdvanceAmountTextBox = true;
        }
        else
        {
            if (NetAmount < decimal.Zero)
            {
                TotalPaidAmount = decimal.Zero;
                DisableFeeSubmitBtn = true;
            }
            else
            {
                TotalPaidAmount = NetAmount;
            }

            ReturnAmount = TenderAmount - TotalPaidAmount;
            AdvanceAmount = decimal.Zero;
            ShowReturnAmountTextBox = true;
            ShowAdvanceAmountTextBox = false;
        }

        // Marking the prompt as used stops FeeReceiveCalculation from raising it again for later
        // edits. The flag stays set until ShowFeePaymentDialogAsync resets it.
        AdvanceAmountConfirmationDialogUsed = true;
        AdvanceAmountConfirmationDialog = false;

        await FeeReceiveAccountDropdown.FocusAsync().ConfigureAwait(false);

        GenerateRemarks();
    }

    #endregion

    #region Delete Transaction

    /// <summary>
    /// Ope transaction delete confirmation
    /// </summary>
    /// <param name="transaction">The transaction</param>
    private void OpenDeleteTransactionConfirmation(DtoForStudentTransactions transaction)
    {
        // Stores the row so the confirmation handler knows what to delete, and resets the button
        // state left by any earlier attempt.
        TransactionForDelete = transaction;
        ShowDeleteTransactionConfirmation = true;
        DisableDeleteTransactionConfirmationPrimaryBtn = false;
        DeleteTransactionConfirmationPrimaryBtnText = "Yes";
    }

    /// <summary>
    /// Delete transaction confirmation
    /// </summary>
    /// <param name="status"></param>
    /// <returns>Task</returns>
    private async Task SubmitDeleteTransactionConfirmationAsync(bool status)
    {
        if (!status)
        {
            ShowDeleteTransactionConfirmation = false;
        }
        else
        {
            try
            {
                DisableDeleteTransactionConfirmationPrimaryBtn = true;
                DeleteTransactionConfirmationPrimaryBtnText = "Deleting...";

                // MasterId and StaffId must be present, because the nullable casts throw
                // otherwise. The third argument is true for bill rows (Ref "B"). On failure the
                // confirmation stays open so the user can retry.
                Response response = await BillingClient.DeleteInvoiceAsync((int)TransactionForDelete?.MasterId!,
                    (int)AuthResponse?.EmployeeInfo?.StaffId!, TransactionForDelete.Ref == "B").ConfigureAwait(false);

                if (response.IsSuccess)
                {
                    ShowDeleteTransactionConfirmation = false;
                    ToastService.ShowSuccess("Transaction deleted successfully");
                    await RefreshTransactionAsync().ConfigureAwait(false);
                }
                else
                {
                    ToastService.ShowError(response.Message);
                }
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService, null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                DisableDeleteTransactionConfirmationPrimaryBtn = false;
                DeleteTransactionConfirmationPrimaryBtnText = "Yes";
            }
        }
    }

    #endregion

    #region Transaction details

    /// <summary>
    /// Transaction details
    /// </summary>
    /// <param name="masterId">The master id</param>
    /// <param name="transactionRef">The transaction ref</param>
    /// <param name="classId">The class id</param>
    /// <returns>Task</returns>
    private async Task TransactionDetailsAsync(int masterId, string transactionRef, int classId)
    {
        // First throws when no loaded transaction matches this id and ref, so the row must already
        // be in StudentTransaction.
        DtoForIntimationInfo intimationInfo = StudentTransaction!.Transactions!.ToList().First
            (x => x.MasterId == masterId && x.Ref == transactionRef).Intimation!;

        // The print count is recorded before the details are fetched. A ref of "B" is sent as
        // Bill, and any other ref as Receive.
        RePrint(masterId, intimationInfo, transactionRef == "B"
            ? IntimationType.Bill
            : IntimationType.Receive);

        // The master id is passed for both id arguments. The bill or receive type follows the same
        // ref rule used for the print count.
        IntimationInfo = await TransactionClient.GetTransactionDetailsAsync(
            masterId,
            masterId,
            transactionRef == "B" ? IntimationType.Bill : IntimationType.Receive,
            true,
            classId,
            OfficeId);

        // Any preview value other than "A4", including null, becomes "pos".
        PreviewRef = PreviewRef == "A4" ? "A4" : "pos";
    }

    /// <summary>
    /// Builds a print-count update from the current UTC time as text and from the PCount of the
    /// first student info's intimation master. The catch blocks cover building that update. The
    /// update call runs on a discarded task, so the caller does not wait for it.
    /// </summary>
    private void RePrint(int masterId, DtoForIntimationInfo? intimationInfo, IntimationType intimationType)
    {
        try
        {
            DtoForRePrintUpdate rePrintUpdate = new()
            {
                StudentId = StudentId,
                MasterId = masterId,
                UserId = AuthResponse?.EmployeeInfo?.StaffId ?? 0,
                PUserId = AuthResponse?.EmployeeInfo?.StaffId ?? 0,
                DateTime = DateTime.UtcNow.ToString(),
                PCount = (short)intimationInfo?.StudentInfos?.FirstOrDefault()?.IntimationMaster?.PCount!,
                IntimationType = intimationType
            };

            _ = Task.Run(async () =>
            {
                await TransactionClient.UpdateTransactionRePrintAsync(rePrintUpdate).ConfigureAwait(false);
            });
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, null);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
    }


    /// <summary>
    /// PDF print
    /// </summary>
    /// <param name="pdfUrl">The pdf url</param>
    /// <returns>Task</returns>
    private async Task PdfDownloadAsync(string pdfUrl)
    {
        // The input must be a data URL. Only the text after the first comma is Base64-decoded, and
        // input without a comma throws inside the try and shows as a toast.
        try
        {
            // Decode Base64 PDF
            byte[] bytes = Convert.FromBase64String(pdfUrl.Split(',')[1]);

            // Prepare form data for file upload
            var dataContext = new MultipartFormDataContent();
            // The stream wraps the decoded bytes without copying them, and the PDF goes into the
            // multipart field "files" under a random GUID file name.
            var fileContent = new StreamContent(new MemoryStream(bytes, 0, bytes.Length, true, true));
            fileContent.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/pdf");
            dataContext.Add(fileContent, "\"files\"", $"\"{Guid.NewGuid()}.pdf\"");

            // Additional upload metadata
            DtoForFileUpload uploadRequest = new()
            {
                RequestFor = FileRequestFor.TransactionPdfPrint,
                Value = Guid.NewGuid().ToString()
            };

            // Attach request metadata
            dataContext.Add(new StringContent(System.Text.Json.JsonSerializer.Serialize(uploadRequest)), "uploadRequest");

            // Send upload request
            var response = await StorageClient.UploadFileAsync(dataContext).ConfigureAwait(false);

            // On success the uploaded file's MediaUrl is passed to the OnPdfExport delegate.
            if (response.IsSuccess)
            {
                await OnPdfExport.Invoke(response.MediaUrl).ConfigureAwait(false);
            }
            else
            {
                ToastService.ShowError(response.Message);
            }
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, null);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Show misc bill dialog for edit
    /// </summary>
    /// <param name="masterId">The master id</param>
    /// <param name="classId">The class id</param>
    /// <returns>Task</returns>
    private async Task ShowMiscInvoiceDialogForEditAsync(int masterId, int classId)
    {
        // Loads the misc transaction and keeps its MasterId as the voucher id that the edit dialog
        // uses.
        TransactionProcessing = await TransactionClient.GetStudentTransactionDetailsAsync(
                OfficeId,
                masterId,
                IntimationType.Misc,
                classId,
                false,
                null)
            .ConfigureAwait(false);
        MiscInvoiceEditVoucherId = TransactionProcessing.MasterId;
        ShowMiscInvoiceEditDialog = true;
    }

    /// <summary>
    /// Passing false closes the dialog and notifies the parent. Passing true requires remarks,
    /// stamps the record with the current student, class, office, year and user, blanks MonthName,
    /// attaches InvoiceDetails, and sends the update. Details are then fetched before the refresh,
    /// so response.InvoiceId is looked up among bill rows that are already loaded.
    /// </summary>
    private async Task HandleMiscBillSubmitForEditAsync(bool status)
    {
        try
        {
            if (!status)
            {
                ShowMiscInvoiceEditDialog = false;
                if (OnBillDialogClose.HasDelegate) await OnBillDialogClose.InvokeAsync().ConfigureAwait(false);
            }
            else
            {
                if (string.IsNullOrEmpty(TransactionProcessing.Remarks))
                {
                    ToastService.ShowError("Remarks is required");
                    return;
                }

                DisableMiscBillSubmitBtn = true;
                MiscBillSubmitBtnText = "Saving...";

                TransactionProcessing.StudentId = StudentId;
                TransactionProcessing.ClassId = ClassId;
                TransactionProcessing.OfficeId = OfficeId;
                TransactionProcessing.YearId = YearId;
                // OfficeDetails and the staff id must be present, because these nullable casts
                // throw otherwise and the failure is shown as a toast.
                TransactionProcessing.VOfficeId = (short)OfficeDetails?.vOfficeID!;
                TransactionProcessing.IOfficeId = (short)OfficeDetails?.IOfficeID!;
                TransactionProcessing.UserId = (short)AuthResponse?.EmployeeInfo?.StaffId!;
                TransactionProcessing.LoginUserId = AuthResponse?.UserId;
                TransactionProcessing.MonthName = "";
                TransactionProcessing.InvoiceDetails = InvoiceDetails;

                Response response = await BillingClient.UpdateInvoiceAsync(TransactionProcessing)
                    .ConfigureAwait(false);
                if (response.IsSuccess)
                {
                    ToastService.ShowSuccess("Misc bill transaction successfull");
                    await TransactionDetailsAsync(response.InvoiceId, "B", ClassId)
                        .ConfigureAwait(false);
                    await RefreshTransactionAsync().ConfigureAwait(false);
                    ShowMiscInvoiceEditDialog = false;
                    if (OnBillDialogClose.HasDelegate) await InvokeAsync(() => OnBillDialogClose.InvokeAsync()).ConfigureAwait(false);
                }
                else
                {
                    ToastService.ShowError(response.Message);
                }
            }
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, null);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            DisableMiscBillSubmitBtn = false;
            MiscBillSubmitBtnText = "Save";
        }
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Cancel rows are light red, bills ("B") light blue and receipts ("P") light green; any other
    /// ref is pale yellow.
    /// </summary>
    private static string TransactionGridRowColorProvider(DtoForStudentTransactions transaction) =>
        transaction.Ref == IntimationType.Cancel.ToString()
            ? "#FFEBEB"
            : "B" == transaction.Ref
                ? "#f0f8ff"
                : "P" == transaction.Ref
                    ? "#E0FFE0"
                    : "#fef5c2";

    /// <summary>
    /// Only a Ref equal to the name of IntimationType.Bill gets the bill colour. Every other row
    /// gets the receipt colour.
    /// </summary>
    private static string? DiscountReportGridRowColorProvider(DtoForStudentDiscountReport transaction)
    {
        return transaction.Ref == IntimationType.Bill.ToString() ? "#f0f8ff" : "#E0FFE0";
    }

    #endregion
}
