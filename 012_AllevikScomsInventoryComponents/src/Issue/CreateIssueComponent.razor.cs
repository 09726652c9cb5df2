/*
 * Code-behind for a Blazor dialog that builds or edits a stock issue to a department. On load it
 * reads the organisation info from local storage and fetches departments and out-stock items, plus
 * the existing issue when MasterId is positive. Clicking a stock row adds an issue line or bumps
 * an existing one, and each quantity, rate or removal change recomputes the issue total. On submit
 * it stamps audit and office fields, posts the issue, exports the returned voucher as a PDF, and
 * closes the dialog through CloseDialog.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Pos;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.ScomsInventory;
using CYRODEX.Shared.Tenant;
using NepDate.Extensions;
using CYRODEX.UI.Components.Interface;
using System.Net.Http.Json;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using Blazored.LocalStorage;
using Allevik.Scoms.Shared.Components.Calendar;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using CYRODEX.Client.Interface.Accounting;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Helper;
using CYRODEX.Shared.Dtos.Response;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;

namespace Allevik.Scoms.Inventory.Components.Issue
{
    public partial class CreateIssueComponent : ComponentBase
    {
        [Inject] public IPdfGenerationService PdfGenerationService { get; set; }
        [Inject] public IItemClient ItemClient { get; set; }
        [Inject] public IIssueClient IssueClient { get; set; }
        [Inject] public IJSRuntime JsRuntime { get; set; }
        [Inject] public IDepartmentClient DepartmentClient { get; set; }
        [Inject] public ILocalStorageService LocalStorageService { get; set; }
        [Inject] public IVoucherClient VoucherClient { get; set; }
        [Inject] public IPreviewer Previewer { get; set; }
        [Inject] public ITemplateDesignClient TemplateClient { get; set; }
        [Inject] public IToastService ToastService { get; set; }
        [Parameter] public EventCallback<bool> CloseDialog { get; set; }
        /// <summary>
        /// A positive value switches the component to edit mode: the title changes, the issue is
        /// loaded by this id, and CreatedBy is left untouched on save.
        /// </summary>
        [Parameter] public int MasterId { get; set; } = 0;

        public bool DisablePrimaryBtn { get; set; } = false;
        public bool ShowSpinner { get; set; } = false;
        public DtosForOrgnAuthResponse AuthResponse { get; set; }
        public List<DtoForStaffDepartment> Departments { get; set; }

        /// <summary>
        /// Rows offered for picking, loaded once at start for ScomsConfig.VOfficeId with
        /// TransactionStockType.Out.
        /// </summary>
        public IEnumerable<DtoForItems> IssueStocks { get; set; }

        public ScomsNumericTextBox<decimal> QuantityTextBox { get; set; }
        public string PrimaryBtnText { get; set; } = "Save";
        public string Title { get; set; }
        public DtoForIssueMasters Issue { get; set; } = new();
        public ScomsGridView<DtoForItems> ItemsGrid { get; set; }
        public ScomsTextBox SearchRef { get; set; }
        public bool ShowPdfSpinner { get; set; } = false;

        /// <summary>
        /// Each load step runs in one try, so a failure in an early call skips the later ones.
        /// ShowSpinner is cleared in finally, whatever the outcome.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                Title = MasterId > 0 ? "Edit Issue" : "Create Issue";

                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                
                Departments = await DepartmentClient.DepartmentsAsync().ConfigureAwait(false);
                IssueStocks = await ItemClient.GetSalableItemsWithStockAsync(ScomsConfig.VOfficeId, TransactionStockType.Out).ConfigureAwait(false);

                if (MasterId > 0)
                {
                    Issue = await IssueClient.GetIssueAsync(MasterId).ConfigureAwait(false);
                }
                else
                {
                    // For a new issue, the save date defaults to today converted to the Nepali
                    // calendar and stored as a string.
                    Issue.SaveDate = DateTime.Now.ToNepaliDate().ToString();
                }
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                ShowSpinner = false;
            }
        }

        private void OnSaveDateChanged(string date)
        {
            Issue.SaveDate = date;
        }


        /// <summary>
        /// Only Issue.Amount is set, as the sum of the line amounts; for lines of 100 and 50 it
        /// becomes 150.
        /// </summary>
        private void CalculateGrossAndNetAmt()
        {
            Issue.Amount = Issue.IssueDetails.Sum(x => x.Amount);
        }

        /// <summary>
        /// Discount and tax input recompute the same line-sum total.
        /// </summary>
        private void OnDiscountInput()
        {
            CalculateGrossAndNetAmt();
        }

        private void OnTaxInput()
        {
            CalculateGrossAndNetAmt();
        }

        private void RemoveItemFromGrid(DtoForIssueDetails item)
        {
            Issue.IssueDetails.Remove(item);
            CalculateGrossAndNetAmt();
        }


        private void OnGridQuantityInput(DtoForIssueDetails item)
        {
            // The line amount is quantity times rate, so 3 at 12.5 gives 37.5, before the issue
            // total is refreshed.
            item.Amount = item.Quantity * item.Rate;
            CalculateGrossAndNetAmt();
        }

        private void OnGridRateInput(DtoForIssueDetails item)
        {
            item.Amount = item.Quantity * item.Rate;
            CalculateGrossAndNetAmt();
        }




        /// <summary>
        /// A false status means the dialog was cancelled: it closes with false and nothing is
        /// saved.
        /// </summary>
        private async Task OnDialogSubmitAsync(bool status)
        {
            if ( status == false)
            {
                await CloseDialog.InvokeAsync(false).ConfigureAwait(false);
                return;
            }

            try
            {

                DisablePrimaryBtn = true;
                PrimaryBtnText = "Saving...";

                // Returning here still runs the finally block, so the button text and enabled
                // state are restored.
                if (Issue?.IssueDetails == null || !Issue.IssueDetails.Any())
                {
                    ToastService.ShowError("Please add items to purchase", true);
                    return;
                }

                // CreatedBy is set only when creating, while LastUpdatedBy is overwritten on every
                // save.
                if (MasterId <= 0)
                {
                    Issue!.CreatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId;
                }

                Issue.LastUpdatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId;
                Issue.YearId = ScomsConfig.UserYear;
                Issue.OfficeId = ScomsConfig.VOfficeId;
                // ScomsConfig.VOfficeId is written to both OfficeId and VOfficeId.
                Issue.VOfficeId = ScomsConfig.VOfficeId;
                Issue.FYearId = ScomsConfig.FiscalYearId;

                var addedIssue = await IssueClient.SubmitIssueAsync(Issue).ConfigureAwait(false);

                if (!addedIssue.IsSuccess)
                {
                    ToastService.ShowError(addedIssue.Message, true);
                    return;
                }

                ToastService.ShowSuccess("Issue submitted successfully");
                // PDF export has its own try, so an export error is shown as a toast but does not
                // undo or hide the successful save.
                try
                {
                    await VoucherExportToPdfAsync(addedIssue.Values.VoucherId).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    // VoucherExportToPdfAsync only clears the PDF spinner after generation
                    // completes, so it is cleared here when generation throws.
                    ShowPdfSpinner = false;
                    ToastService.ShowError(ex.Message, true);
                }

                // The dialog closes once the save succeeds, even if PDF generation fails; an
                // exception before the save completes leaves it open with the entered lines intact.
                await InvokeAsync(() => CloseDialog.InvokeAsync(true)).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                DisablePrimaryBtn = false;
                PrimaryBtnText = "Save";
            }
        }

        /// <summary>
        /// Submit stays disabled while the save date is blank or no department is chosen, e.g.
        /// DepartmentId 0. If Issue is null, the lifted comparison yields false, so only the date
        /// check applies.
        /// </summary>
        private bool DisableSubmitBtn()
        {
            return string.IsNullOrWhiteSpace(Issue?.SaveDate)  || Issue?.DepartmentId <= 0;
        }

        private async Task OnStockDetailsRowClickedAsync(DtoForItems stockDetails)
        {
            // Lines match on both item id and rate. The same item with a different purchase rate
            // gets a separate line.
            var existingItem = Issue.IssueDetails.FirstOrDefault(x => x.ItemsId == stockDetails.ItemsId && x.Rate == (decimal)stockDetails.PurchaseRate);

            if (existingItem != null)
            {
                // A repeat click on a matching line adds one unit. A line at rate 50 goes from 1
                // to 2 with amount 100.
                existingItem.Quantity += decimal.One;
                existingItem.Amount = existingItem.Quantity * existingItem.Rate;
                CalculateGrossAndNetAmt();
            }
            else
            {
                // A new line starts at quantity 1, so its amount equals the purchase rate. It
                // copies the item's asset, income and expense ids.
                Issue.IssueDetails.Add(new()
                {
                    ItemsId = (short)stockDetails?.ItemsId,
                    ItemName = stockDetails?.ItemsName,
                    Quantity = decimal.One,
                    Rate = (decimal)stockDetails?.PurchaseRate,
                    Amount = (decimal)stockDetails?.PurchaseRate,
                    AssetsId = (int)stockDetails?.AssetsId,
                    IncomeId = (short)stockDetails?.IncomeId,
                    ExpensesId = (int)stockDetails?.ExpensesId,
                });

                // After a 30 ms pause, focus moves to the quantity box so the quantity can be
                // typed straight away.
                await Task.Delay(30).ConfigureAwait(false);
                await QuantityTextBox.FocusAsync().ConfigureAwait(false);

                CalculateGrossAndNetAmt();
            }
        }

        /// <summary>
        /// Choosing a department moves focus to the search box and rewrites Remarks. This replaces
        /// any earlier text.
        /// </summary>
        private async Task OnDepartmentChangedAsync(short departmentId)
        {
            Issue.DepartmentId = departmentId;
            await SearchRef.FocusAsync().ConfigureAwait(false);
            // If the id is not in Departments, the name is null and Remarks becomes just "Issue to
            // ".
            Issue.Remarks = "Issue to " + Departments?.FirstOrDefault(x => x.DepartmentID == departmentId)?.DepartmentName;
        }

        /// <summary>
        /// The voucher id returned by the save is passed as masterId. ShowPdfSpinner is raised only
        /// for the duration of the generation call.
        /// </summary>
        private async Task VoucherExportToPdfAsync(int masterId)
        {
            ShowPdfSpinner = true;
            await PdfGenerationService.GenerateVoucherPdfAsync(masterId).ConfigureAwait(false);
            ShowPdfSpinner = false;
        }
    }
}
