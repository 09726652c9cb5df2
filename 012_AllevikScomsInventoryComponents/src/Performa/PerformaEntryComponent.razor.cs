/*
 * Drives a dialog that creates a proforma, or edits the one picked by MasterId, for a customer,
 * with line items chosen from a grid of salable stock. On initialization it reads organization
 * info from local storage, loads customers and salable items in parallel and, in edit mode,
 * fetches the stored proforma. Each line handler recomputes that line's subtotal, discount, tax
 * and net amount and then calls CalculateGrossAndNetAmt, which rebuilds the master totals as sums
 * of the lines. Submitting stamps staff, year and office fields, sends the proforma, closes the
 * dialog and then requests a PDF for the returned id.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Shared.ScomsInventory;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.TextBox;
using System.Net.Http;
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using Microsoft.JSInterop;
using Blazored.LocalStorage;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Pos;
using CYRODEX.UI.Components.Interface;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Enum;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;

namespace Allevik.Scoms.Inventory.Components.Performa;

/// <summary>
/// Represents the code-behind component for creating or updating a performa (proforma invoice).
/// </summary>
public partial class PerformaEntryComponent : ComponentBase
{
    /// <summary>
    /// Gets or sets the service to generate PDF invoices.
    /// </summary>
    [Inject]
    public IPdfGenerationService PdfGenerationService { get; set; }
    [Inject]
    /// <summary>
    /// Gets or sets the client used to manage items.
    /// </summary>
    public IItemClient ItemClient { get; set; }
    [Inject]
    /// <summary>
    /// Gets or sets the JavaScript runtime.
    /// </summary>
    public IJSRuntime JsRuntime { get; set; }
    [Inject]
    /// <summary>
    /// Gets or sets the previewer service.
    /// </summary>
    public IPreviewer Previewer { get; set; }
    [Inject]
    /// <summary>
    /// Gets or sets the client used to manage templates.
    /// </summary>
    public ITemplateDesignClient TemplateClient { get; set; }
    [Inject]
    /// <summary>
    /// Gets or sets the client used to manage vouchers.
    /// </summary>
    public IVoucherClient VoucherClient { get; set; }
    [Inject]
    /// <summary>
    /// Gets or sets the local storage service.
    /// </summary>
    public ILocalStorageService LocalStorageService { get; set; }
    [Inject]
    /// <summary>
    /// Gets or sets the client used to manage performas.
    /// </summary>
    public IPerformaClient PerformaClient { get; set; }
    [Inject]
    /// <summary>
    /// Gets or sets the toast notification service.
    /// </summary>
    public IToastService ToastService { get; set; }
    [Inject]
    /// <summary>
    /// Gets or sets the client used to manage customers.
    /// </summary>
    public ICustomersClient CustomersClient { get; set; }

    /// <summary>
    /// Invoked with false when the dialog is cancelled and with true after a successful submit.
    /// </summary>
    [Parameter]
    public EventCallback<bool> CloseDialog { get; set; }
    /// <summary>
    /// Id of the proforma to edit. Zero or less means create mode, which changes the title, the
    /// button text, the first focused control and whether CreatedBy is set on submit.
    /// </summary>
    [Parameter]
    public int MasterId { get; set; }
    /// <summary>
    /// Element references filled in by the markup only after rendering, so focus calls on them come
    /// after a short delay.
    /// </summary>
    private ScomsNumericTextBox<decimal> _quantityRef;
    private ScomsDropdownList<PurchaseType, string> _performaTypeRef;
    private ScomsDropdownList<int, CustomersDto> _customerRef;
    /// <summary>
    /// Gets or sets a value indicating whether the primary action button is disabled.
    /// </summary>
    public bool DisablePrimaryBtn { get; set; }
    /// <summary>
    /// Set to "Update" in edit mode and to "Saving..." while a submit runs. It is set back to
    /// "Save" after every submit attempt.
    /// </summary>
    public string PrimaryBtnText { get; set; } = "Save";
    /// <summary>
    /// Gets or sets the proforma master record.
    /// </summary>
    public DtoForPerformaMaster PerformaMaster { get; set; } = new();
    /// <summary>
    /// Gets or sets the list of available customers.
    /// </summary>
    public List<CustomersDto> Customers { get; set; }
    public bool ShowSpinner { get; set; }
    /// <summary>
    /// Organization info read from the "orgnInfo" local storage key. Its employee StaffId becomes
    /// LastUpdatedBy, and in create mode also CreatedBy.
    /// </summary>
    public DtosForOrgnAuthResponse AuthResponse { get; set; }
/// <summary>
    /// Gets or sets the title of the component.
    /// </summary>
    public string Title { get; set; }
    public bool ShowPdfSpinner { get; set; }
    /// <summary>
    /// Gets or sets the list of available fee receipt accounts.
    /// </summary>
    public List<DtoForFeeReceivedAccount> FeeReceivedAccounts { get; set; }
    /// <summary>
    /// Gets or sets the list of items available to sell.
    /// </summary>
    public List<DtoForItems> IssueStocks { get; set; }
    public ScomsGridView<DtoForItems> ItemStockGrid { get; set; }
    /// <summary>
    /// Item search box. It gets focus in edit mode and after a customer is chosen.
    /// </summary>
    public ScomsTextBox SearchRef { get; set; }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo");
            Title = MasterId > 0 ? "Edit Proforma" : "Create Proforma";
            PrimaryBtnText = MasterId > 0 ? "Update" : "Save";

            // Customers and salable items are fetched concurrently, and the code waits for both
            // before using either result.
            var customersTask = Task.Run(async () =>
            {
                var customers = await CustomersClient.GetCusSupListAsync();
                // Keeps only records whose Type string equals the numeric value of
                // CustomerTypes.Customer written as text.
                return customers.Where(x => x.Type == ((int)CustomerTypes.Customer).ToString()).ToList();
            });

            var itemsTask = Task.Run(async () => await ItemClient.GetSalableItemsWithStockAsync(ScomsConfig.VOfficeId, TransactionStockType.Sales));
            await Task.WhenAll(customersTask, itemsTask);

            Customers = customersTask.Result;
            IssueStocks = itemsTask.Result.ToList();

            // In edit mode DiscountPercent is rebuilt from each loaded line's Discount and
            // SubTotal, because quantity and rate edits derive the discount from the percent. For
            // example, a discount of 50 on a subtotal of 400 gives 12.5, and a zero subtotal gives
            // 0 so nothing is divided by zero.
            if (MasterId > 0)
            {
                PerformaMaster = await PerformaClient.GetPerformaAsync(MasterId);
                PerformaMaster.PerformaDetails.ForEach(x =>
                {
                    x.DiscountPercent = x.SubTotal == 0 ? 0 : x.Discount * 100 / x.SubTotal;
                });
                CalculateGrossAndNetAmt();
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
            // Runs even after a load failure, so the spinner always clears. The short delay gives
            // the render time to assign the element references before focus moves to the customer
            // list in create mode or to the search box in edit mode.
            ShowSpinner = false;
            InvokeAsync(StateHasChanged);
            await Task.Delay(30);
            if (MasterId <= 0)
            {
                await _customerRef.FocusAsync();
            }
            else
            {
                await SearchRef.FocusAsync();
            }
        }
    }

private void OnSaveDateChanged(string date)
    {
        PerformaMaster.SaveDate = date;
    }

    private void CalculateGrossAndNetAmt()
    {
        // Master subtotal, tax and discount are replaced by sums over the detail lines, so any
        // value set on the master just before this call is overwritten.
        PerformaMaster.SubTotal = PerformaMaster.PerformaDetails.Sum(x => x.SubTotal);
        PerformaMaster.Tax = PerformaMaster.PerformaDetails.Sum(x => x.Tax);
        PerformaMaster.Discount = PerformaMaster.PerformaDetails.Sum(x => x.Discount);
        // Example: subtotal 1000, discount 100 and tax 117 give a net amount of 1017.
        PerformaMaster.NetAmount = PerformaMaster.SubTotal - PerformaMaster.Discount + PerformaMaster.Tax;
    }


    private void OnDiscountInput(decimal discount)
    {
        PerformaMaster.Discount = discount;
        CalculateGrossAndNetAmt();
    }

    private void OnTaxInput(decimal tax)
    {
        PerformaMaster.Tax = tax;
        CalculateGrossAndNetAmt();
    }

    private void RemoveItemFromGrid(DtoForPerformaDetail item)
    {
        PerformaMaster.PerformaDetails.Remove(item);
        CalculateGrossAndNetAmt();
    }

    private void OnGridQuantityInput(decimal quantity, DtoForPerformaDetail item)
    {
        item.Quantity = quantity;
        // Subtotal comes from the new quantity and the discount from the stored percent, so the
        // percent stays fixed while the amount follows. For example, quantity 3 at rate 200 is
        // 600, 10% makes the discount 60, and taxable tax is (600 - 60) * 13 / 100 = 70.2, for a
        // net of 610.2.
        item.SubTotal = item.Quantity * item.Rate;
        item.Discount = item.DiscountPercent * item.SubTotal / 100;
        // Tax is 13 percent of the subtotal after discount, and only for taxable lines.
        // Non-taxable lines get zero.
        item.Tax = item.IsTaxable ? (item.SubTotal - item.Discount) * 13 / 100 : 0;
        item.NetAmount = item.SubTotal - item.Discount + item.Tax;
        CalculateGrossAndNetAmt();
    }

    private void OnGridRateInput(decimal rate, DtoForPerformaDetail item)
    {
        item.Rate = rate;
        // Same recalculation as a quantity change, driven by the new rate. The discount percent is
        // kept.
        item.SubTotal = item.Quantity * item.Rate;
        item.Discount = item.DiscountPercent * item.SubTotal / 100;
        item.Tax = item.IsTaxable ? (item.SubTotal - item.Discount) * 13 / 100 : 0;
        item.NetAmount = item.SubTotal - item.Discount + item.Tax;
        CalculateGrossAndNetAmt();
    }

private async Task OnGridDiscountInputAsync(decimal discount, DtoForPerformaDetail item)
    {
        // A discount above the line subtotal resets both the amount and the percent to zero. A
        // discount equal to the subtotal is accepted.
        if (item.SubTotal < discount)
        {
            ToastService.ShowError("Discount can't be greater than sub total", true);
            await Task.Delay(30);
            item.Discount = 0;
            item.DiscountPercent = 0;
        }
        else
        {
            item.Discount = discount;
            // The percent is derived back from the amount. For example, a discount of 75 on a
            // subtotal of 500 is 15%.
            item.DiscountPercent = item.SubTotal == 0 ? 0 : discount * 100 / item.SubTotal;
        }
        item.Tax = item.IsTaxable ? (item.SubTotal - item.Discount) * 13 / 100 : 0;
        item.NetAmount = item.SubTotal - item.Discount + item.Tax;
        CalculateGrossAndNetAmt();
    }

    private async Task OnDialogSubmitAsync(bool status)
    {
        // A false status means cancel: the dialog closes with false and nothing is saved.
        if (!status)
        {
            await CloseDialog.InvokeAsync(false);
            return;
        }
        try
        {
            DisablePrimaryBtn = true;
            PrimaryBtnText = "Saving...";

            // At least one line is needed. The finally block still re-enables the button when this
            // check fails.
            if (PerformaMaster?.PerformaDetails?.Any() != true)
            {
                ToastService.ShowError("Please add items to sold");
                return;
            }
            PerformaMaster.LastUpdatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId;
            // CreatedBy is stamped only when creating, so an update keeps the original creator.
            if (MasterId <= 0) PerformaMaster.CreatedBy = PerformaMaster.LastUpdatedBy;
            PerformaMaster.YearId = ScomsConfig.UserYear;
            PerformaMaster.OfficeId = ScomsConfig.VOfficeId;
            var response = await PerformaClient.SubmitPerformaAsync(PerformaMaster);
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }
            ToastService.ShowSuccess("Proforma submitted successfully");
            // The dialog closes before the PDF is generated, using the id returned by the submit.
            await CloseDialog.InvokeAsync(true);
            ShowPdfSpinner = true;
            await PdfGenerationService.GeneratePerformaInvoicePdfAsync(response.Id);
            ShowPdfSpinner = false;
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
            // Reached on success, on validation failure and on errors alike, so the button never
            // stays disabled.
            DisablePrimaryBtn = false;
            PrimaryBtnText = "Save";
        }

    }



    private bool DisableSubmitBtn()
    {
        // The submit button stays disabled until a customer account is chosen, remarks are
        // non-blank and at least one line exists.
        return PerformaMaster?.AccountId <= 0 || string.IsNullOrWhiteSpace(PerformaMaster?.Remarks) || PerformaMaster?.PerformaDetails?.Any() != true;
    }


    private async Task VoucherExportToPdfAsync(int masterId)
    {
        try
        {
            ShowPdfSpinner = true;
            // Fetches the voucher and the office's default voucher template. The PDF is built only
            // if the template exists.
            var voucher = await VoucherClient.GetVoucherByIdAsync(masterId, ScomsConfig.VOfficeId);
            var template = await TemplateClient.GetDefaultTemplateAsync(ScomsConfig.VOfficeId, TemplateType.Voucher, "");
            if (template == null)
            {
                ToastService.ShowError("Voucher template is missing, please design the voucher template first, or contact with service provider.", true);
                return;
            }

            // The browser-side generateVoucherPdf function builds the PDF from the voucher and
            // both template parts and returns a URL, which the previewer opens.
            var pdfUrl = await JsRuntime.InvokeAsync<string>("generateVoucherPdf",
                voucher,
                template.TemplateMaster,
                template.ReceiptTemplate);

            Previewer.OpenPreviewer(pdfUrl, "Voucher");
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
            ShowPdfSpinner = false;
        }
    }

private async Task OnItemRowClicked(DtoForItems item)
    {
        // A clicked item merges into an existing line only when both item id and rate match. If
        // the line's rate was edited, the same item is added as a separate line.
        var existingItem = PerformaMaster.PerformaDetails.FirstOrDefault(x => x.ItemsId == item.ItemsId && x.Rate == (decimal)item.SalesRate);
        if (existingItem != null)
        {
            // Clicking a listed item adds one to its quantity. The line's existing discount amount
            // is kept as it is, and tax and net are recomputed from it.
            existingItem.Quantity += 1;
            existingItem.SubTotal = existingItem.Quantity * existingItem.Rate;
            existingItem.Tax = existingItem.IsTaxable ? (existingItem.SubTotal - existingItem.Discount) * 13 / 100 : 0;
            existingItem.NetAmount = existingItem.SubTotal - existingItem.Discount + existingItem.Tax;
            CalculateGrossAndNetAmt();
            return;
        }

        // A new line starts at quantity one with no discount, so its subtotal equals the sales
        // rate. For example, a taxable rate of 100 gives tax 13 and net 113.
        var tax = item.IsTaxable ? item.SalesRate * 13 / 100 : 0;
        PerformaMaster.PerformaDetails.Add(new DtoForPerformaDetail
        {
            ItemsId = (int)item?.ItemsId,
            ItemName = item?.ItemsName,
            ItemCode = item?.ItemsCode,
            Quantity = 1,
            Rate = (decimal)item?.SalesRate,
            SubTotal = (decimal)item?.SalesRate,
            IsTaxable = (bool)item?.IsTaxable,
            Tax = (decimal)tax,
            NetAmount = (decimal)(item?.SalesRate + tax)
        });
        // The delay lets the new row render so the quantity box reference points at a rendered
        // input before focus moves there.
        await Task.Delay(30).ConfigureAwait(false);
        await _quantityRef.FocusAsync();
        CalculateGrossAndNetAmt();
    }
    private async Task OnRemarksKeyDownAsync(KeyboardEventArgs arg)
    {
        if (arg.Key == "Enter")
        {
            // Pressing Enter in remarks submits, unless a save is already running, which prevents
            // duplicate submissions, or the form fails the primary button's check.
            if (DisablePrimaryBtn || DisableSubmitBtn())
            {
                return;
            }
            await OnDialogSubmitAsync(true);
        }
    }

    /// <summary>
    /// Choosing a customer sets the account used by the submit check and moves focus to the item
    /// search box.
    /// </summary>
    private void OnCustomerChanged(int accountId)
    {
        PerformaMaster.AccountId = accountId;
        SearchRef.FocusAsync();
    }

    private void TaxableChanged(bool isChecked,DtoForPerformaDetail item)
    {
        item.IsTaxable = isChecked;
        // Toggling taxable recomputes tax on the discounted subtotal, or sets it to zero, and then
        // updates net and totals.
        item.Tax = isChecked ? (item.SubTotal - item.Discount) * 13 / 100 : 0;
        item.NetAmount = item.SubTotal - item.Discount + item.Tax;
        CalculateGrossAndNetAmt();
    }

    private async Task OnGridDiscountPercentInputAsync(decimal discountPercent, DtoForPerformaDetail item)
    {
        // Percentages above 100 reset the line discount to zero. Exactly 100 is allowed and makes
        // the discount equal to the subtotal.
        if (discountPercent > 100)
        {
            ToastService.ShowError("Discount can't be greater than 100%", true);
            await Task.Delay(30);
            item.Discount = 0;
            item.DiscountPercent = 0;
        }
        else
        {
            // For example, 20% of a 250 subtotal gives a discount of 50.
            item.Discount = discountPercent * item.SubTotal / 100;
            item.DiscountPercent = discountPercent;
        }
        item.Tax = item.IsTaxable ? (item.SubTotal - item.Discount) * 13 / 100 : 0;
        item.NetAmount = item.SubTotal - item.Discount + item.Tax;
        CalculateGrossAndNetAmt();
    }
}
