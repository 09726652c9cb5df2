/*
 * Lets the user return items from one purchase, identified by MasterId, and then shows the
 * resulting voucher as a PDF. On load it fetches the purchase lines into PurchaseDetails and
 * copies them into FilteredPurchaseDetails, the selected subset. The checkbox handlers change only
 * that subset, and the grid handler changes quantities on the shared line objects. On submit, the
 * selected lines go to the purchase client. After a successful save, VoucherExportToPdfAsync
 * fetches the voucher and its template, renders the PDF through JavaScript, opens the previewer
 * and then closes the dialog with true.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.ScomsInventory;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;

namespace Allevik.Scoms.Inventory.Components.Purchase
{
    public partial class PurchaseReturnEntryComponent : ComponentBase
    {
        [Inject]
        public IJSRuntime JsRuntime { get; set; } = default!;
        [Inject]
        public IPreviewer Previewer { get; set; } = default!;
        [Inject]
        public CYRODEX.Client.Interface.General.ITemplateDesignClient TemplateClient { get; set; } = default!;
        [Inject]
        public CYRODEX.Client.Interface.Accounting.IVoucherClient VoucherClient { get; set; } = default!;
        [Inject]
        public Blazored.LocalStorage.ILocalStorageService LocalStorageService { get; set; } = default!;
        [Inject]
        public Allevik.Scoms.Shared.Interface.Pos.ISalesClient SalesClient { get; set; } = default!;
        [Inject]
        public Allevik.Scoms.Shared.Interface.Pos.IPurchaseClient PurchaseClient { get; set; } = default!;
        [Inject]
        public IToastService ToastService { get; set; } = default!;
        [Parameter]
        public EventCallback<bool> CloseDialog { get; set; } = default!;
        /// <summary>
        /// Identifies the purchase whose lines are loaded and returned. It is copied into the
        /// return DTO during initialization.
        /// </summary>
        [Parameter]
        public int MasterId { get; set; } = default!;
        private string PrimaryBtnText { get; set; } = "Save";
        private bool DisablePrimaryBtn { get; set; } = false;
        private bool ShowSpinner { get; set; } = false;
        private bool ShowPdfSpinner { get; set; } = false;
        private DtosForOrgnAuthResponse AuthResponse { get; set; } = default!;
        private string Title { get; set; } = default!;
        private DtoForPurchaseReturn PurchaseReturn { get; set; } = default!;
        private List<DtoForPurchaseDetail> PurchaseDetails { get; set; } = default!;
        /// <summary>
        /// Holds the lines currently selected for return. Only these lines are sent on submit.
        /// </summary>
        private List<DtoForPurchaseDetail> FilteredPurchaseDetails { get; set; } = default!;

        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                Title = "Purchase Return";
                PrimaryBtnText = "Return";
                PurchaseReturn = new DtoForPurchaseReturn { MasterId = MasterId };
                PurchaseDetails = await PurchaseClient.GetPurchaseDetailsAsync(MasterId).ConfigureAwait(false);

                // Each line starts with its full purchased quantity as the amount to return, so
                // the default is to return everything; a line bought as 10 starts with
                // ReturnedQuantity 10.
                PurchaseDetails.ForEach(x =>
                {
                    x.ReturnedQuantity = x.Quantity;
                });

                // ToList makes a separate list, so removing a selection leaves PurchaseDetails
                // intact. Both lists hold the same line objects, so a quantity edit shows in both.
                FilteredPurchaseDetails = PurchaseDetails.ToList();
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
                ShowSpinner = false;
            }
        }

        /// <summary>
        /// A value above the purchased quantity is rejected: typing 12 against a Quantity of 10
        /// shows an error and, after a 30 ms pause, sets ReturnedQuantity back to 10. A value at or
        /// below the purchased quantity is left as typed.
        /// </summary>
        private async Task OnGridQuantityInputAsync(decimal quantity, DtoForPurchaseDetail item)
        {
            if (quantity > item.Quantity)
            {
                ToastService.ShowError("Returned quantity can not be greater than sold quantity");
                await Task.Delay(30).ConfigureAwait(false);
                item.ReturnedQuantity = item.Quantity;
            }
        }

        private async Task OnDialogSubmitAsync(bool status)
        {
            // A false status means the dialog was cancelled, so it closes with false and nothing
            // is saved.
            if (!status)
            {
                await CloseDialog.InvokeAsync(false).ConfigureAwait(false);
                return;
            }

            try
            {
                DisablePrimaryBtn = true;
                PrimaryBtnText = "Saving...";
                PurchaseReturn.CreatedBy = (int)(AuthResponse?.EmployeeInfo?.StaffId!);
                PurchaseReturn.LastUpdatedBy = (int)(AuthResponse?.EmployeeInfo?.StaffId!);
                PurchaseReturn.FYearId = ScomsConfig.FiscalYearId;
                PurchaseReturn.VOfficeId = ScomsConfig.VOfficeId;
                // Only the selected lines are sent, each reduced to its DetailId and the quantity
                // to return.
                PurchaseReturn.PurchaseReturnDetails = FilteredPurchaseDetails.Select(x=> new DtoForPurchaseReturnDetail 
                { 
                    DetailId = x.DetailId,
                    ReturnedQuantity = x.ReturnedQuantity
                }).ToList();

                // With nothing selected, the method stops before any server call. The finally
                // block still re-enables the button.
                if (PurchaseReturn?.PurchaseReturnDetails?.Count <= 0)
                {
                    ToastService.ShowError("Please add at least one item to return");
                    return;
                }

                var response = await PurchaseClient.PurchaseReturnAsync(PurchaseReturn!).ConfigureAwait(false);

                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }

                ToastService.ShowSuccess("Purchase return submitted successfully");
                // The voucher id comes from the save response. The PDF step catches its own
                // errors, so a failed preview does not stop the dialog from closing with true.
                await VoucherExportToPdfAsync(response.Values.VoucherId).ConfigureAwait(false);
                await InvokeAsync(() => CloseDialog.InvokeAsync(true)).ConfigureAwait(false);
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
                // This block runs on every exit from the try, including the early returns, so the
                // button is always restored.
                DisablePrimaryBtn = false;
                PrimaryBtnText = "Save";
            }
        }

        private bool DisableSubmitBtn()
        {
            // Submit stays disabled while a save runs, while the initial load runs, and until
            // Remarks has non-blank text.
            return DisablePrimaryBtn || ShowSpinner || string.IsNullOrWhiteSpace(PurchaseReturn?.Remarks);
        }

        /// <summary>
        /// Although the parameter is named masterId, it receives the voucher id from the purchase
        /// return response.
        /// </summary>
        private async Task VoucherExportToPdfAsync(int masterId)
        {
            try
            {
                ShowPdfSpinner = true;
                var voucher = await VoucherClient.GetVoucherByIdAsync(masterId, (int)ScomsConfig.VOfficeId).ConfigureAwait(false);
                // Fetches the office's default credit voucher template. If none exists, the method
                // shows a message and opens no preview.
                var template = await TemplateClient.GetDefaultTemplateAsync(ScomsConfig.OfficeId, CYRODEX.Shared.Enum.TemplateType.CreditVoucher, "").ConfigureAwait(false);

                if (template is null)
                {
                    ToastService.ShowError("Voucher template is missing, please design the voucher template first, or contact with service provider.");
                    return;
                }

                // Passes the voucher and both template parts to the page's generateVoucherPdf
                // function, which returns the URL given to the previewer.
                string pdfUrl = await JsRuntime.InvokeAsync<string>("generateVoucherPdf", voucher, template.TemplateMaster, template.ReceiptTemplate);
                Previewer.OpenPreviewer(pdfUrl, "Voucher");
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
                ShowPdfSpinner = false;
            }
        }

        private void AllItemsChecked(bool isChecked)
        {
            if (isChecked)
            {
                // Checking all replaces the selection with a fresh copy of every line. Unchecking
                // empties the selection in place.
                FilteredPurchaseDetails = PurchaseDetails.ToList();
            }
            else
            {
                FilteredPurchaseDetails.Clear();
            }
        }

        private void ItemChecked(DtoForPurchaseDetail item, bool isChecked)
        {
            if (isChecked)
            {
                FilteredPurchaseDetails.Add(item);
            }
            else
            {
                // The line to remove is found by DetailId rather than by reference.
                var removingItem = FilteredPurchaseDetails.FirstOrDefault(x => x.DetailId == item.DetailId);
                FilteredPurchaseDetails.Remove(removingItem!);
            }
        }
    }
}
