/*
 * Handles the export, invoice reversal, view switching and payment QR parts of the student profile
 * transaction view. For grid-backed views, export builds a header block, column list, row
 * projection and totals row from the grid that matches TransactionType and hands them to
 * ExportService. The online payments and external statements views pass export to their child
 * components instead. Reversal is a sequence: OpenReverseTransactionPanel seeds InvoiceReverse and
 * the panel state, InvoiceItemChecked edits its DetailIds, and ReverseTransactionAsync submits it
 * and then refreshes the data.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.StudentTransaction;
using NepDate;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Utilities;
using System.Net.Http;

namespace Allevik.Scoms.Students.Components.StudentProfile
{
    public partial class StudentProfileTransactionComponent : ComponentBase
    {
        #region Private methods

        /// <summary>
        /// Builds the export payload from the grid that matches the current TransactionType. It
        /// reads SortedDataSource, so exported rows keep the grid's current sort order. Every
        /// branch uses the same five-row student header taken from PdfStudentInfo. If the grid or
        /// its source is null, the row list and the sum texts come out null.
        /// </summary>
        private (string[][], List<string>, List<object>, object) PrepareExportData()
        {
            string[][] headerDetails;
            List<string> columns;
            List<object> data;
            object totalRow;

            switch (TransactionType)
            {
                case StudentProfileTransactionType.Statements:
                    headerDetails =
                    [
                        ["Student ID", PdfStudentInfo?.Id.ToString()],
                        ["Section", PdfStudentInfo?.SectionName],
                        ["Name", PdfStudentInfo?.StudentName],
                        ["Roll No.", PdfStudentInfo?.RollNo.ToString()],
                        ["Class", PdfStudentInfo?.ClassName]
                    ];

                    data = StudentStatementsGridView?.SortedDataSource?.Select(x => new { Date = x.SaveDate, AccountName = x.AccountName, DrAmt = x.DrAmount, CrAmt = x.CrAmount, Discount = x.Discount, Balance = x.Balance, Remarks = x.Remarks }).ToList<object>();
                    // Headings are listed in the same order as the properties projected above, one
                    // heading per property.
                    columns = ["Date", "Account Name", "Dr Amount", "Cr Amount", "Discount", "Balance", "Remarks"];
                    // The totals row reuses the row shape. Text columns are blank, and each
                    // numeric column holds its column sum as a string.
                    totalRow = new { Date = "Total", AccountName = "", DrAmount = StudentStatementsGridView?.SortedDataSource?.Sum(x => x.DrAmount).ToString(), CrAmount = StudentStatementsGridView?.SortedDataSource?.Sum(x => x.CrAmount).ToString(), Discount = StudentStatementsGridView?.SortedDataSource?.Sum(x => x.Discount).ToString(), Balance = StudentStatementsGridView?.SortedDataSource?.Sum(x => x.Balance).ToString(), Remarks = "" };
                    break;

                case StudentProfileTransactionType.DiscountReport:
                    headerDetails =
                    [
                       ["Student ID", PdfStudentInfo?.Id.ToString()],
                        ["Section", PdfStudentInfo?.SectionName],
                        ["Name", PdfStudentInfo?.StudentName],
                        ["Roll No.", PdfStudentInfo?.RollNo.ToString()],
                        ["Class", PdfStudentInfo?.ClassName]
                    ];

                    // This projection carries only Discount as a number, so the totals row below
                    // sums just that column.
                    data = DiscountReportsGridView?.SortedDataSource?.Select(x => new { Ref = x.Ref, SaveDate = x.SaveDate, RefNo = x.RefNo, MonthName = x.MonthName, Discount = x.Discount, Remarks = x.Remarks }).ToList<object>();
                    columns = ["Ref", "Date", "Ref No.", "Month", "Discount", "Remarks"];
                    totalRow = new { Ref = "Total", SaveDate = "", RefNo = "", MonthName = "", Discount = DiscountReportsGridView?.SortedDataSource?.Sum(x => x.Discount).ToString(), Remarks = "" };
                    break;

                default:
                    headerDetails =
                        [
                          ["Student ID", PdfStudentInfo?.Id.ToString()],
        ["Section", PdfStudentInfo?.SectionName],
        ["Name", PdfStudentInfo?.StudentName],
        ["Roll No.", PdfStudentInfo?.RollNo.ToString()],
        ["Class", PdfStudentInfo?.ClassName]
                        ];

                    data = StudentTransactionsGridView?.SortedDataSource?.Select(x => new { RefNo = x.RefNo, Ref = x.Ref, SaveDate = x.SaveDate, DrAmt = x.DrAmount, CrAmt = x.CrAmount, Disc = x.Discount, Balance = x.Balance, Remarks = x.Remarks }).ToList<object>();
                    columns = ["Ref No", "Ref", "Date", "Dr Amount", "Cr Amount", "Discount", "Balance", "Remarks"];
                    // The Balance total is computed as Dr minus Cr minus Discount rather than by
                    // summing the row balances. For example, Dr 5000, Cr 3000 and Discount 500
                    // give 1500. The nullable casts make the whole expression null when the source
                    // is null, and a null Nullable prints as empty text.
                    totalRow = new { RefNo = "Total", Ref = "", SaveDate = "", DrAmount = StudentTransactionsGridView?.SortedDataSource?.Sum(x => x.DrAmount).ToString(), CrAmount = StudentTransactionsGridView?.SortedDataSource?.Sum(x => x.CrAmount).ToString(), Discount = StudentTransactionsGridView?.SortedDataSource?.Sum(x => x.Discount).ToString(), Balance = (StudentTransactionsGridView?.SortedDataSource?.Sum(x => (decimal?)x.DrAmount) - StudentTransactionsGridView?.SortedDataSource?.Sum(x => (decimal?)x.CrAmount) - StudentTransactionsGridView?.SortedDataSource?.Sum(x => (decimal?)x.Discount)).ToString(), Remarks = "" };
                    break;
            }

            return (headerDetails, columns, data, totalRow);

        }

        private async Task ExportToPdfAsync()
        {

            // The default branch covers Statements, DiscountReport and the plain transaction list,
            // all exported in landscape from locally prepared data.
            switch (TransactionType)
            {
                case StudentProfileTransactionType.OnlinePayments:
                    OnlinePaymentsComponent?.ExportToPdfAsync()
                        .ConfigureAwait(false);
                    break;

                case StudentProfileTransactionType.ExternalStatements:
                    ExternalStatementsComponent?.ExportToPdfAsync()
                        .ConfigureAwait(false);
                    break;

                default:

                    var (headerDetails, columns, data, totalRow) = PrepareExportData();

                    await ExportService.ExportToPdfAsync(columns: columns, data: data, totalRow: totalRow, headerDetails: headerDetails, landscape: true)
                        .ConfigureAwait(false);
                    break;
            }
        }

        private async Task ExportToExcelAsync()
        {

            switch (TransactionType)
            {
                case StudentProfileTransactionType.OnlinePayments:
                    OnlinePaymentsComponent?.ExportToExcelAsync()
                        .ConfigureAwait(false);
                    break;

                case StudentProfileTransactionType.ExternalStatements:
                    ExternalStatementsComponent?.ExportToExcelAsync()
                        .ConfigureAwait(false);
                    break;

                default:

                    var (headerDetails, columns, data, totalRow) = PrepareExportData();
                    // Only Statements gets the Student_Statement prefix; DiscountReport and the
                    // transaction list both use Student_Transactions. Today's date is converted to
                    // the Nepali calendar through NepDate.
                    var fileName = TransactionType == StudentProfileTransactionType.Statements ? $"Student_Statement_{DateTime.Now.ToNepaliDate()}" : $"Student_Transactions_{DateTime.Now.ToNepaliDate()}";
                    await ExportService.ExportToExcelAsync(columns: columns, data: data, fileName: fileName, totalRow: totalRow, headerDetails: headerDetails)
                        .ConfigureAwait(false);
                    break;
            }
        }

        private bool DisableExportBtn()
        {
            // The OnlinePayments and ExternalStatements views defer to their child components.
            // Every other view checks the grid it shows, so export stays disabled whenever that
            // grid has no rows.
            if (TransactionType == StudentProfileTransactionType.OnlinePayments && OnlinePaymentsComponent is not null)
            {
                return OnlinePaymentsComponent?.DisableExportBtn() ?? true;
            }

            // With the null-conditional chain, `!x?.Any()` is null when the grid or its source is
            // missing, so `?? true` keeps export disabled in that case as well.
            return TransactionType switch
            {
                StudentProfileTransactionType.Statements => !StudentStatementsGridView?.SortedDataSource?.Any() ?? true,
                StudentProfileTransactionType.DiscountReport => !DiscountReportsGridView?.SortedDataSource?.Any() ?? true,
                StudentProfileTransactionType.ExternalStatements => ExternalStatementsComponent?.DisableExportBtn() ?? true,
                _ => !StudentTransactionsGridView?.SortedDataSource?.Any() ?? true
            };
        }

        private async Task OnTransactionsItemClickedAsync(DtoForStudentTransactions transaction)
        {
            // When the action buttons are shown, a row click does nothing; details open only when
            // they are hidden.
            if (ShowActionButtons)
                return;

            await TransactionDetailsAsync(transaction.MasterId, transaction.Ref, ClassId)
                .ConfigureAwait(false);
        }

        private void OpenReverseTransactionPanel(DtoForStudentTransactions transaction)
        {
            // Each opening resets the button state and text, so a previous attempt's
            // "Reversing..." state does not carry over. Each opening also defaults to reversing
            // the whole invoice.
            ShowReverseTransactionPanel = true;
            DisableReverseTransactionPrimaryBtn = false;
            ReverseTransactionPrimaryBtnText = "Reverse";
            ReverseEntireInvoice = true;
            // A new request object is created on each opening. A Ref of "B" maps to a book invoice
            // and any other Ref maps to a monthly invoice. A missing staff id falls back to 0.
            InvoiceReverse = new()
            {
                MasterId = transaction?.MasterId ?? 0,
                UserId = AuthResponse?.EmployeeInfo?.StaffId ?? 0,
                OfficeId = OfficeId,
                YearId = YearId,
                LoginUserId = AuthResponse?.UserId,
                IntimationType = transaction.Ref == "B" ? IntimationType.BookInvoice : IntimationType.MonthlyInvoice
            };

            // The transaction's class id is kept in its own field; it is not part of the reversal
            // request.
            ClassIdForInvoiceReverse = transaction.ClassId;

        }

        private async Task ReverseTransactionAsync(bool status)
        {
            // A false status means the panel was dismissed, so it closes without sending any
            // request.
            if (!status)
            {
                ShowReverseTransactionPanel = false;
                return;
            }

            try
            {
                DisableReverseTransactionPrimaryBtn = true;
                ReverseTransactionPrimaryBtnText = "Reversing...";

                // A partial reversal needs at least one selected detail id. Returning here still
                // runs the finally block, which re-enables the button.
                if (!ReverseEntireInvoice && !InvoiceReverse.DetailIds.Any())
                {
                    ToastService.ShowError("Please select at least one item to reverse or select entire invoice option");
                    return;
                }

                Response? response = await TransactionClient.ReverseTransactionAsync(InvoiceReverse)
                    .ConfigureAwait(false);

                // On a failed response the panel stays open with the server message, so the user
                // can adjust and retry.
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }

                ToastService.ShowSuccess("Transaction reversed successfully");

                ShowReverseTransactionPanel = false;

                // The panel is closed before the refresh, so the reload happens after the dialog
                // is gone.
                await RefreshTransactionAsync()
                    .ConfigureAwait(false);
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
                // This runs on every path, including validation failures and exceptions, and
                // restores the primary button to its idle state.
                DisableReverseTransactionPrimaryBtn = false;
                ReverseTransactionPrimaryBtnText = "Reverse";
            }
        }

        /// <summary>
        /// Keeps InvoiceReverse.DetailIds in step with the checkboxes; these ids are used only when
        /// the entire-invoice option is off.
        /// </summary>
        private void InvoiceItemChecked(bool isChecked, int detailId)
        {
            if (isChecked)
            {
                InvoiceReverse.DetailIds.Add(detailId);
            }
            else
            {
                InvoiceReverse.DetailIds.Remove(detailId);
            }
        }

        private async Task TransactionTypeChangedAsync(StudentProfileTransactionType transactionType)
        {
            TransactionType = transactionType;

            if (transactionType == StudentProfileTransactionType.ExternalStatements)
            {
                // Finds the display year whose AyearId matches the user's configured year, then
                // builds Nepali date strings from it.
                var year = Years.FirstOrDefault(x => x.AyearId == ScomsConfig.UserYear)?.SYear;

                var startDate = new NepaliDate(year + "/01/01");
                var endMonth = new NepaliDate(year + "/12/01");
                // The range starts on the first day of month 1. It ends today if the current
                // Nepali year equals that year, and otherwise on the last day of month 12. For
                // example, with SYear 2080 viewed in 2081, the range is 2080/01/01 to
                // 2080/12/MonthEndDay. endMonth exists only to read that month's last day.
                var endDate = NepaliDate.Now.Year == startDate.Year ? NepaliDate.Now : new NepaliDate(year + "/12/" + endMonth.MonthEndDay);

                FromDate = startDate.ToString();
                ToDate = endDate.ToString();
            }

            // These two views load their own data through child components, so the shared refresh
            // is skipped for them.
            if (TransactionType is StudentProfileTransactionType.OnlinePayments or StudentProfileTransactionType.ExternalStatements)
                return;

            await RefreshTransactionAsync()
                .ConfigureAwait(false);
        }

        private async Task GenerateQrCodeAsync()
        {
            // The dialog and spinner are rendered first, so the user sees progress while the code
            // is generated.
            ShowQrDialog = true;
            ShowQrSpinner = true;
            await InvokeAsync(StateHasChanged)
                .ConfigureAwait(false);

            // The tenant gateway settings supply the QR fields, and the terminal id and name carry
            // the student's id and name.
            PaymentQrGeneratorDto paymentQrRequest = new()
            {
                BaseQrString = TenantPaymentGatewayConfiguration?.BaseQrString,
                StoreName = TenantPaymentGatewayConfiguration?.StoreNameForQr,
                Address = TenantPaymentGatewayConfiguration?.AddressForQr,
                PaymentString = TenantPaymentGatewayConfiguration?.PaymentStringForQr,
                TerminalId = StudentId.ToString(),
                TerminalName = StudentName
            };

            // Task.Run moves the synchronous generator off the calling context. The result is then
            // shown by the second render below.
            PaymentQrResponse = await Task.Run(() => PaymentQrGenerator.GenerateQrCode(paymentQrRequest))
                .ConfigureAwait(false);

            ShowQrSpinner = false;
            await InvokeAsync(StateHasChanged)
                .ConfigureAwait(false);
        }

        private void OnQrDialogClose(bool status)
        {
            ShowQrDialog = false;
            // The reminder toast appears on every close, whatever the status value.
            ToastService.ShowInfo("If your payment is successful, please contact with the office for confirmation.");
        }

        private async Task OnYearChangedAsync(DtoForStudentDetail studentDetail)
        {
            // Stores the detail chosen by the year selector, then reloads the account setups.
            StudentDetailForAccountSetup = studentDetail;
            await LoadStudentAccountSetupsAsync()
                .ConfigureAwait(false);
        }

        private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
        {
            // Forwards the picked range straight to the external statements component, with no
            // null check on it.
            await ExternalStatementsComponent.OnDateRangeChangedAsync(dateRange)
                .ConfigureAwait(false);
        }

        private IEnumerable<string> GetProfileTransactionType()
        {
            // Only users holding the "Orgn Admin" role see the ExternalStatements option. Names
            // come from the enum, so the list follows the enum's declaration order.
            return (UserRoles.Contains("Orgn Admin"))
                ? Enum.GetNames(typeof(StudentProfileTransactionType))
                : Enum.GetNames(typeof(StudentProfileTransactionType))
                    .Where(x => x != StudentProfileTransactionType.ExternalStatements.ToString());
        }

        #endregion Private methods
    }
}
