/*
 * Runs a Blazor dialog that creates or edits a sale. On init it loads customers and salable items
 * with stock in parallel, then fills SalesMaster from an existing sale (MasterId) or from a
 * Performa record (PerformaId). Each grid or input handler recomputes the changed row's subtotal,
 * discount, 13 percent tax and net amount, then calls CalculateGrossAndNetAmt to roll all rows
 * into the master totals. Submitting groups rows by item, checks quantities against the stock
 * loaded at init (plus the sale's own quantities when editing), posts the sale, closes the dialog
 * and builds the invoice PDF, whose confirmation then records a print count.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.ScomsInventory;
using CYRODEX.Shared.StringHelper;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Accounting.Components.Setup;
using Allevik.Scoms.Inventory.Components.Items;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Pos;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;

namespace Allevik.Scoms.Inventory.Components.Sales;
public partial class SalesEntryComponent : ComponentBase
{
    [Inject]
    public IPdfGenerationService PdfGenerationService { get; set; }
    [Inject]
    public IItemClient ItemClient { get; set; }
    [Inject] 
    public IJSRuntime JsRuntime { get; set; }
    [Inject]
    public IPreviewer Previewer { get; set; }
    [Inject]
    public CYRODEX.Client.Interface.General.ITemplateDesignClient TemplateClient { get; set; }
    [Inject]
    public CYRODEX.Client.Interface.Accounting.IVoucherClient VoucherClient { get; set; }    
    [Inject]
    public Blazored.LocalStorage.ILocalStorageService LocalStorageService { get; set; }
    [Inject]
    public IPerformaClient PerformaClient { get; set; }
    [Inject]
    public ISalesClient SalesClient { get; set; }
    [Inject]
    public IToastService ToastService { get; set; }
    [Inject]
    public CYRODEX.Client.Interface.Accounting.ICustomersClient CustomersClient { get; set; }
    [Parameter]
    public EventCallback<bool> CloseDialog { get; set; }
    [Parameter]
    public int MasterId { get; set; }
    [Parameter]
    public int PerformaId { get; set; }
    /// <summary>
    /// True while a submit is running; OnRemarksKeyDownAsync also checks it so Enter cannot start a
    /// second submit.
    /// </summary>
    public bool DisablePrimaryBtn { get; set; } = false;
    public List<CustomersDto> Customers { get; set; }
    /// <summary>
    /// Focused right after a new row is added by OnItemRowClicked.
    /// </summary>
    Allevik.Scoms.Shared.Components.NumericTextBox.ScomsNumericTextBox<decimal> QuantityRef;
    Allevik.Scoms.Shared.Components.DropdDownList.ScomsDropdownList<PurchaseType, string> SalesTypeRef;
    /// <summary>
    /// Focused after init only when the dialog starts a new sale with no Performa source.
    /// </summary>
    Allevik.Scoms.Shared.Components.DropdDownList.ScomsDropdownList<int, CustomersDto> CustomerRef;
    public bool ShowSpinner { get; set; } = false;
    public CYRODEX.Shared.Dtos.Auth.DtosForOrgnAuthResponse AuthResponse { get; set; } 
    public string Title { get; set; }
    public bool ShowPdfSpinner { get; set; } = false;
    public List<CYRODEX.Shared.Scoms.DtoForFeeReceivedAccount> FeeReceivedAccounts { get; set; }
    /// <summary>
    /// Salable items with their current stock, loaded at init and reloaded after the item entry
    /// dialog; used both as the pick list and for the stock and item-type lookups on submit.
    /// </summary>
    public List<DtoForItems> IssueStocks { get; set; }
    public ScomsGridView<DtoForItems> ItemStockGrid { get; set; }
    public ScomsTextBox SearchRef { get; set; }
    /// <summary>
    /// Set by the PDF generator's callback in PrintSalesAsync and read by SubmitPrintConfirmation,
    /// which sends the print count for MasterIdToPrint.
    /// </summary>
    public bool ShowPrintConfirmation { get; set; }
    public int MasterIdToPrint { get; set; }
    public bool ShowItemEntry { get; set; }
    public bool ShowVendorEntry { get; set; }
    public string PrimaryBtnText { get; set; } = "Save";
    public DtoForSalesMaster SalesMaster { get; set; } = new();
    /// <summary>
    /// When editing, holds each item's total quantity already on the loaded sale; on submit it is
    /// added to the current stock, so the sale's own units count as available.
    /// </summary>
    public Dictionary<int, decimal> SoldStocks { get; set; } = new();
    /// <summary>
    /// Header checkbox state; a newly added row is taxable only when both the item and this flag
    /// are.
    /// </summary>
    public bool GlobalTaxable { get; set; } = true;
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            // The stored organisation info supplies the staff id used on save and print, and the
            // organisation type sent with the sale.
            AuthResponse = await LocalStorageService.GetItemAsync<CYRODEX.Shared.Dtos.Auth.DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
            this.Title = MasterId > 0 ? "Edit Sales" : "Create Sales";
            PrimaryBtnText = MasterId > 0 ? "Update" : "Save";
            // Customers and items are fetched concurrently; only entries whose Type text equals
            // the numeric value of CustomerTypes.Customer are kept.
            var customersTask = Task.Run(async () =>
            {
                var customers = await CustomersClient.GetCusSupListAsync().ConfigureAwait(false);
                return customers.Where(x => x.Type == ((int)CustomerTypes.Customer).ToString()).ToList();
            });
            var itemsTask = Task.Run(async () => await ItemClient.GetSalableItemsWithStockAsync((int)ScomsConfig.VOfficeId, TransactionStockType.Sales).ConfigureAwait(false));
            await Task.WhenAll(customersTask, itemsTask); 
            // Reading Result does not block here because WhenAll has already completed both tasks.
            Customers = customersTask.Result;            
            IssueStocks = itemsTask.Result.ToList();
            if (MasterId > 0)
            {
                SalesMaster = await SalesClient.GetSalesAsync(MasterId).ConfigureAwait(false);
                SalesMaster.SalesDetails.ForEach(x => {
                    // Existing details store only the discount amount, so the percentage is
                    // rebuilt for the grid. Example: discount 50 on a subtotal of 200 gives 25%. A
                    // row with a zero subtotal gives 0%.
                    x.DiscountPercent = x.SubTotal == 0 ? 0 : (x.Discount * 100) / x.SubTotal;
                });
                // Replaces the loaded header totals with sums over the loaded rows plus the loaded
                // freight.
                CalculateGrossAndNetAmt();
                // Rows for the same item are summed, e.g. two rows of item 5 with quantities 2 and
                // 3 give the entry 5 → 5.
                SoldStocks = SalesMaster.SalesDetails
                .GroupBy(x => x.ItemsId)
                .Select(x => new KeyValuePair<int, decimal>(x.Key, x.Sum(y => y.Quantity)))
                .ToDictionary(x => x.Key, x => x.Value);                
            }   
            else if(PerformaId > 0) 
            {
                // Header values and rows are copied field by field into a new sale; each row's
                // discount percent is rebuilt the same way as for an edited sale.
                var performa = await PerformaClient.GetPerformaAsync(PerformaId).ConfigureAwait(false); 
                SalesMaster.PerformaId = performa.MasterId;
                SalesMaster.AccountId = performa.AccountId;
                SalesMaster.Remarks = performa.Remarks;
                SalesMaster.SubTotal = performa.SubTotal;
                SalesMaster.Discount = performa.Discount;
                SalesMaster.Tax = performa.Tax;
                SalesMaster.NetAmount = performa.NetAmount;
                SalesMaster.SalesDetails = performa.PerformaDetails.Select(x => new DtoForSalesDetail 
                { 
                    ItemsId = x.ItemsId, 
                    ItemName = x.ItemName, 
                    Quantity = x.Quantity,
                    Rate = x.Rate, 
                    SubTotal = x.SubTotal,
                    IsTaxable = x.IsTaxable,
                    Tax = x.Tax,
                    NetAmount = x.NetAmount,
                    Discount = x.Discount,
                    DiscountPercent = x.SubTotal == 0 ? 0 : (x.Discount * 100) / x.SubTotal,
                    Remarks = x.Remarks
                }).ToList();
            } 
            // Runs for new, edited and Performa-based sales alike, so the sales type always starts
            // on Cash.
            SalesMaster.SalesType = PurchaseType.Cash; 
        }
        catch(HttpRequestException ex)
        {
            Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex, ToastService); 

        }
        catch(Exception e)
        { 
            ToastService.ShowError(e.Message);
        }
        finally
        {
            // Runs after success or error, so the spinner is always cleared and focus is always
            // moved.
            ShowSpinner = false;
            InvokeAsync(StateHasChanged); 
            // The short pause gives the requested re-render time to run before focus moves to a
            // rendered input.
            await Task.Delay(30).ConfigureAwait(false);
            if(MasterId <= 0 && PerformaId <= 0) 
            await CustomerRef.FocusAsync().ConfigureAwait(false);         
            else
            await SearchRef.FocusAsync().ConfigureAwait(false);            
        } 
    }
    void OnSaveDateChanged(string date)
    {
        SalesMaster.SaveDate = date;
    } 
    /// <summary>
    /// Master subtotal, tax and discount are sums of the row values and net adds freight. Example:
    /// one row with subtotal 200, discount 20, tax 23.4 and freight 10 gives net 200 − 20 + 23.4 +
    /// 10 = 213.4.
    /// </summary>
    void CalculateGrossAndNetAmt()
    {
        SalesMaster.SubTotal = SalesMaster.SalesDetails.Sum(x => x.SubTotal); 
        SalesMaster.Tax = SalesMaster.SalesDetails.Sum(x => x.Tax); 
        SalesMaster.Discount = SalesMaster.SalesDetails.Sum(x => x.Discount);  
        SalesMaster.NetAmount = SalesMaster.SubTotal - SalesMaster.Discount + SalesMaster.Tax + SalesMaster.Freight;
    }
    void OnDiscountInput(decimal discount)
    {
        SalesMaster.Discount = discount;
        CalculateGrossAndNetAmt();
    }
    void OnTaxInput(decimal tax)
    {
        SalesMaster.Tax = tax;
        CalculateGrossAndNetAmt();
    }
    void RemoveItemFromGrid(DtoForSalesDetail item)
    {
        SalesMaster.SalesDetails.Remove(item);
        CalculateGrossAndNetAmt();
    }
    /// <summary>
    /// Discount stays as an amount and tax is 13 percent of the discounted subtotal when taxable.
    /// Example: quantity 3, rate 50, discount 10 gives subtotal 150, tax 18.2 and net 158.2.
    /// </summary>
    void OnGridQuantityInput(decimal quantity, DtoForSalesDetail item)
    {
        item.Quantity = quantity;
        item.SubTotal = item.Quantity * item.Rate;
        item.Tax = item.IsTaxable ? ((item.SubTotal - item.Discount) * 13) / 100 : 0;
        item.NetAmount = item.SubTotal - item.Discount + item.Tax;
        CalculateGrossAndNetAmt();
    }
    /// <summary>
    /// Uses the same row formula as a quantity change, keeping the row's discount amount.
    /// </summary>
    private void OnGridRateInput(decimal rate, DtoForSalesDetail item)
    {
        item.Rate = rate;
        item.SubTotal = item.Quantity * item.Rate;
        item.Tax = item.IsTaxable ? ((item.SubTotal - item.Discount) * 13) / 100 : 0;
        item.NetAmount = item.SubTotal - item.Discount + item.Tax;
        CalculateGrossAndNetAmt();
    }
    private async Task OnGridDiscountInputAsync(decimal discount, DtoForSalesDetail item)
    {
        // A discount larger than the subtotal resets the row's discount to zero instead of capping
        // it. When the subtotal is zero and the discount is within it, the percentage is 0.
        if (item.SubTotal < discount)
        {
            ToastService.ShowError("Discount can't be greater than sub total");
            await Task.Delay(30).ConfigureAwait(false);
            item.Discount = 0; 
            item.DiscountPercent = 0;
        }
        else
        {
            item.Discount = discount; 
            // Example: discount 30 on a subtotal of 120 gives 25 percent.
            item.DiscountPercent = item.SubTotal == 0 ? 0 : (item.Discount*100) / item.SubTotal;
        }
        // Tax is taken after the discount, so a larger discount lowers the row's tax.
        item.Tax = item.IsTaxable ? ((item.SubTotal - item.Discount) * 13) / 100 : 0;
        item.NetAmount = item.SubTotal - item.Discount + item.Tax;
        CalculateGrossAndNetAmt();
    }
    private async Task OnDialogSubmitAsync(bool status)
    {
        // A false status means the dialog was cancelled; it is closed with false and nothing is
        // saved.
        if (!status)
        {
            await CloseDialog.InvokeAsync(false); 
            return;
        }
        try
        {
            // The finally block restores the button state on every exit, including the early
            // returns for missing rows, short stock or a failed response.
            DisablePrimaryBtn = true;
            PrimaryBtnText = "Saving...";
            if (SalesMaster?.SalesDetails?.Any() != true)
            {
                ToastService.ShowError("Please add items to sold");
                return;
            }
            // LastUpdatedBy is set on every save, while CreatedBy is set only when creating a new
            // sale.
            SalesMaster.LastUpdatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId;
            if (MasterId <= 0) SalesMaster.CreatedBy = SalesMaster.LastUpdatedBy;
            SalesMaster.YearId = ScomsConfig.UserYear;
            SalesMaster.OfficeId = ScomsConfig.VOfficeId;
            SalesMaster.VOfficeId = ScomsConfig.VOfficeId;
            SalesMaster.FYearId = ScomsConfig.FiscalYearId;
            // The customer name is taken from the loaded list and is null when the chosen account
            // is not in it.
            SalesMaster.AccountName = Customers.FirstOrDefault(x => x.AccountId == SalesMaster.AccountId)?.Name; 
            SalesMaster.OrgnTypes = (CYRODEX.Shared.Enum.OrgnTypes)AuthResponse?.TenantOfficesProfile?.OrgnType;
            // Rows of one item at different rates are merged only for the stock check. Example:
            // item 7 with quantity 2 at rate 100 and 1 at rate 90 is checked as quantity 3, while
            // the rows sent keep their original form.
            var arrangedSalesDetails = SalesMaster.SalesDetails.GroupBy(x => x.ItemsId)
                                          .Select(x => new DtoForSalesDetail
                                          {
                                              ItemsId = x.Key,
                                              ItemName = x.FirstOrDefault()?.ItemName, 
                                              Quantity = x.Sum(y => y.Quantity)
                                          }).ToList();
            foreach(var item in arrangedSalesDetails) 
            {
                decimal availableStock = 0;
                // When editing, available stock is current stock plus the quantity already on this
                // sale. Example: stock 4 and sold 3 give 7; an item absent from IssueStocks uses
                // the sold quantity alone, and an item absent from SoldStocks adds 0.
                if (MasterId > 0)
                {
                    DtoForItems stock = IssueStocks.FirstOrDefault(x => x.ItemsId == item.ItemsId);
                    var soldStock = SoldStocks.FirstOrDefault(x => x.Key == item.ItemsId).Value;
                    availableStock = stock == null ? soldStock : stock.Stock + soldStock;
                    stock = null;
                } 
                else
                {
                    // For a new sale, an item absent from the loaded stock list counts as zero
                    // stock.
                    availableStock = IssueStocks.FirstOrDefault(x => x.ItemsId == item.ItemsId)?.Stock ?? 0;
                } 
                // The first item that fails stops the submit before anything is posted.
                if (!IsStockSufficient(item, availableStock))
                {
                    ToastService.ShowError($"Insufficient stock for {item.ItemName}");
                    return; 
                } 
            }
            // The whole SalesMaster is posted with its ungrouped rows; the merged list only served
            // the check.
            var response = await SalesClient.SubmitSalesAsync(SalesMaster).ConfigureAwait(false);
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }
                ToastService.ShowSuccess("Sales submitted successfully");
                // The dialog is closed before the invoice PDF is generated with the id returned by
                // the server.
                await InvokeAsync(() => CloseDialog.InvokeAsync(true)).ConfigureAwait(false);
                await PrintSalesAsync(response.Id).ConfigureAwait(false);
                arrangedSalesDetails = null;
                response = null;  
        }
        catch (HttpRequestException ex)
        {
            Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex, ToastService); 
        } 
        catch (Exception e)
        { 
            ToastService.ShowError(e.Message);
        }
        finally
        {
            DisablePrimaryBtn = false;
            PrimaryBtnText = "Save";
        }
    }
    /// <summary>
    /// Service and Labour items always pass regardless of stock; an item missing from IssueStocks
    /// has no type, so only the stock comparison decides.
    /// </summary>
    bool IsStockSufficient(DtoForSalesDetail item, decimal availableStock)
    {
        var savedStock = IssueStocks.FirstOrDefault(x => x.ItemsId == item.ItemsId); 
        var itemType = savedStock?.Type;
        return (availableStock >= item.Quantity) || itemType == ItemsType.Service || itemType == ItemsType.Labour;
    }
    /// <summary>
    /// The submit stays disabled until a customer is chosen, the remarks are not blank and at least
    /// one row exists.
    /// </summary>
    bool DisableSubmitBtn()
    {
        return SalesMaster?.AccountId <= 0 ||
            string.IsNullOrWhiteSpace(SalesMaster?.Remarks) ||
            SalesMaster?.SalesDetails?.Any() != true;
    }
    /// <summary>
    /// Fetches the voucher and the office's default receipt template, hands both to the
    /// generateVoucherPdf JavaScript function and opens the returned URL in the previewer; without
    /// a template it stops with an error.
    /// </summary>
    async Task VoucherExportToPdfAsync(int masterId)
    {
        try
        {
            ShowPdfSpinner = true;
            var voucher = await VoucherClient.GetVoucherByIdAsync(masterId, (int)ScomsConfig.VOfficeId).ConfigureAwait(false);
            var template = await TemplateClient.GetDefaultTemplateAsync(ScomsConfig.VOfficeId, TemplateType.Receipt).ConfigureAwait(false);
            if (template == null)
            {
                ToastService.ShowError("Voucher template is missing, please design the voucher template first, or contact with service provider.");
                return;
            }
            string pdfUrl = await JsRuntime.InvokeAsync<string>("generateVoucherPdf", voucher, template.TemplateMaster, template.ReceiptTemplate);
            Previewer.OpenPreviewer(pdfUrl, "Voucher");
        }
        catch (HttpRequestException ex)
        {
            Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex, ToastService); 
        }
        catch (Exception e)
        { 
            ToastService.ShowError(e.Message);
        }
        finally
        {
            ShowPdfSpinner = false;
        }
    }
    /// <summary>
    /// A row matches only on both item and rate, so the same item at a different sales rate gets a
    /// new row.
    /// </summary>
    async Task OnItemRowClicked(DtoForItems item)
    {
        DtoForSalesDetail masterDetailItem = SalesMaster.SalesDetails.FirstOrDefault(x => x.ItemsId == item.ItemsId && x.Rate == (decimal)item.SalesRate);
        if (masterDetailItem != null)
        { 
            // Clicking an item already in the grid adds one unit and recomputes that row with the
            // usual discount and tax formula.
            masterDetailItem.Quantity += 1;
            masterDetailItem.SubTotal = masterDetailItem.Quantity * masterDetailItem.Rate;
            masterDetailItem.Tax = masterDetailItem.IsTaxable ? ((masterDetailItem.SubTotal - masterDetailItem.Discount) * 13) / 100 : 0;
            masterDetailItem.NetAmount = masterDetailItem.SubTotal - masterDetailItem.Discount + masterDetailItem.Tax;
            CalculateGrossAndNetAmt();
        }
        else
        {
            // Tax for a new row is 13 percent of the sales rate, e.g. rate 200 gives tax 26 and
            // net 226; it is computed as float and then converted to decimal.
            float tax = item.IsTaxable && GlobalTaxable ? ((item.SalesRate * 13) / 100) : 0;
            SalesMaster.SalesDetails.Add(new()
            {
                ItemsId = (int)item?.ItemsId,
                ItemName = item?.ItemsName,
                ItemCode = item?.ItemsCode,
                Quantity = 1,
                Rate = (decimal)item?.SalesRate,
                SubTotal = (decimal)item?.SalesRate,
                IsTaxable = item?.IsTaxable == true && GlobalTaxable,
                Tax = (decimal)tax,
                NetAmount = (decimal)(item?.SalesRate + tax)

            });
            // After the pause the quantity box of the new row receives focus, and the master
            // totals are recomputed after that.
            await Task.Delay(30).ConfigureAwait(false);
            await QuantityRef.FocusAsync().ConfigureAwait(false);
            CalculateGrossAndNetAmt();
        }
    }
    private async Task OnSalesTypeKeyDownAsync(KeyboardEventArgs arg)
    {
        // Enter on the sales type moves focus to the item search box.
        if (arg.Key == "Enter")
        { 
            await SearchRef.FocusAsync().ConfigureAwait(false);
        }
    }
    private async Task OnRemarksKeyDownAsync(KeyboardEventArgs arg)
    {
        if (arg.Key == "Enter")
        {
            // Pressing Enter in the remarks box submits the sale; this check stops a second submit
            // while one is already running, or one that fails the primary button's check.
            if (DisablePrimaryBtn || DisableSubmitBtn())
                return;
            await OnDialogSubmitAsync(true).ConfigureAwait(false);
        }
    }
    private void OnCustomerChanged(int accountId)
    {
        SalesMaster.AccountId = accountId;
    }
    private void OnSalesTypeChanged(PurchaseType salesType)
    {
        SalesMaster.SalesType = salesType;
    }
    /// <summary>
    /// Toggles one row only and leaves GlobalTaxable unchanged.
    /// </summary>
    void TaxableChanged(bool isChecked, DtoForSalesDetail item)
    {
        item.IsTaxable = isChecked;
        item.Tax = isChecked ? ((item.SubTotal - item.Discount) * 13) / 100 : 0;
        item.NetAmount = item.SubTotal - item.Discount + item.Tax;
        CalculateGrossAndNetAmt();
    }
    /// <summary>
    /// Converts a percentage to an amount, e.g. 10 percent of a subtotal of 250 gives a discount of
    /// 25; above 100 percent the row's discount is reset to zero.
    /// </summary>
    private async Task OnGridDiscountPercentInputAsync(decimal discountPercent, DtoForSalesDetail item)
    {
        if (discountPercent > 100)
        {
            ToastService.ShowError("Discount can't be greater than 100%");
            await Task.Delay(30).ConfigureAwait(false);
            item.Discount = 0;
            item.DiscountPercent = 0;
        }
        else
        {
            item.Discount = (discountPercent * item.SubTotal) / 100;
            item.DiscountPercent = discountPercent;
        }
        item.Tax = item.IsTaxable ? ((item.SubTotal - item.Discount) * 13) / 100 : 0;
        item.NetAmount = item.SubTotal - item.Discount + item.Tax;
        CalculateGrossAndNetAmt();
    }
    /// <summary>
    /// Freight exists only on the master and is added to the net amount after the rows are summed.
    /// </summary>
    void OnFreightInput(decimal frieght)
    {
        SalesMaster.Freight = frieght;
        CalculateGrossAndNetAmt();
    }
    /// <summary>
    /// The callback passed to the generator sets the confirmation flag and the id to record, then
    /// requests a re-render; the spinner is cleared after the generator returns.
    /// </summary>
    private async Task PrintSalesAsync(int masterId)
    {
        ShowPdfSpinner = true;
        await PdfGenerationService.GenerateSalesInvoicePdfAsync(masterId, "", () =>
        {
            ShowPrintConfirmation = true;
            MasterIdToPrint = masterId;
            InvokeAsync(StateHasChanged);
        }).ConfigureAwait(false);
        ShowPdfSpinner = false; 
        InvokeAsync(StateHasChanged);  
    }
    /// <summary>
    /// Declining only hides the confirmation; accepting sends the print count update in the
    /// background without waiting for it, with the staff id as text.
    /// </summary>
    private void SubmitPrintConfirmation(bool status)
    {
        if (!status)
        { 
            ShowPrintConfirmation = false;
            return;
        }
        _ = Task.Run(async () =>
        { 
            await SalesClient.UpdateSalesPrintCountAsync(new()
            {
                MasterId = MasterIdToPrint,
                PrintedBy = AuthResponse?.EmployeeInfo?.StaffId.ToString()
            });
        });
        ShowPrintConfirmation = false;
        InvokeAsync(StateHasChanged);
    }
    /// <summary>
    /// Overwrites every row's taxable flag and tax with the header choice, replacing per-row
    /// settings made through TaxableChanged.
    /// </summary>
    private void GlobalTaxableCheckedChanged(bool isChecked)
    {
        GlobalTaxable = isChecked;
        SalesMaster.SalesDetails.ForEach(x => 
        {
            x.IsTaxable = isChecked;
            x.Tax = isChecked ? ((x.SubTotal - x.Discount) * 13) / 100 : 0;
            x.NetAmount = x.SubTotal - x.Discount + x.Tax;
        });
        CalculateGrossAndNetAmt(); 
    }
    /// <summary>
    /// Runs when the item entry dialog closes; on success the item list is reloaded so a newly
    /// created item can be picked, then focus returns to the search box.
    /// </summary>
    private async Task SubmitItemsAsync(bool status)
    {
        if (!status)
        {
            ShowItemEntry = false;
            return;
        }
        try
        {
            ShowItemEntry = false;             
            var items = await ItemClient.GetSalableItemsWithStockAsync((int)ScomsConfig.VOfficeId, TransactionStockType.Sales).ConfigureAwait(false);
            IssueStocks = items.ToList();
            await Task.Delay(30).ConfigureAwait(false);
            await SearchRef.FocusAsync().ConfigureAwait(false);
        }
        catch(HttpRequestException ex)
        {
            Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
        }
        catch(Exception e)
        {
            ToastService.ShowError(e.Message);   
        }            
    }
    /// <summary>
    /// Runs when the customer entry dialog closes; on success the customer list is reloaded with
    /// the same filter as at init and the returned account id becomes the sale's customer.
    /// </summary>
    private async Task SubmitVendorAsync(VendorEntryComponent.OnCloseResponse onClose)
    {
        if (!onClose.Status)
        {
            ShowVendorEntry = false;
            return;
        }
        try
        {
            ShowVendorEntry = false;
            var customers = await CustomersClient.GetCusSupListAsync().ConfigureAwait(false);
            Customers = customers.Where(x => x.Type == ((int)CustomerTypes.Customer).ToString()).ToList();
            SalesMaster.AccountId = onClose.Id;
            await Task.Delay(30).ConfigureAwait(false);
            await SearchRef.FocusAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
    }
}
