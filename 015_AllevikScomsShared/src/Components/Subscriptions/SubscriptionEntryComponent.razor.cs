/*
 * Drives a dialog that creates, renews or edits one account's subscription, with its markup built
 * by hand in BuildRenderTree. OnInitializedAsync reads the signed-in organisation from local
 * storage. It then either loads renewal data (student count, fiscal-year balance and the last
 * subscription) or the customer list for a new entry, and builds SubscriptionDetail for edit,
 * new-entry or renewal mode. The change handlers keep end date, price, invoice amount and tax in
 * step as the user edits. Saving goes through SubmitSubscriptionAsync directly, or through
 * SubmitPaymentAsync for ConnectIps, which records a payment transaction, saves the subscription
 * with its transaction id, then hands off to the payment form.
 */
namespace Allevik.Scoms.Shared.Components.Subscriptions
{
    /// <summary>
    /// Has no Razor markup of its own; BuildRenderTree and its helpers emit every element with
    /// fixed sequence numbers.
    /// </summary>
    public class SubscriptionEntryComponent : Microsoft.AspNetCore.Components.ComponentBase
    {
        [Microsoft.AspNetCore.Components.Inject] public Allevik.Scoms.Shared.Interface.IPaymentClient PaymentClient { get; set; }
        [Microsoft.AspNetCore.Components.Inject] public Allevik.Scoms.Shared.Interface.Pos.IBalanceConfirmationClient BalanceConfirmationClient { get; set; }
        [Microsoft.AspNetCore.Components.Inject] public CYRODEX.Client.Interface.Accounting.ICustomersClient CustomersClient { get; set; }
        [Microsoft.AspNetCore.Components.Inject] public Allevik.Scoms.Shared.Interface.IFileUploadService FileUploadService { get; set; }
        [Microsoft.AspNetCore.Components.Inject] public CYRODEX.Client.Interface.Dashboard.IDashboardClient DashboardClient { get; set; }
        [Microsoft.AspNetCore.Components.Inject] public Allevik.Scoms.Shared.Interface.Pos.ISubscriptionClient SubscriptionClient { get; set; }
        [Microsoft.AspNetCore.Components.Inject] public Blazored.LocalStorage.ILocalStorageService LocalStorageService { get; set; }
        [Microsoft.AspNetCore.Components.Inject] public CYRODEX.UI.Components.Interface.IToastService ToastService { get; set; }

        /// <summary>
        /// Invoked with true after a successful save, and with false on cancel or when initial
        /// loading gets a 404. The dialog's own close button invokes it with no argument, which
        /// passes false.
        /// </summary>
        [Microsoft.AspNetCore.Components.Parameter]
        public Microsoft.AspNetCore.Components.EventCallback<bool> OnClose { get; set; }

        /// <summary>
        /// Account whose student count, balance and last subscription are loaded, and which is
        /// written into every SubscriptionDetail this component saves.
        /// </summary>
        [Microsoft.AspNetCore.Components.Parameter]
        public int AccountId { get; set; }

        /// <summary>
        /// True shows editable start date, price, student count, grace days, trial and master id
        /// and loads Vendors. False derives a renewal from the last subscription and shows price
        /// and students read-only.
        /// </summary>
        [Microsoft.AspNetCore.Components.Parameter]
        public bool NewEntry { get; set; }

        /// <summary>
        /// A value above 0 loads that subscription over whatever the mode built, and switches the
        /// title and button text to "Update".
        /// </summary>
        [Microsoft.AspNetCore.Components.Parameter]
        public int SubscriptionId { get; set; }

        /// <summary>
        /// Read once in OnInitializedAsync; its staff id stamps direct saves and uploaded
        /// documents.
        /// </summary>
        private CYRODEX.Shared.Dtos.Auth.DtosForOrgnAuthResponse AuthResponse { get; set; }

        private bool ShowRenewDialog { get; set; }

        /// <summary>
        /// True only while SubmitSubscriptionAsync runs; DisablePrimaryButton combines it with the
        /// other disabling conditions.
        /// </summary>
        private bool DisablePrimaryBtn { get; set; }

        private string PrimaryBtnText { get; set; }

        /// <summary>
        /// True from the start of OnInitializedAsync until its finally block; while set, the dialog
        /// body shows only a spinner and the primary button is disabled.
        /// </summary>
        private bool ShowSpinner { get; set; }

        /// <summary>
        /// Loaded only in renewal mode and copied into the renewed subscription's student count.
        /// </summary>
        private int NoOfStudents { get; set; }

        /// <summary>
        /// Set for the duration of UploadDocumentAsync, including when it fails.
        /// </summary>
        public bool DocumentUploadSpinner { get; set; }

        /// <summary>
        /// Captured by the footer when it renders the ConnectIps form; SubmitPaymentAsync calls it
        /// to reach the payment gateway.
        /// </summary>
        public Allevik.Scoms.Shared.Components.Payment.ConnectIpsFormComponent PaymentFormRef { get; set; }

        /// <summary>
        /// Drawn as a centred spinner ahead of the dialog while SubmitPaymentAsync runs.
        /// </summary>
        public bool ShowPaymentSpinner { get; set; }

        /// <summary>
        /// Starts as an empty instance and is replaced only in renewal mode, where
        /// OnSubscriptionTypeChanged derives the monthly rate from its type and price.
        /// </summary>
        private CYRODEX.Shared.ScomsInventory.DtoForSubscriptionDetail LastSubscriptionDetail { get; set; } = new CYRODEX.Shared.ScomsInventory.DtoForSubscriptionDetail();

        /// <summary>
        /// The record every field binds to and both submit paths send; OnInitializedAsync replaces
        /// this default instance in each of its three branches.
        /// </summary>
        private CYRODEX.Shared.ScomsInventory.DtoForSubscriptionDetail SubscriptionDetail { get; set; } = new CYRODEX.Shared.ScomsInventory.DtoForSubscriptionDetail();

        /// <summary>
        /// Loaded only in new-entry mode, from the customer and supplier list.
        /// </summary>
        public System.Collections.Generic.List<CYRODEX.Shared.Accounting.CustomersDto> Vendors { get; set; }

        /// <summary>
        /// Copied from the loaded subscription when SubscriptionId &gt; 0. In new-entry mode the
        /// type handler divides it by the months of SubscriptionTypeForNewEntryEdit to get a
        /// monthly rate; with nothing loaded it stays 0, so any derived price is 0.
        /// </summary>
        public decimal PriceForNewEntryEdit { get; set; }

        public CYRODEX.Shared.Enum.SubscriptionType SubscriptionTypeForNewEntryEdit { get; set; }

        /// <summary>
        /// Runs the mode-specific loads first, then builds SubscriptionDetail. An edited
        /// subscription (SubscriptionId &gt; 0) takes precedence over new-entry defaults and over
        /// the renewal seed.
        /// </summary>
        protected async override System.Threading.Tasks.Task OnInitializedAsync()
        {
            try
            {
                // Show spinner for initial data fetching
                ShowRenewDialog = true;
                ShowSpinner = true;
                DisablePrimaryBtn = false;
                // Button reads "Update" only when editing an existing subscription; new entries
                // and renewals both read "Renew".
                PrimaryBtnText = (SubscriptionId > 0) ? "Update" : "Renew";

                // If the "orgnInfo" key is absent, AuthResponse is null, and the staff-id casts in
                // SubmitSubscriptionAsync and UploadDocumentAsync then throw into their generic
                // catch.
                AuthResponse = await LocalStorageService.GetItemAsync<CYRODEX.Shared.Dtos.Auth.DtosForOrgnAuthResponse>("orgnInfo");

                // Stays an empty DTO in new-entry mode, where no balance is requested.
                CYRODEX.Shared.ScomsInventory.DtoForBalanceConfirmation balance = new CYRODEX.Shared.ScomsInventory.DtoForBalanceConfirmation();
                if (!NewEntry)
                {
                    // Takes the last two digits of the current Nepali year: for example 2081 gives
                    // "81", which Convert.ToInt16 turns into 81 for the student-count query.
                    string yearId = NepDate.NepaliDate.Now.Year.ToString().Substring(2, 2);
                    NoOfStudents = await DashboardClient.GetTotalNoOfStudentsByYearAsync(System.Convert.ToInt16(yearId));

                    // The balance query covers the current fiscal year's start and end dates as
                    // NepDate formats them.
                    string fiscalStartDate = NepDate.NepaliDate.Now.FiscalYearStartDate(0).ToString();
                    string fiscalEndDate = NepDate.NepaliDate.Now.FiscalYearEndDate(0).ToString();
                    balance = await BalanceConfirmationClient.GetBalanceConfirmationAsync(new()
                    {
                        TenantId = ScomsConfig.AllevikTenantId,
                        AccountId = AccountId,
                        OfficeId = (short)ScomsConfig.AllevikOfficeId,
                        WithTemplate = false,
                        FromDate = fiscalStartDate,
                        ToDate = fiscalEndDate,
                    });
                    // Seeds the renewal branch below with type, price, payment method and status,
                    // end date, and invoice and tax amounts.
                    LastSubscriptionDetail = await SubscriptionClient.GetLastSubscriptionAsync(AccountId);
                    SubscriptionDetail.Balance = (balance?.ProformaNetAmount + balance?.LedgerBalance).Value;
                }
                else
                {
                    // Only new entries need the vendor list; renewal data is not fetched in this
                    // mode.
                    Vendors = await CustomersClient.GetCusSupListAsync();
                }

                // Choice of branch: SubscriptionId > 0 edits a stored record; else NewEntry gets
                // defaults; else a renewal is built from LastSubscriptionDetail.
                if (SubscriptionId > 0)
                {
                    SubscriptionDetail = await SubscriptionClient.GetSubscriptionAsync(SubscriptionId);
                    // Snapshot of the stored price and type, so later type changes in new-entry
                    // mode scale from the price as loaded rather than from the edited one.
                    PriceForNewEntryEdit = SubscriptionDetail.SubscriptionPrice;
                    SubscriptionTypeForNewEntryEdit = SubscriptionDetail.SubscriptionType;
                    // A Data subscription keeps its stored invoice and tax; every other type is
                    // recomputed from price × students.
                    if (SubscriptionDetail.SubscriptionType != CYRODEX.Shared.Enum.SubscriptionType.Data)
                    {
                        CalculateInvoiceAmtAndTax(SubscriptionDetail);
                    }
                }
                else if (NewEntry)
                {
                    // New entry defaults: Monthly from today to one month later minus one day,
                    // price 0, bank transfer, status Due. With price 0 the invoice and tax
                    // computed below are also 0.
                    SubscriptionDetail = new()
                    {
                        AccountId = AccountId,
                        SubscriptionType = CYRODEX.Shared.Enum.SubscriptionType.Monthly,
                        SubscriptionPrice = 0,
                        StartDate = NepDate.NepaliDate.Now.ToString(),
                        EndDate = GenerateEndDateString(NepDate.NepaliDate.Now.ToString(), CYRODEX.Shared.Enum.SubscriptionType.Monthly),
                        PaymentMethod = CYRODEX.Shared.ScomsInventory.SubscriptionPaymentMethod.BankTransfer,
                        PaymentStatus = CYRODEX.Shared.ScomsInventory.SubscriptionPaymentStatus.Due,
                    };
                }
                else
                {
                    // Renewal starts the day after the last subscription's end date, so
                    // consecutive periods neither overlap nor leave a gap.
                    string startDate = NepDate.NepaliDate.Parse(LastSubscriptionDetail?.EndDate)
                                                        .AddDays(1) // Add one day to get the next day
                                                        .ToString() ?? NepDate.NepaliDate.Now.ToString();
                    // Balance here is proforma net minus sales net plus ledger balance; for
                    // example 5000 − 2000 + 500 gives 3500. The type, price, payment method and
                    // status carry over from the last subscription.
                    SubscriptionDetail = new()
                    {
                        AccountId = AccountId,
                        SubscriptionType = LastSubscriptionDetail?.SubscriptionType ?? CYRODEX.Shared.Enum.SubscriptionType.Monthly,
                        SubscriptionPrice = LastSubscriptionDetail?.SubscriptionPrice ?? 0,
                        StartDate = startDate,
                        EndDate = GenerateEndDateString(startDate, LastSubscriptionDetail?.SubscriptionType ?? CYRODEX.Shared.Enum.SubscriptionType.Monthly),
                        PaymentMethod = LastSubscriptionDetail?.PaymentMethod ?? CYRODEX.Shared.ScomsInventory.SubscriptionPaymentMethod.BankTransfer,
                        PaymentStatus = LastSubscriptionDetail?.PaymentStatus ?? CYRODEX.Shared.ScomsInventory.SubscriptionPaymentStatus.Due,
                        Balance = (balance?.ProformaNetAmount - balance?.SalesNetAmount + balance?.LedgerBalance).Value
                    };
                    // Uses the dashboard's student count for the current year rather than the
                    // count on the last subscription.
                    SubscriptionDetail.NosOfStudent = NoOfStudents;
                    // These copied amounts survive only for the Data type; for any other type the
                    // recalculation below replaces them with price × students.
                    SubscriptionDetail.InvoiceAmount = LastSubscriptionDetail?.InvoiceAmount ?? 0;
                    SubscriptionDetail.TaxAmount = LastSubscriptionDetail?.TaxAmount ?? 0;
                }

                // Runs after all three branches, so an edited non-Data subscription is recomputed
                // a second time with the same result.
                if (SubscriptionDetail.SubscriptionType != CYRODEX.Shared.Enum.SubscriptionType.Data)
                {
                    CalculateInvoiceAmtAndTax(SubscriptionDetail);
                }
            }
            catch (System.Net.Http.HttpRequestException ex)
            {
                // A 404 from any of the loads shows a message and closes the dialog with false
                // instead of leaving it open with partial data.
                if (ex.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    ToastService.ShowError("No subscription found for this account!", true);
                    await OnClose.InvokeAsync(false);
                }
                else
                {
                    // Other HTTP failures go to the shared HandleException helper together with
                    // the toast service.
                    Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
                }
            }
            catch (System.Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                // Hide spinner after initial data fetching
                ShowSpinner = false;
                // The spinner is cleared and the view redrawn even when loading threw, so the
                // dialog never stays stuck in its loading state.
                StateHasChanged();
            }
        }

        /// <summary>
        /// Calculates the end date based on the start date and subscription type.
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="subscriptionType"></param>
        /// <returns>Generated end date string</returns>
        private static string GenerateEndDateString(string startDate, CYRODEX.Shared.Enum.SubscriptionType subscriptionType) =>
        NepDate.NepaliDate.Parse(startDate)
                          .AddMonths(subscriptionType switch
                          {
                              CYRODEX.Shared.Enum.SubscriptionType.Monthly => 1,
                              CYRODEX.Shared.Enum.SubscriptionType.QualityMonth => 3,
                              CYRODEX.Shared.Enum.SubscriptionType.HalfYearly => 6,
                              CYRODEX.Shared.Enum.SubscriptionType.Yearly => 12,
                              CYRODEX.Shared.Enum.SubscriptionType.Data => 12,
                              _ => 0
                          }, false)
                          .AddDays(-1).ToString();

        /// <summary>
        /// Updates the subscription type and end date based on the selected type.
        /// </summary>
        /// <param name="subscriptionType"></param>
        private void OnSubscriptionTypeChanged(CYRODEX.Shared.Enum.SubscriptionType subscriptionType)
        {
            // The new end date is the start plus 1, 3, 6 or 12 months (12 for Data), minus one
            // day. For example, a Monthly start on the 15th ends on the 14th of the next month; an
            // unlisted type adds 0 months and ends the day before the start.
            SubscriptionDetail.SubscriptionType = subscriptionType;
            SubscriptionDetail.EndDate = GenerateEndDateString(SubscriptionDetail.StartDate, subscriptionType);

            // Data uses the configured default rate as a flat price, not multiplied by students,
            // with tax at 13% of it and no rounding.
            if (subscriptionType == CYRODEX.Shared.Enum.SubscriptionType.Data)
            {
                SubscriptionDetail.SubscriptionPrice = ScomsConfig.DefaultSubscriptionRate;
                SubscriptionDetail.InvoiceAmount = SubscriptionDetail.SubscriptionPrice;
                SubscriptionDetail.TaxAmount = (SubscriptionDetail.InvoiceAmount * 0.13m);
            }
            else
            {
                // Monthly rate comes from the snapshot in new-entry mode and from the last
                // subscription otherwise. For example, a last Yearly price of 12000 gives 1000; a
                // Data or unlisted source type gives 0.
                decimal priceForMonth = (NewEntry)
                        ? SubscriptionTypeForNewEntryEdit switch
                        {
                            CYRODEX.Shared.Enum.SubscriptionType.Monthly => PriceForNewEntryEdit,
                            CYRODEX.Shared.Enum.SubscriptionType.QualityMonth => PriceForNewEntryEdit / 3,
                            CYRODEX.Shared.Enum.SubscriptionType.HalfYearly => PriceForNewEntryEdit / 6,
                            CYRODEX.Shared.Enum.SubscriptionType.Yearly => PriceForNewEntryEdit / 12,
                            _ => 0,
                        }
                        : LastSubscriptionDetail.SubscriptionType switch
                        {
                            CYRODEX.Shared.Enum.SubscriptionType.Monthly => LastSubscriptionDetail.SubscriptionPrice,
                            CYRODEX.Shared.Enum.SubscriptionType.QualityMonth => LastSubscriptionDetail.SubscriptionPrice / 3,
                            CYRODEX.Shared.Enum.SubscriptionType.HalfYearly => LastSubscriptionDetail.SubscriptionPrice / 6,
                            CYRODEX.Shared.Enum.SubscriptionType.Yearly => LastSubscriptionDetail.SubscriptionPrice / 12,
                            _ => 0
                        };
                // Scales the monthly rate to the chosen type: with a rate of 1000, switching to
                // HalfYearly gives 6000.
                decimal calculatedSubscriptionPrice = SubscriptionDetail.SubscriptionType switch
                {
                    CYRODEX.Shared.Enum.SubscriptionType.Monthly => priceForMonth,
                    CYRODEX.Shared.Enum.SubscriptionType.QualityMonth => priceForMonth * 3,
                    CYRODEX.Shared.Enum.SubscriptionType.HalfYearly => priceForMonth * 6,
                    CYRODEX.Shared.Enum.SubscriptionType.Yearly => priceForMonth * 12,
                    _ => 0
                };
                // Rounding absorbs division remainders: a QualityMonth price of 1000 gives a rate
                // of 333.333…, and switching to Yearly multiplies by 12 to 3999.99…, which rounds
                // to 4000.00.
                SubscriptionDetail.SubscriptionPrice = System.Math.Round(calculatedSubscriptionPrice, 2);
                // Price changes here flow into invoice and tax, so the totals shown in the body
                // stay consistent with the new type.
                CalculateInvoiceAmtAndTax(SubscriptionDetail);
            }

        }

        /// <summary>
        /// Trial zeroes both amounts. Otherwise invoice is price × students and tax is 13% of the
        /// rounded invoice, each rounded to 2 places; for example 150 × 40 = 6000 gives tax 780.00.
        /// </summary>
        private void CalculateInvoiceAmtAndTax(CYRODEX.Shared.ScomsInventory.DtoForSubscriptionDetail subscriptionDetail)
        {
            if (subscriptionDetail.IsTrial)
            {
                subscriptionDetail.InvoiceAmount = 0;
                subscriptionDetail.TaxAmount = 0;
            }
            else
            {
                subscriptionDetail.InvoiceAmount = System.Math.Round(subscriptionDetail.SubscriptionPrice * subscriptionDetail.NosOfStudent, 2);
                subscriptionDetail.TaxAmount = System.Math.Round(subscriptionDetail.InvoiceAmount * 0.13m, 2);
            }
        }

        /// <summary>
        /// Reached only from the Invoice Amount box, which is editable only for a Data type in
        /// new-entry mode. Tax follows at 13% here without rounding.
        /// </summary>
        private void OnInvoiceAmtChanged(decimal invoiceAmount)
        {
            SubscriptionDetail.InvoiceAmount = invoiceAmount;
            SubscriptionDetail.TaxAmount = invoiceAmount * 0.13m;
        }

        /// <summary>
        /// status false is the Cancel button: it closes with false and saves nothing. status true
        /// saves SubscriptionDetail as it stands.
        /// </summary>
        private async System.Threading.Tasks.Task SubmitSubscriptionAsync(bool status)
        {

            if (status is false)
            {
                ShowRenewDialog = false;
                await OnClose.InvokeAsync(false);
                return;
            }

            try
            {
                // Disables the primary button and relabels it until the finally block restores it,
                // so a second click cannot start another save.
                DisablePrimaryBtn = true;
                PrimaryBtnText = "Processing...";

                // Saves on this path are stamped with the signed-in staff id, while
                // SubmitPaymentAsync stamps the configured AllevikStaffId.
                SubscriptionDetail.CreatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId;
                SubscriptionDetail.LastUpdatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId;

                // On success the dialog closes with true; on failure the message is shown and the
                // dialog stays open for correction.
                CYRODEX.Shared.Dtos.Response.Response response = await SubscriptionClient.SubmitSubscriptionAsync(SubscriptionDetail);
                if (response.IsSuccess)
                {
                    ToastService.ShowSuccess(response.Message);
                    await OnClose.InvokeAsync(true);
                }
                else
                    ToastService.ShowError(response.Message, true);
            }
            catch (System.Net.Http.HttpRequestException ex)
            {
                Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
            }
            catch (System.Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                // Restores the button on every outcome, using the same label rule as
                // OnInitializedAsync.
                DisablePrimaryBtn = false;
                PrimaryBtnText = (SubscriptionId > 0) ? "Update" : "Renew";
                StateHasChanged();
            }
        }

        /// <summary>
        /// Disabled while saving or loading, or while the type or payment method still holds a
        /// value of 0 or below. If SubscriptionDetail were null, both lifted comparisons would
        /// yield false.
        /// </summary>
        private bool DisablePrimaryButton() => DisablePrimaryBtn is true
            || ShowSpinner is true
            || SubscriptionDetail?.SubscriptionType <= 0
            || SubscriptionDetail?.PaymentMethod <= 0;

        /// <summary>
        /// Uploads the chosen file as a subscription document under a new GUID value. On success
        /// the returned MediaUrl is stored in DocUrl, which then goes out with the subscription on
        /// the next submit.
        /// </summary>
        private async System.Threading.Tasks.Task UploadDocumentAsync(Microsoft.AspNetCore.Components.Forms.InputFileChangeEventArgs e)
        {
            try
            {
                DocumentUploadSpinner = true;

                CYRODEX.Shared.Scoms.DtoForFileUpload uploadRequest = new()
                {
                    RequestFor = CYRODEX.Shared.Enum.FileRequestFor.SubscriptionDocument,
                    Value = System.Guid.NewGuid().ToString(),
                    CreatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId,
                    UpdatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId,
                    LastUpdatedDateTime = System.DateTime.UtcNow,
                    CreatedDateTime = System.DateTime.UtcNow
                };

                // Uses the file event data directly as the upload source, together with the
                // request metadata.
                var response = await FileUploadService.UploadV2Async(e, uploadRequest);

                if (response.IsSuccess)
                {
                    SubscriptionDetail.DocUrl = response.MediaUrl;
                    ToastService.ShowSuccess("Document uploaded successfully!");
                }
                else
                {
                    ToastService.ShowError(response.Message, true);
                }
            }
            catch (System.Net.Http.HttpRequestException ex)
            {
                Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
            }
            catch (System.Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                // Cleared on every outcome, including failures.
                DocumentUploadSpinner = false;
            }
        }

        /// <summary>
        /// Steps run in a fixed order: validate, record a payment transaction to get its id and
        /// token, save the subscription carrying that id, then submit the payment form. Any failure
        /// returns before the later steps, so the gateway is reached only after both saves succeed.
        /// </summary>
        private async System.Threading.Tasks.Task SubmitPaymentAsync()
        {
            try
            {
                // Validate payment transaction details
                if ((int)SubscriptionDetail.SubscriptionType <= 0)
                {
                    ToastService.ShowError("Please select subscription type!", true);
                    return;
                }

                if ((int)SubscriptionDetail.PaymentMethod < 0)
                {
                    ToastService.ShowError("Please select payment method!", true);
                    return;
                }

                // Amount is the same sum the Net Amount box shows, scaled by 100 and truncated to
                // int; for example 6000 + 780 + 3500 gives 1028000. TxnDate is the local Gregorian
                // date as dd-MM-yyyy, while SaveDate is the Nepali date.
                ShowPaymentSpinner = true;

                // Set payment transaction details
                CYRODEX.Shared.Payment.ConnectIps.PaymentTransactionDto paymentTransaction = new()
                {
                    CreatedBy = ScomsConfig.AllevikStaffId,
                    LastUpdatedBy = ScomsConfig.AllevikStaffId,
                    SaveDate = NepDate.NepaliDate.Now.ToString(),
                    Amount = (int)((SubscriptionDetail.InvoiceAmount + SubscriptionDetail.TaxAmount + SubscriptionDetail.Balance) * 100), // Convert to paisa
                    Remarks = "Subscription Payment for ScomsERP through online",
                    TenantId = ScomsConfig.AllevikTenantId,
                    CreatedDateTime = System.DateTime.UtcNow,
                    LastUpdatedDateTime = System.DateTime.UtcNow,
                    MerchantId = ScomsConfig.PgMerchantId,
                    AppId = ScomsConfig.PgAppId,
                    AppName = ScomsConfig.PgAppName,
                    TxnDate = System.DateTime.Now.ToString("dd-MM-yyyy"),
                    TxnCrncy = "NPR",
                    Particulars = "Payment for Software",
                    YearId = ScomsConfig.UserYear,
                    OfficeId = (short)ScomsConfig.AllevikOfficeId,
                    OrgnTypes = CYRODEX.Shared.Enum.OrgnTypes.ClassBased
                };

                // Submit transaction details to backend server to get transaction id before navigating to payment gateway
                CYRODEX.Shared.Payment.ConnectIps.PaymentTransactionResponseDto paymentTransactionResponse = await PaymentClient.SubmitPaymentTransactionAsync(paymentTransaction);

                // Stops before the subscription is saved, so no subscription is stored without a
                // transaction id.
                if (paymentTransactionResponse.IsSuccess is false)
                {
                    ToastService.ShowError(paymentTransactionResponse.Message, true);
                    return;
                }
                // The transaction id links the saved subscription to this payment. The created and
                // updated stamps here use the configured staff id.
                SubscriptionDetail.TransactionId = paymentTransactionResponse.TransactionId;
                SubscriptionDetail.CreatedBy = ScomsConfig.AllevikStaffId;
                SubscriptionDetail.LastUpdatedBy = ScomsConfig.AllevikStaffId;
                SubscriptionDetail.AccountId = AccountId;

                //submit the subscription detail
                CYRODEX.Shared.Dtos.Response.Response subscriptionResponse = await SubscriptionClient.SubmitSubscriptionAsync(SubscriptionDetail);
                // Only after this save succeeds is the gateway request built from the transaction,
                // the returned id and the token, and passed to PaymentFormRef.
                if (subscriptionResponse.IsSuccess is false)
                {
                    ToastService.ShowError(subscriptionResponse.Message, true);
                    return;
                }

                // Set the details to pass into the PaymentRequestDto
                CYRODEX.Shared.Payment.ConnectIps.PaymentRequestDto paymentRequest = new()
                {
                    MerchantId = paymentTransaction?.MerchantId,
                    AppId = paymentTransaction?.AppId,
                    AppName = paymentTransaction?.AppName,
                    TxnId = paymentTransactionResponse.TransactionId,
                    TxnDate = paymentTransaction?.TxnDate,
                    TxnCrncy = "NPR",
                    TxnAmt = paymentTransaction?.Amount ?? 0,
                    ReferenceId = paymentTransactionResponse?.TransactionId,
                    Remarks = paymentTransaction?.Remarks,
                    Particulars = paymentTransaction?.Particulars,
                    Token = paymentTransactionResponse?.Token,
                };

                //render the payment form and submit it to connect IPS
                await PaymentFormRef.NavigateToPaymentGatewayAsync(paymentRequest);
            }
            catch (System.Net.Http.HttpRequestException ex)
            {
                // HTTP failures at any step, including the gateway hand-off, end here and leave
                // the dialog open.
                Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
            }
            catch (System.Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                // Clears the overlay spinner once the hand-off call returns or any step fails.
                ShowPaymentSpinner = false;
            }
        }

        /// <summary>
        /// Updates the subscription details when the date is selected.
        /// </summary>
        /// <param name="startDate"></param>
        private void SelectedDateChanged(string startDate)
        {
            // Moves the end date to match the new start and current type. It recalculates even for
            // Data, replacing that invoice with price × students.
            SubscriptionDetail.StartDate = startDate;
            SubscriptionDetail.EndDate = GenerateEndDateString(startDate, SubscriptionDetail.SubscriptionType);
            CalculateInvoiceAmtAndTax(SubscriptionDetail);
        }

        private void OnSubscriptionPriceChanged(decimal subscriptionPrice)
        {
            // For Data the manually entered invoice is kept; other types recompute invoice and
            // tax.
            SubscriptionDetail.SubscriptionPrice = subscriptionPrice;
            if (SubscriptionDetail.SubscriptionType != CYRODEX.Shared.Enum.SubscriptionType.Data)
            {
                CalculateInvoiceAmtAndTax(SubscriptionDetail);
            }
        }

        private void OnStudentNoChanged(int noOfStudent)
        {
            // Student count feeds the price × students product for every type except Data.
            SubscriptionDetail.NosOfStudent = noOfStudent;
            if (SubscriptionDetail.SubscriptionType != CYRODEX.Shared.Enum.SubscriptionType.Data)
            {
                CalculateInvoiceAmtAndTax(SubscriptionDetail);
            }
        }

        private void IsTrialChanged(bool isTrial)
        {
            // Checking trial zeroes invoice and tax; unchecking recomputes them from price ×
            // students, whatever the type.
            SubscriptionDetail.IsTrial = isTrial;
            CalculateInvoiceAmtAndTax(SubscriptionDetail);
        }

        /// <summary>
        /// The dialog is always shown as a 400px panel, with the payment spinner emitted ahead of
        /// it only while a payment is in progress.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            if (ShowPaymentSpinner)
            {
                builder.OpenComponent<Allevik.Scoms.Shared.Components.Spinner.ScomsSpinner>(0);
                builder.AddAttribute(1, "Centered", true);
                builder.AddAttribute(2, "Label", "Loading...");
                builder.CloseComponent();
            }

            builder.OpenComponent<Allevik.Scoms.Shared.Components.Dialog.ScomsDialog>(3);
            builder.AddAttribute(4, "ShowDialog", true);
            builder.AddAttribute(5, "ShowAsPanel", true);
            // Closing from the dialog's own control passes no argument, so the parent receives
            // false.
            builder.AddAttribute(6, "OnClose", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, () => OnClose.InvokeAsync()));
            builder.AddAttribute(7, "Width", "400px");
            builder.AddAttribute(8, "Title", (Microsoft.AspNetCore.Components.RenderFragment)(titleBuilder =>
                titleBuilder.AddContent(0, SubscriptionId > 0 ? "Update Subscription" : "Renew")));
            // Body and footer are supplied as methods, so each render reads the current
            // SubscriptionDetail and flags.
            builder.AddAttribute(9, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)RenderDialogBody);
            builder.AddAttribute(10, "FooterTemplate", (Microsoft.AspNetCore.Components.RenderFragment)RenderDialogFooter);
            builder.CloseComponent();
        }

        private void RenderDialogBody(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            // While loading, the body is only a spinner, so no field reads a half-built
            // SubscriptionDetail.
            if (ShowSpinner)
            {
                builder.OpenComponent<Allevik.Scoms.Shared.Components.Spinner.ScomsSpinner>(0);
                builder.CloseComponent();
                return;
            }

            builder.OpenElement(1, "div");

            // New-entry fields are all editable. Start date, price, students and trial each route
            // through a handler that keeps end date or totals consistent.
            if (NewEntry)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "mb-2");
                builder.AddMarkupContent(4, "<label class=\"scoms-label\">Start Date<span class=\"text-danger\">*</span></label>");
                builder.OpenComponent<Allevik.Scoms.Shared.Components.Calendar.DatePickerComponent>(5);
                builder.AddAttribute(6, "SelectedDate", SubscriptionDetail.StartDate);
                builder.AddAttribute(7, "OnSelect", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, SelectedDateChanged));
                builder.CloseComponent();
                builder.CloseElement();

                // New entries may pick Data; renewals cannot.
                AddSubscriptionTypeDropdown(builder, 8, includeData: true);
                AddNumericTextBox<decimal>(builder, 9, "Price", SubscriptionDetail.SubscriptionPrice,
                    value => SubscriptionDetail.SubscriptionPrice = value, required: true, onInput: OnSubscriptionPriceChanged);
                AddNumericTextBox<int>(builder, 10, "No. of Students", SubscriptionDetail.NosOfStudent,
                    value => SubscriptionDetail.NosOfStudent = value, required: true, onInput: OnStudentNoChanged);
                AddNumericTextBox<int>(builder, 11, "Grace Period (Days)", SubscriptionDetail.GraceDays,
                    value => SubscriptionDetail.GraceDays = value, required: true);

                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "mb-2");
                builder.OpenComponent<Allevik.Scoms.Shared.Components.Checkbox.ScomsCheckbox>(14);
                builder.AddAttribute(15, "Checked", SubscriptionDetail.IsTrial);
                builder.AddAttribute(16, "Label", "Trial");
                builder.AddAttribute(17, "CheckedChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, IsTrialChanged));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // Renewals show the price read-only; it changes only through the subscription type
            // dropdown.
            if (!NewEntry)
            {
                AddSubscriptionTypeDropdown(builder, 18, includeData: false);
                AddNumericTextBox<decimal>(builder, 19, "Price", SubscriptionDetail.SubscriptionPrice,
                    value => SubscriptionDetail.SubscriptionPrice = value, readOnly: true);
            }

            // Outstanding balance appears only when positive, and the net amount label below
            // changes with it.
            if (SubscriptionDetail.Balance > 0)
            {
                AddNumericTextBox<decimal>(builder, 20, "Outstanding Balance", SubscriptionDetail.Balance,
                    value => SubscriptionDetail.Balance = value, readOnly: true);
            }

            if (!NewEntry)
            {
                // Active students are read-only in renewal mode, taken from the dashboard count.
                AddNumericTextBox<int>(builder, 21, "Active Students", SubscriptionDetail.NosOfStudent,
                    value => SubscriptionDetail.NosOfStudent = value, readOnly: true, required: true);
            }

            // Editable only for a Data type in new-entry mode; in every other case the invoice is
            // computed and shown read-only.
            AddNumericTextBox<decimal>(builder, 22, "Invoice Amount", SubscriptionDetail.InvoiceAmount,
                value => SubscriptionDetail.InvoiceAmount = value,
                readOnly: SubscriptionDetail.SubscriptionType != CYRODEX.Shared.Enum.SubscriptionType.Data || !NewEntry,
                onInput: OnInvoiceAmtChanged);
            AddNumericTextBox<decimal>(builder, 23, "Tax", SubscriptionDetail.TaxAmount,
                value => SubscriptionDetail.TaxAmount = value, readOnly: true);

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "mb-2");
            builder.OpenComponent<Allevik.Scoms.Shared.Components.TextBox.ScomsTextBox>(26);
            builder.AddAttribute(27, "FloatingLabel", true);
            builder.AddAttribute(28, "Label", "Expires On");
            builder.AddAttribute(29, "ReadOnly", true);
            builder.AddAttribute(30, "Value", SubscriptionDetail.EndDate);
            builder.AddAttribute(31, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, value => SubscriptionDetail.EndDate = value));
            builder.CloseComponent();
            builder.CloseElement();

            // Net amount is invoice + tax + balance, computed on each render; passing null for the
            // value-changed handler leaves it without two-way binding.
            AddNumericTextBox<decimal>(builder, 32,
                SubscriptionDetail.Balance > 0 ? "Net Amount (Including Outstanding)" : "Net Amount",
                SubscriptionDetail.InvoiceAmount + SubscriptionDetail.TaxAmount + SubscriptionDetail.Balance,
                null, readOnly: true);

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "mb-2");
            builder.OpenComponent<Allevik.Scoms.Shared.Components.DropdDownList.ScomsDropdownList<CYRODEX.Shared.ScomsInventory.SubscriptionPaymentMethod, string>>(35);
            builder.AddAttribute(36, "FloatingLabel", true);
            builder.AddAttribute(37, "Label", "Payment Method");
            builder.AddAttribute(38, "EnableFilter", true);
            // Items are the enum's member names; GetItemValue parses each name back and
            // GetItemText shows the enum's description.
            builder.AddAttribute(39, "DataSource", (System.Collections.Generic.IEnumerable<string>)System.Enum.GetNames(typeof(CYRODEX.Shared.ScomsInventory.SubscriptionPaymentMethod)));
            builder.AddAttribute(40, "GetItemValue", new System.Func<string, CYRODEX.Shared.ScomsInventory.SubscriptionPaymentMethod>(ParsePaymentMethod));
            builder.AddAttribute(41, "GetItemText", new System.Func<string, string>(item => CYRODEX.Shared.Enum.EnumHelper.GetDescription(ParsePaymentMethod(item))));
            builder.AddAttribute(42, "Placeholder", "Payment Method");
            builder.AddAttribute(43, "SelectedValue", SubscriptionDetail.PaymentMethod);
            builder.AddAttribute(44, "SelectedValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<CYRODEX.Shared.ScomsInventory.SubscriptionPaymentMethod>(this, value => SubscriptionDetail.PaymentMethod = value));
            builder.CloseComponent();
            builder.CloseElement();

            if (NewEntry)
            {
                // Master ID is shown and bound only for new entries.
                AddNumericTextBox<int>(builder, 45, "Master ID", SubscriptionDetail.MasterId,
                    value => SubscriptionDetail.MasterId = value);
            }

            // A bank transfer shows the slip upload and the receiving bank details from
            // ScomsConfig.AllevikBankInfo.
            if (SubscriptionDetail.PaymentMethod == CYRODEX.Shared.ScomsInventory.SubscriptionPaymentMethod.BankTransfer)
            {
                builder.OpenElement(46, "div");
                builder.AddAttribute(47, "class", "mb-2");
                builder.OpenComponent<Allevik.Scoms.Shared.Components.FileUpload.ScomsFileUpload<System.Collections.Generic.IReadOnlyList<Microsoft.AspNetCore.Components.Forms.IBrowserFile>>>(48);
                builder.AddAttribute(49, "Accept", ".jpg,.jpeg,.png");
                builder.AddAttribute(50, "UploadButtonText", "Browse File");
                builder.AddAttribute(51, "OnFilesChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Forms.InputFileChangeEventArgs>(this, UploadDocumentAsync));
                builder.AddAttribute(52, "SelectedTemplate", (Microsoft.AspNetCore.Components.RenderFragment<System.Collections.Generic.IReadOnlyList<Microsoft.AspNetCore.Components.Forms.IBrowserFile>>)(files => fileBuilder =>
                {
                    // Lists the names of the files chosen in the upload control below it.
                    foreach (Microsoft.AspNetCore.Components.Forms.IBrowserFile file in files)
                    {
                        fileBuilder.OpenElement(0, "p");
                        fileBuilder.AddAttribute(1, "class", "text-center");
                        fileBuilder.AddContent(2, file?.Name);
                        fileBuilder.CloseElement();
                    }
                }));
                builder.CloseComponent();
                builder.AddMarkupContent(53, "<p class=\"text-danger\">*Please upload the bank transfer slip.</p>");
                builder.CloseElement();

                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "alert alert-warning d-flex gap-2");
                builder.AddAttribute(56, "role", "alert");
                builder.AddAttribute(57, "style", "align-items: center;");
                builder.AddMarkupContent(58, "<div class=\"logo-container\"><img src=\"/images/allevik-qr.jpg\" alt style=\"height: 140px;\"></div>");
                builder.OpenElement(59, "div");
                builder.OpenElement(60, "p");
                builder.AddMarkupContent(61, "<strong>Bank Name:</strong> ");
                builder.AddContent(62, ScomsConfig.AllevikBankInfo?.BankName);
                builder.AddMarkupContent(63, "<br>");
                builder.AddMarkupContent(64, "<strong>Account Name:</strong> ");
                builder.AddContent(65, ScomsConfig.AllevikBankInfo?.AccountName);
                builder.AddMarkupContent(66, "<br>");
                builder.AddMarkupContent(67, "<strong>Account No.:</strong> ");
                builder.AddContent(68, ScomsConfig.AllevikBankInfo?.AccountNo);
                builder.AddMarkupContent(69, "<br>");
                builder.AddMarkupContent(70, "<strong>Branch Name:</strong> ");
                builder.AddContent(71, ScomsConfig.AllevikBankInfo?.BranchName);
                builder.AddMarkupContent(72, "<br>");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// With ConnectIps selected, the footer renders the payment form, whose submit runs
        /// SubmitPaymentAsync, in place of the save button. Any other method gets a button that
        /// saves directly.
        /// </summary>
        private void RenderDialogFooter(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex align-items-center justify-content-end gap-1 flex-grow-1");

            if (SubscriptionDetail.PaymentMethod == CYRODEX.Shared.ScomsInventory.SubscriptionPaymentMethod.ConnectIps)
            {
                builder.OpenComponent<Allevik.Scoms.Shared.Components.Payment.ConnectIpsFormComponent>(2);
                builder.AddAttribute(3, "SubmitPaymentFormAsync", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, SubmitPaymentAsync));
                // Keeps PaymentFormRef pointing at this form instance for SubmitPaymentAsync.
                builder.AddComponentReferenceCapture(4, component => PaymentFormRef = (Allevik.Scoms.Shared.Components.Payment.ConnectIpsFormComponent)component);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<Allevik.Scoms.Shared.Components.Button.ScomsButton>(5);
                builder.AddAttribute(6, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => SubmitSubscriptionAsync(true)));
                // Recomputed on every render from DisablePrimaryButton, so loading, saving or an
                // unselected type or method blocks the click.
                builder.AddAttribute(7, "IsDisabled", DisablePrimaryButton());
                builder.AddAttribute(8, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(content => content.AddContent(0, PrimaryBtnText)));
                builder.CloseComponent();
            }

            builder.OpenComponent<Allevik.Scoms.Shared.Components.Button.ScomsButton>(9);
            builder.AddAttribute(10, "ButtonClass", "btn-danger");
            // Cancel goes through SubmitSubscriptionAsync with false, which closes without saving.
            builder.AddAttribute(11, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => SubmitSubscriptionAsync(false)));
            builder.AddAttribute(12, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(content => content.AddContent(0, "Cancel")));
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// The region gives the inner sequence numbers their own scope, so the helper can be
        /// emitted at different outer positions with the same inner numbers.
        /// </summary>
        private void AddSubscriptionTypeDropdown(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder, int sequence, bool includeData)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mb-2");
            builder.OpenComponent<Allevik.Scoms.Shared.Components.DropdDownList.ScomsDropdownList<CYRODEX.Shared.Enum.SubscriptionType, string>>(2);
            builder.AddAttribute(3, "FloatingLabel", true);
            builder.AddAttribute(4, "Label", "Subscription Type");
            builder.AddAttribute(5, "EnableFilter", true);
            builder.AddAttribute(6, "SelectedValue", SubscriptionDetail.SubscriptionType);
            builder.AddAttribute(7, "SelectedValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<CYRODEX.Shared.Enum.SubscriptionType>(this, OnSubscriptionTypeChanged));
            // Trial is never offered; Data is offered only when includeData is true.
            builder.AddAttribute(8, "DataSource", System.Linq.Enumerable.Where(
                System.Enum.GetNames(typeof(CYRODEX.Shared.Enum.SubscriptionType)),
                name => name != CYRODEX.Shared.Enum.SubscriptionType.Trial.ToString()
                    && (includeData || name != CYRODEX.Shared.Enum.SubscriptionType.Data.ToString())));
            builder.AddAttribute(9, "GetItemValue", new System.Func<string, CYRODEX.Shared.Enum.SubscriptionType>(ParseSubscriptionType));
            builder.AddAttribute(10, "GetItemText", new System.Func<string, string>(item => CYRODEX.Shared.Enum.EnumHelper.GetDescription(ParseSubscriptionType(item))));
            builder.AddAttribute(11, "Placeholder", "Subscription Type");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The region scopes inner sequence numbers per call. Optional attributes are skipped but
        /// keep their fixed numbers, so the order stays increasing. A null valueChanged leaves the
        /// box with no ValueChanged binding.
        /// </summary>
        private void AddNumericTextBox<TValue>(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder, int sequence, string label, TValue value,
            System.Action<TValue> valueChanged, bool readOnly = false, bool required = false, System.Action<TValue> onInput = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mb-2");
            builder.OpenComponent<Allevik.Scoms.Shared.Components.NumericTextBox.ScomsNumericTextBox<TValue>>(2);
            builder.AddAttribute(3, "FloatingLabel", true);
            builder.AddAttribute(4, "Label", label);
            if (readOnly)
            {
                builder.AddAttribute(5, "ReadOnly", true);
            }
            if (required)
            {
                builder.AddAttribute(6, "EnableRequiredSymbol", true);
            }
            if (onInput != null)
            {
                builder.AddAttribute(7, "OnInput", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<TValue>(this, onInput));
            }
            builder.AddAttribute(8, "Value", value);
            if (valueChanged != null)
            {
                builder.AddAttribute(9, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<TValue>(this, valueChanged));
            }
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Enum.Parse throws on an unknown name; the dropdowns pass names taken from Enum.GetNames
        /// of the same enum.
        /// </summary>
        private static CYRODEX.Shared.Enum.SubscriptionType ParseSubscriptionType(string item) =>
            (CYRODEX.Shared.Enum.SubscriptionType)System.Enum.Parse(typeof(CYRODEX.Shared.Enum.SubscriptionType), item);

        /// <summary>
        /// Same as ParseSubscriptionType, for the payment method enum used by its dropdown.
        /// </summary>
        private static CYRODEX.Shared.ScomsInventory.SubscriptionPaymentMethod ParsePaymentMethod(string item) =>
            (CYRODEX.Shared.ScomsInventory.SubscriptionPaymentMethod)System.Enum.Parse(typeof(CYRODEX.Shared.ScomsInventory.SubscriptionPaymentMethod), item);
    }
}
