/*
 * Drives two billing dialogs on a student profile: a miscellaneous invoice that can also record a
 * payment, and an individual invoice built from the student's account setup and upcoming billed
 * months. For the misc bill, opening resets the shared form state and loads income types, rows are
 * added or merged into InvoiceDetails, and submit picks a billing endpoint depending on whether
 * money is collected. For the individual bill, opening fetches setup and months in parallel, the
 * user moves months from a dropdown into a grid, and a confirmation step sends a bulk, estimated
 * or month-based request. Both flows share TransactionProcessing, which each dialog replaces when
 * it opens.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Helper;
using System.Net.Http;
namespace Allevik.Scoms.Students.Components.StudentProfile;

public partial class StudentProfileTransactionComponent : ComponentBase
{
    #region Misc bill
    /// <summary>
    /// Opens the misc bill dialog with a clean form; the fields reset here are the ones the add,
    /// merge and submit steps below read, so a reopened dialog never carries rows, payments or
    /// amounts from the previous one.
    /// </summary>
    private async Task ShowMiscInvoiceDialogAsync()
    {
        try
        {
            // The parent is notified and awaited before any state is reset.
            if (OnBillDialogOpen.HasDelegate)
                await OnBillDialogOpen.InvokeAsync().ConfigureAwait(false);
            #region Billing
            ShowMiscBillDialog = true;
            DiscountForInvoiceUpdate = 0;
            SelectedMonthForInvoiceUpdate = null;
            MiscBillSpinner = true;
            InvoiceAmount = 0;
            IncomeTypeId = 0;
            // Each opening builds a new transaction object with "Misc" as its default remarks.
            TransactionProcessing = new DtoForTransactionProcessing { Remarks = "Misc" };
            IsMiscBillPayment = false;
            TotalPaidAmount = 0;
            InvoiceDetails = new();
            PaymentAccounts = new();
            DisableMiscBillSubmitBtn = true;
            MiscBillSubmitBtnText = "Save";
            FeeReceiveAmount = 0;
            #endregion
            // Income types are loaded after the reset; if this request throws, the general catch
            // closes the dialog again, while an HTTP failure leaves it open with the error toast.
            IncomeTypes = await IncomeTypeClient.GetIncomeTypesAsync(false).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
            ShowMiscBillDialog = false;
        }
        finally
        {
            // Runs on success and failure alike: the spinner is cleared, a render is queued
            // through InvokeAsync because ConfigureAwait(false) may resume off the renderer's
            // context, and only then is the dropdown focused.
            MiscBillSpinner = false;
            await InvokeAsync(() => StateHasChanged()).ConfigureAwait(false);
            await IncomeTypeDropdown.FocusAsync().ConfigureAwait(false);
        }

    }
    private void OnInvoiceAmountInput(decimal invoiceAmt)
    {
        // The value is turned into a string and parsed back, with 0 used if the parse fails.
        InvoiceAmount = decimal.TryParse(invoiceAmt.ToString(), out var value) ? value : 0;
    }
    /// <summary>
    /// Pressing Enter in the amount box adds the current row, the same as the add action.
    /// </summary>
    private async Task EnterMiscBillAmountAsync(KeyboardEventArgs e)
    {
        if (e.Key == "Enter")
        {
            await OnAddInvoiceDetailAsync().ConfigureAwait(false);
        }
    }
    /// <summary>
    /// Adds one income type row; nothing happens while no income type is chosen (id 0).
    /// </summary>
    private async Task OnAddInvoiceDetailAsync()
    {
        if (IncomeTypeId == 0)
            return;
        var invoiceDetail = InvoiceDetails.FirstOrDefault(x => x.Id == IncomeTypeId);
        // A second row for the same income type is not added; instead a confirmation asks whether
        // to merge, handled by HandleIncomeTypeExistsDialog.
        if (invoiceDetail is not null)
        {
            IncomeTypeAlreadyExistsDialog = true;
            ConfirmationMessage = $"{IncomeTypeAlreadyExist} {invoiceDetail.Title} {IncomeTypeAlreadyExistVerifyMsg}";
            return;
        }
        DtoForIncomeType incomeType = IncomeTypeDropdown.DataSource.FirstOrDefault(x => x.Id == IncomeTypeId);
        // Income types that need a month send their own request to the server right away, before
        // the row is added locally and before the dialog is submitted.
        if (incomeType.IsMonthNeed)
        {
            MiscBillSpinner = true;
            await InvokeAsync(() => StateHasChanged());

            UpcomingMonth.SelectedMonthForInvoiceUpdate = SelectedMonthForInvoiceUpdate;
            UpcomingMonth.Amount = InvoiceAmount;
            UpcomingMonth.StudentId = StudentId;
            UpcomingMonth.YearId = YearId;
            await BillingClient.UpComingMonthForMiscBillInvoiceGenerateAsync(UpcomingMonth);
            ToastService.ShowSuccess(ClientConfig.Custom_post_request_success_msg);

        }
        // After a row is added, the amount and type are cleared for the next entry and submit is
        // enabled because the list now has at least one row.
        InvoiceDetails.Add(new InvoiceDetail { Id = incomeType.Id, Title = incomeType.Name, Amount = InvoiceAmount });
        IncomeTypeAlreadyExistsDialog = false;
        InvoiceAmount = 0;
        IncomeTypeId = 0;
        DisableMiscBillSubmitBtn = false;
        MiscBillSpinner = false;
        await InvokeAsync(() => StateHasChanged());
        await IncomeTypeDropdown.FocusAsync();
    }
    /// <summary>
    /// Removing the last row disables submit again, so Enter and the button cannot send an empty
    /// invoice.
    /// </summary>
    private void RemoveInvoiceDetail(InvoiceDetail invoiceDetail)
    {
        InvoiceDetails.Remove(invoiceDetail);
        if (!InvoiceDetails.Any())
        {
            DisableMiscBillSubmitBtn = true;
        }
    }
    /// <summary>
    /// A false status is the cancel button and only closes the dialog.
    /// </summary>
    private async Task HandleMiscBillSubmitAsync(bool status)
    {
        if (!status)
        {
            ShowMiscBillDialog = false;
            return;
        }
        try
        {
            // The sum is taken before the discount row is appended below, so the discount is not
            // counted in totalAmt. Example: rows 500 and 300 with a flat discount of 100 give
            // totalAmt 800 and a net invoice of 700.
            var totalAmt = InvoiceDetails.Select(x => x.Amount).Sum();
            TransactionProcessing.StudentId = StudentId;
            TransactionProcessing.YearId = YearId;
            if (IsFlatDiscount)
            {
                // The discount becomes its own row, using the id of the income type flagged as
                // discount income; if none is flagged, the lookup yields null and the exception
                // goes to the general catch, which closes the dialog.
                InvoiceDetails.Add(new InvoiceDetail { Id = Convert.ToInt16(IncomeTypes.Find(x => x.IsDiscountIncome).Id), Title = "Discount", Amount = TotalDiscountAmount });
                TransactionProcessing.TransactionType = CYRODEX.Shared.Enum.TransactionType.McbwoD;
                TotalInvoiceAmount = totalAmt - TotalDiscountAmount;
                TotalFeeReceiveAmount = TotalInvoiceAmount;
            }
            else
            {
                TransactionProcessing.TransactionType = CYRODEX.Shared.Enum.TransactionType.McbWithoutDiscount;
                TotalInvoiceAmount = totalAmt;
                TotalFeeReceiveAmount = TotalInvoiceAmount;
            }
            // In payment mode the entered payment rows must not sum to more than the net invoice:
            // with a net 700, payments of 650 pass and 750 stop with an error.
            if (IsMiscBillPayment)/*Invoice & Receive*/
            {

                var paymentAccountsAmount = PaymentAccounts.Select(x => x.Amount).Sum();
                if (TotalFeeReceiveAmount < paymentAccountsAmount)
                {
                    ToastService.ShowError(Receive_Amount_Exceeds_Invoice_Amount);
                    return;
                }
                // Picks the first fee-received account whose balance covers the whole net amount;
                // with no such account the id is the type's default, which the check below
                // compares with ClientConfig.OriginalValueOfZero.
                var matchedFeeReceivedAccountId = FeeReceivedAccounts.Where(x => TotalFeeReceiveAmount <= x.Balance).Select(x => x.Id).FirstOrDefault();
                if (matchedFeeReceivedAccountId <= ClientConfig.OriginalValueOfZero)
                {
                    ToastService.ShowWarning(Nothing_Account_Balance_Message);
                    return;
                }
                TransactionProcessing.CollectionAmount = TotalFeeReceiveAmount;
                TransactionProcessing.PaymentAccounts = PaymentAccounts;
                TransactionProcessing.FeeReceivedAccountId = matchedFeeReceivedAccountId;
                TransactionProcessing.InvoiceDetails = InvoiceDetails;

            }
            else /*Invoice only*/
            {
                TransactionProcessing.InvoiceDetails = InvoiceDetails;
                TransactionProcessing.CollectionAmount = 0;
            }
            // The endpoint depends on the collection amount: invoice-only always sends 0 here, and
            // payment mode also lands here when the net amount is 0 or less.
            if (TransactionProcessing.CollectionAmount <= 0)
            {
                var response = await BillingClient.MiscInsertWithoutReceiveAsync(TransactionProcessing, StudentId, YearId).ConfigureAwait(false);
                if (response.IsSuccess)
                {
                    // The server's message becomes the toast text, on success and on failure
                    // alike.
                    ToastService.ShowSuccess(response.Message);
                }
                else
                {
                    // Unlike the collecting branch, a failed response still closes the dialog
                    // after the error toast.
                    ToastService.ShowError(response.Message);
                }
                ShowMiscBillDialog = false;
            }
            else
            {
                // The collecting endpoint's result is not inspected; reaching the next line
                // without an exception counts as success.
                await BillingClient.MiscBillInsertAsync(TransactionProcessing).ConfigureAwait(false);
                ShowMiscBillDialog = false;
                ToastService.ShowSuccess(ClientConfig.Custom_post_request_success_msg);
            }
        }
        catch (HttpRequestException ex)
        {
            // Any exception while submitting closes the dialog, so entered rows are lost from
            // view.
            ShowMiscBillDialog = false;
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ShowMiscBillDialog = false;
            ToastService.ShowError(ex.Message);
        }
    }
    /// <summary>
    /// Enter submits only while the submit button is enabled, matching the button's own rule.
    /// </summary>
    private async Task MiscBillKeyDownAsync(KeyboardEventArgs args)
    {
        if (args.Key == "Enter")
        {
            if (DisableMiscBillSubmitBtn)
                return;
            await HandleMiscBillSubmitAsync(true).ConfigureAwait(false);
        }
    }
    /// <summary>
    /// Switches between invoice-only and invoice-and-receive; choosing payment loads the receiving
    /// accounts and preselects the first, while choosing invoice-only drops any entered payments
    /// and the receive amount.
    /// </summary>
    private async Task HandleMiscBillRadioAsync(bool isMiscBillPayment)
    {
        try
        {
            IsMiscBillPayment = isMiscBillPayment;
            FeeReceiveSpinner = true;
            if (IsMiscBillPayment)
            {
                await LoadFeeReceivedAccounts();
                SelectedFeeReceiveAccount = FeeReceivedAccounts?.FirstOrDefault();
            }
            else
            {

                PaymentAccounts = new();
                FeeReceiveAmount = 0;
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
            FeeReceiveSpinner = false;
            await InvokeAsync(() => StateHasChanged()).ConfigureAwait(false);
        }
    }
    /// <summary>
    /// Answers the merge question from OnAddInvoiceDetailAsync; declining keeps the typed amount
    /// and type so the user can change them.
    /// </summary>
    private void HandleIncomeTypeExistsDialog(bool status)
    {
        if (!status)
        {
            IncomeTypeAlreadyExistsDialog = false;
        }
        else
        {
            // Merging adds the new amount to the existing row: an existing 200 plus a typed 50
            // becomes 250. Unlike adding a row, this path sends no month request.
            var existingInvoiceAmount = InvoiceDetails.FirstOrDefault(x => x.Id == IncomeTypeId).Amount;
            InvoiceDetails.FirstOrDefault(x => x.Id == IncomeTypeId).Amount = existingInvoiceAmount + InvoiceAmount;
            IncomeTypeAlreadyExistsDialog = false;
            InvoiceAmount = 0;
            IncomeTypeId = 0;
        }
    }
    #endregion Misc bill
    #region individual bill
    /// <summary>
    /// Opens the individual bill dialog with a new transaction and an empty month grid.
    /// </summary>
    private async Task ShowIndividualInvoiceDialogAsync()
    {
        try
        {
            ShowIndividualBillDialog = true;
            ShowIndividualInvoiceSpinner = true;
            TransactionProcessing = new();
            DisableIndividualBillPrimaryBtn = true;
            UpCommingBilledMonthsForGrid = new();
            // Both requests are started before either is awaited, so they run at the same time.
            var studentAccountSetupListTask = Task.Run(async () => await BillingClient.AccountSetupAsync(StudentId, ClassId, YearId, GroupId, ShiftId, OfficeId).ConfigureAwait(false));
            var upCommingBilledMonthsTask = Task.Run(async () => await BillingClient.GetUpCommingBilledMonthsAsync(StudentId, YearId, LevelId, 0).ConfigureAwait(false));

            StudentAccountSetupList = await studentAccountSetupListTask.ConfigureAwait(false);
            UpCommingBilledMonths = await upCommingBilledMonthsTask.ConfigureAwait(false);

            // The dropdown gets its own copy of the months, so moving months into the grid leaves
            // UpCommingBilledMonths intact for ResetUpCommingBilledMonths.
            UpCommingBilledMonthsForDropdown = UpCommingBilledMonths.ToList();
            UpCommingBilledMonth = UpCommingBilledMonthsForDropdown.FirstOrDefault();
            // Bulk mode starts on only when every setup row is applicable; an empty list also
            // turns it on because All is true for no elements, while a null list makes the cast
            // throw into the general catch.
            BulkIndividualInvoiceCheck = (bool)StudentAccountSetupList?.All(x => x.Applicable);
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
            ShowIndividualInvoiceSpinner = false;
            await InvokeAsync(() => StateHasChanged()).ConfigureAwait(false);
        }
    }
    /// <summary>
    /// The bulk checkbox sets the Applicable flag on every setup row to its own value.
    /// </summary>
    private void OnBulkIndividualCheckChanged(bool status)
    {
        BulkIndividualInvoiceCheck = status;
        if (status)
        {
            StudentAccountSetupList.ForEach(x => x.Applicable = true);
        }
        else
        {
            StudentAccountSetupList.ForEach(x => x.Applicable = false);
        }
    }
    /// <summary>
    /// The estimated flag is stored on both branches and read later by the confirmation handler;
    /// confirming only opens the confirmation dialog and sends nothing.
    /// </summary>
    private void HandleIndividualBillDialog(bool status, bool isEstimated = false)
    {
        IsEstimatedInvoice = isEstimated;
        if (!status)
        {
            ShowIndividualBillDialog = false;
        }
        else
        {
            GenerateIndividualInvoiceConfirmation = true;
            GenerateInvoicePrimaryBtnDisable = false;
            GenerateInvoicePrimaryBtnText = "Yes";
        }
    }
    /// <summary>
    /// Moves the chosen month from the dropdown into the grid and selects the next remaining month,
    /// or null when none remain, which makes later calls return early.
    /// </summary>
    private void AddBilledMonth()
    {
        if (UpCommingBilledMonth == null)
            return;
        UpCommingBilledMonthsForGrid.Add(UpCommingBilledMonth);
        UpCommingBilledMonthsForDropdown.Remove(UpCommingBilledMonth);
        UpCommingBilledMonth = UpCommingBilledMonthsForDropdown.FirstOrDefault();
        if (UpCommingBilledMonthsForGrid.Any())
        {
            DisableIndividualBillPrimaryBtn = false;
        }
        else
        {
            DisableIndividualBillPrimaryBtn = true;
        }
    }
    /// <summary>
    /// Returns every month to the dropdown and empties the grid, disabling the primary button until
    /// a month is added again.
    /// </summary>
    private void ResetUpCommingBilledMonths()
    {

        UpCommingBilledMonthsForDropdown = UpCommingBilledMonths.ToList();
        UpCommingBilledMonthsForGrid = new();
        UpCommingBilledMonth = UpCommingBilledMonthsForDropdown.FirstOrDefault();
        DisableIndividualBillPrimaryBtn = true;
    }
    /// <summary>
    /// A false status closes only the confirmation; the bill dialog stays open.
    /// </summary>
    private async Task HandleIndividualInvoiceConfirmationAsync(bool status)
    {
        if (!status)
        {
            GenerateIndividualInvoiceConfirmation = false;
            return;
        }

        // Both modes send the student's bill for the months in the grid. Bulk mode does not check
        // the grid; otherwise at least one month must be in it, or no request is made.
        if (BulkIndividualInvoiceCheck)
        {
            try
            {
                FillIndividualInvoice();
                EnumIndividualBillGenerate generatedInvoiceStatus;
                if (IsEstimatedInvoice)
                {
                    // The include-previous-due choice is copied only for estimated bills; the
                    // regular bill request does not set it here.
                    TransactionProcessing.IsIncludePreviousDue = IsIncludePreviousDue;
                    generatedInvoiceStatus = await BillingClient.GenerateIndividualEstimatedBillAsync(TransactionProcessing).ConfigureAwait(false);
                }
                else
                {
                    generatedInvoiceStatus = await BillingClient.GenerateIndividualBillAsync(TransactionProcessing).ConfigureAwait(false);
                }

                // Statuses other than these two leave the bill dialog open with no toast, while
                // the finally block still closes the confirmation.
                if (generatedInvoiceStatus == EnumIndividualBillGenerate.InvoiceAllReadyGenrated)
                {
                    ShowIndividualBillDialog = false;
                    ToastService.ShowWarning(generatedInvoiceStatus.GetDescription());
                }
                else if (generatedInvoiceStatus == EnumIndividualBillGenerate.InvoiceGenerateSuccessFully)
                {
                    ShowIndividualBillDialog = false;
                    ToastService.ShowSuccess(generatedInvoiceStatus.GetDescription());
                }
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowWarning(ex.Message);
            }
            finally
            {
                GenerateIndividualInvoiceConfirmation = false;
            }
        }
        else
        {
            // The confirm button is disabled with loading text before the request and is not
            // re-enabled here; the next confirmation opening through HandleIndividualBillDialog
            // resets it.
            GenerateInvoicePrimaryBtnDisable = true;
            GenerateInvoicePrimaryBtnText = Loading;

            if (UpCommingBilledMonthsForGrid.Count > 0)
            {
                try
                {
                    FillIndividualInvoice();

                    // The grid's months are what the request bills; the dropdown state is not
                    // sent.
                    TransactionProcessing.UpCommingBilledMonths = UpCommingBilledMonthsForGrid;
                    var paymentStatus = await BillingClient.PaymentBillInsertAsync(TransactionProcessing).ConfigureAwait(false);

                    // Both accepted statuses clear the grid and close both dialogs; any other
                    // status keeps the bill dialog and its grid as they were.
                    if (paymentStatus == EnumPaymentTransaction.Success)
                    {
                        GenerateIndividualInvoiceConfirmation = false;
                        ResetUpCommingBilledMonths();
                        ShowIndividualBillDialog = false;
                        ToastService.ShowSuccess(InvoiceGenerateSuccessMsg);
                    }
                    else if (paymentStatus == EnumPaymentTransaction.PreInviceSave)
                    {
                        GenerateIndividualInvoiceConfirmation = false;
                        ResetUpCommingBilledMonths();
                        ShowIndividualBillDialog = false;
                        ToastService.ShowSuccess(PreInvoiceSave);
                    }
                }
                catch (HttpRequestException ex)
                {
                    HandleException.HttpRequestException(ex, ToastService);
                }
                catch (Exception ex)
                {
                    ToastService.ShowWarning(ex.Message);
                }
                finally
                {
                    GenerateIndividualInvoiceConfirmation = false;
                }
            }
        }
    }
    #endregion
}
