/*
 * Drives a dialog for creating or editing a purchase bill: it loads the organization profile from
 * local storage, the supplier list and the full item list, and, when MasterId is positive, the
 * stored purchase to edit. Clicking a row in the item grid adds a detail line or raises the
 * quantity of a matching one. Every edit of quantity, rate, discount, taxable flag, freight or
 * bill-level amounts recomputes the line figures and then the bill totals through
 * CalculateGrossAndNetAmt. The primary dialog button, or Enter in Remarks, sends the stamped
 * purchase to the purchase client, closes the dialog through CloseDialog and then asks the PDF
 * service for the voucher. The markup is built by hand, and focus moves between the supplier list,
 * item search and quantity box after short delays that let a render capture component references
 * first.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.ScomsInventory;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Accounting.Components.Setup;
using Allevik.Scoms.Inventory.Components.Items;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Calendar;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Pos;
using Blazored.LocalStorage;
using Microsoft.JSInterop;
using NepDate.Extensions;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;

namespace Allevik.Scoms.Inventory.Components.Purchase;

/// <summary>
/// The component has no Razor markup of its own: BuildRenderTree supplies the whole tree, so every
/// visual change goes through the builder calls in the Render region, whose literal sequence
/// numbers must stay fixed per call site for Blazor's diffing.
/// </summary>
public class CreatePurchaseComponent:ComponentBase
{
    #region Injection

    [Inject] public IPdfGenerationService PdfGenerationService { get; set; }
    [Inject] public IJSRuntime JsRuntime { get; set; }
    [Inject] public IPreviewer Previewer { get; set; }
    [Inject] public ITemplateDesignClient TemplateClient { get; set; }
    [Inject] public IVoucherClient VoucherClient { get; set; }
    [Inject] public ILocalStorageService LocalStorageService { get; set; }
    /// <summary>
    /// Loads a purchase for edit and submits the stamped purchase; the submit response carries the
    /// voucher id that drives the PDF export.
    /// </summary>
    [Inject] public IPurchaseClient PurchaseClient { get; set; }
    [Inject] public IItemClient ItemClient { get; set; }
    [Inject] public IToastService ToastService { get; set; }
    [Inject] public ICustomersClient CustomersClient { get; set; }

    #endregion

    #region Parameter

    /// <summary>
    /// Invoked with false when the dialog is cancelled and with true after a successful submit.
    /// </summary>
    [Parameter] public EventCallback<bool> CloseDialog { get; set; }
    /// <summary>
    /// A positive value switches the component into edit mode (title, button text, loading the
    /// stored purchase, initial focus target); zero or negative means a new purchase.
    /// </summary>
    [Parameter] public int MasterId { get; set; }

    #endregion

    #region Refs

    /// <summary>
    /// Captured while the dialog content renders, so it stays null until the spinner is gone and
    /// the form has rendered once; focus calls on it therefore come after a short delay.
    /// </summary>
    ScomsDropdownList<short, CustomersDto> SupplierRef;
    /// <summary>
    /// Every quantity cell in the detail grid captures into this single field, so after a render it
    /// holds whichever quantity box was captured last; OnItemRowClickedAsync focuses it after
    /// adding a line.
    /// </summary>
    ScomsNumericTextBox<decimal> QuantityRef;

    #endregion

    #region Field/Props

    /// <summary>
    /// Dto for purchase master data
    /// </summary>
    public DtoForPurchaseMaster Purchase { get; set; } = new();
    /// <summary>
    /// Disable dialog primary button
    /// </summary>
    public bool DisablePrimaryBtn { get; set; } = false;
    /// <summary>
    /// List of suppliers
    /// </summary>
    public List<CustomersDto> Suppliers { get; set; }
    /// <summary>
    /// Primary button of dialog text
    /// </summary>
    public string PrimaryBtnText { get; set; } = "Save";
    /// <summary>
    /// Spinner to show and hide
    /// </summary>
    public bool ShowSpinner { get; set; }
    /// <summary>
    /// List of item to be shown in grid
    /// </summary>
    public List<DtoForItems> Items { get; set; }
    /// <summary>
    /// For org profile
    /// </summary>
    public DtosForOrgnAuthResponse AuthResponse { get; set; }
    /// <summary>
    /// Dynamic title
    /// </summary>
    public string Title { get; set; }
    /// <summary>
    /// PDF spinner in action
    /// </summary>
    public bool ShowPdfSpinner { get; set; }
    /// <summary>
    /// Fee received accounts of org/tenant
    /// </summary>
    public List<DtoForFeeReceivedAccount> FeeReceivedAccounts { get; set; }
    /// <summary>
    /// Reference for search dialog
    /// </summary>
    public ScomsTextBox SearchRef { get; set; }
    /// <summary>
    /// Grid of searched item
    /// </summary>
    public ScomsGridView<DtoForItems> ItemsGrid { get; set; }
    /// <summary>
    /// Show item entry dialog on runtime
    /// </summary>
    public bool ShowItemEntry { get; set; } = false;
    /// <summary>
    /// Show vendor dialog on runtime
    /// </summary>
    public bool ShowVendorEntry { get; set; } = false;

    #endregion

    #region Life cycle method

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Set before the first await, so the first render Blazor performs when this method
            // yields already shows the spinner instead of the form, whose grids would otherwise
            // bind to the still-null Suppliers and Items lists.
            ShowSpinner = true;

            // Org response
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

            Title = MasterId > 0? "Edit Purchase" : "Create Purchase";
            PrimaryBtnText = MasterId > 0? "Update" : "Save";

            #region async programming

            // Suppliers and items are fetched concurrently and awaited together; if either task
            // fails, Task.WhenAll rethrows and the catch blocks below report it, leaving both
            // lists unset.
            var suppliersTask = Task.Run(async () =>
            {
                var suppliers = await CustomersClient.GetCusSupListAsync().ConfigureAwait(false);

                // Type is a string, so it is compared with the Suppliers enum's integer value
                // written as text; only supplier accounts reach the dropdown. SubmitVendorAsync
                // repeats the same filter.
                return suppliers.Where(x => x.Type == ((int)CustomerTypes.Suppliers).ToString()).ToList();
            });

            // PageNumber and PageSize are both sent as 0 for the office in ScomsConfig.VOfficeId;
            // the returned list is kept whole in Items and narrowed later by the item grid's
            // Search.
            var itemsFilter = new ItemsFilter() { OfficeId = ScomsConfig.VOfficeId, PageNumber = 0, PageSize = 0 };

            var itemsTask = Task.Run(async () => await ItemClient.GetItemsAsync(itemsFilter).ConfigureAwait(false));

            await Task.WhenAll(suppliersTask, itemsTask);

            // Result is read only after WhenAll has completed, so neither access blocks.
            Suppliers = suppliersTask.Result;
            Items = itemsTask.Result.ToList();

            #endregion

            #region Edit data

            // Edit mode replaces the whole Purchase object with the stored one and rebuilds its
            // totals from the detail lines. New mode keeps the fresh object and presets a cash
            // purchase dated today, converted with NepDate's ToNepaliDate and kept as a string.
            if (MasterId > 0)
            {
                Purchase = await PurchaseClient.GetPurchaseAsync(MasterId).ConfigureAwait(false);

                CalculateGrossAndNetAmt();
            }
            else
            {
                Purchase.PurchaseType = PurchaseType.Cash;

                Purchase.PurchaseDate = DateTime.Now.ToNepaliDate().ToString();
            }

            #endregion
        }
        catch(HttpRequestException e)
        {
            // HTTP failures go to the shared handler with the toast service; any other exception
            // shows its message as an error toast.
            HandleException.HttpRequestException(e, ToastService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            // Runs after failures too, so the form always replaces the spinner.
            ShowSpinner = false;

            // Requests a render of the form now that the spinner is off; the 30 ms delay that
            // follows gives that render time to capture SupplierRef and SearchRef before one of
            // them is focused.
            InvokeAsync(StateHasChanged);

            await Task.Delay(30).ConfigureAwait(false);

            // New purchases start at the supplier dropdown; edits start at the item search box.
            if (MasterId <= 0)
            {
                await SupplierRef.FocusAsync().ConfigureAwait(false);
            }
            else
            {
                await SearchRef.FocusAsync().ConfigureAwait(false);
            }
        }
    }
    #endregion

    #region Events

    /// <summary>
    /// Stores the string picked in DatePickerComponent as-is; DisableSubmitBtn only checks that it
    /// isn't blank.
    /// </summary>
    private void OnSaveDateChanged(string date)
    {
        Purchase.PurchaseDate = date;
    }
    /// <summary>
    /// The gross total is always the sum of line SubTotals. When the profile's OrgnType is anything
    /// but Profit, including a missing profile, bill Tax and Discount are also overwritten with
    /// line sums. For Profit they keep what was typed into the bill-level boxes, which are editable
    /// only in that case. Freight is never derived. Example: lines with SubTotal 100 and 50,
    /// Discount 0 and 10, Tax 13 and 0, Freight 5 give SubTotal 150, Discount 10, Tax 13 and
    /// NetAmount 150 − 10 + 13 + 5 = 158.
    /// </summary>
    private void CalculateGrossAndNetAmt()
    {
        Purchase.SubTotal = Purchase.PurchaseDetails.Sum(x => x.SubTotal);

        if (AuthResponse?.TenantOfficesProfile?.OrgnType != OrgnTypes.Profit)
        {
            Purchase.Tax = Purchase.PurchaseDetails.Sum(x => x.Tax);
            Purchase.Discount = Purchase.PurchaseDetails.Sum(x => x.Discount);
        }

        Purchase.NetAmount = Purchase.SubTotal - Purchase.Discount + Purchase.Tax + Purchase.Freight;
    }
    /// <summary>
    /// Removal is by reference, so exactly the clicked line object goes. Totals are rebuilt from
    /// the remaining lines, and an empty list gives a gross total of 0.
    /// </summary>
    private void RemoveItemFromGrid(DtoForPurchaseDetail item)
    {
        Purchase.PurchaseDetails.Remove(item);

        CalculateGrossAndNetAmt();
    }
    /// <summary>
    /// Recomputes one line from the new quantity and its current rate, then the bill. A discount
    /// larger than the new SubTotal is reset to 0. Tax applies the 0.13 factor to the discounted
    /// amount, and only on taxable lines. Example: rate 200, quantity 3, discount 50, taxable gives
    /// SubTotal 600, Tax (600 − 50) × 0.13 = 71.5 and NetAmount 621.5. Lowering the quantity to 0.2
    /// gives SubTotal 40, so the discount of 50 drops to 0 and Tax becomes 5.2.
    /// </summary>
    private void OnGridQuantityInput(decimal quantity, DtoForPurchaseDetail item)
    {
        item.Quantity = quantity;

        item.SubTotal = item.Quantity * item.Rate;

        if (item.SubTotal < item.Discount) item.Discount = 0;

        item.Tax = item.IsTaxable ? (item.SubTotal - item.Discount) * 0.13m : 0m;

        item.NetAmount = item.SubTotal - item.Discount + item.Tax;

        CalculateGrossAndNetAmt();
    }
    /// <summary>
    /// Same line formula as OnGridQuantityInput, driven by a new rate with the line's current
    /// quantity; the two handlers and the other line calculations must stay in step.
    /// </summary>
    private void OnGridRateInput(decimal rate, DtoForPurchaseDetail item)
    {
        item.Rate = rate;

        item.SubTotal = item.Quantity * item.Rate;

        if (item.SubTotal < item.Discount) item.Discount = 0;

        item.Tax = item.IsTaxable ? (item.SubTotal - item.Discount) * 0.13m : 0m;

        item.NetAmount = item.SubTotal - item.Discount + item.Tax;

        CalculateGrossAndNetAmt();
    }
    /// <summary>
    /// The typed discount is checked against the line's existing SubTotal before use. A larger
    /// value raises an error toast and the discount becomes 0; a value equal to SubTotal is
    /// accepted and gives zero tax and net. The awaited delay makes the handler return an
    /// unfinished task, so Blazor renders once before the reset and again when it completes.
    /// Example: SubTotal 400 and discount 100 on a taxable line give Tax 39 and NetAmount 339.
    /// </summary>
    private async Task OnGridDiscountInputAsync(decimal discount, DtoForPurchaseDetail item)
    {
        if (item.SubTotal < discount)
        {
            ToastService.ShowError("Discount can't be greater than sub total");

            await Task.Delay(30).ConfigureAwait(false);

            item.Discount = 0;
        }
        else
        {
            item.Discount = discount;
        }

        item.Tax = item.IsTaxable ? (item.SubTotal - item.Discount) * 0.13m : 0m;

        item.NetAmount = item.SubTotal - item.Discount + item.Tax;

        CalculateGrossAndNetAmt();
    }
    /// <summary>
    /// Receives the dialog's close result: false closes through CloseDialog without saving. For
    /// true it blocks the primary button and requires at least one detail line. It stamps the
    /// creator only for new purchases and the updater, year, office and fiscal year on every save,
    /// copies the supplier name and organization type, then submits. On success it closes the
    /// dialog with true before exporting the voucher PDF.
    /// </summary>
    private async Task OnDialogSubmitAsync(bool status)
    {
        if (!status)
        {
            await CloseDialog.InvokeAsync(false);
            return;
        }

        try
        {
            DisablePrimaryBtn = true;
            PrimaryBtnText = "Saving...";

            // A null Purchase, a null list and an empty list all fail this check; the early return
            // still passes through finally, which re-enables the button.
            if (Purchase?.PurchaseDetails?.Any() is not true)
            {
                ToastService.ShowError("Please add items to purchase");
                return;
            }

            // Edits keep the creator fields returned by GetPurchaseAsync; only new purchases set
            // them here.
            if (MasterId <= 0)
            {
                Purchase.CreatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId;
                Purchase.CreatedDateTime = DateTime.UtcNow;
            }

            Purchase.LastUpdatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId;
            Purchase.LastUpdatedDateTime = DateTime.UtcNow;
            Purchase.YearId = ScomsConfig.UserYear;
            Purchase.OfficeId = ScomsConfig.VOfficeId;
            Purchase.VOfficeId = ScomsConfig.VOfficeId;
            Purchase.FYearId = ScomsConfig.FiscalYearId;
            // Looks the name up in the loaded Suppliers by the chosen AccountId; no match leaves
            // it null.
            Purchase.AccountName = Suppliers?.FirstOrDefault(x => x.AccountId == Purchase.AccountId)?.Name;
            Purchase.OrgnTypes = (OrgnTypes)AuthResponse?.TenantOfficesProfile?.OrgnType;

            var response = await PurchaseClient.SubmitPurchaseAsync(Purchase).ConfigureAwait(false);

            // A failed response shows the server's message and leaves the dialog open with the
            // entered data.
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }

            ToastService.ShowSuccess("Purchase submitted successfully");

            // The parent callback is dispatched through the component's InvokeAsync.
            await InvokeAsync(() => CloseDialog.InvokeAsync(true)).ConfigureAwait(false);

            // Exports the voucher id from the submit response, not MasterId.
            await VoucherExportToPdfAsync(response.Values.VoucherId).ConfigureAwait(false);
        }
        catch (HttpRequestException e)
        {
            HandleException.HttpRequestException(e, ToastService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            // Runs after validation failures, server errors and exceptions alike, so the button
            // becomes usable again afterwards.
            DisablePrimaryBtn = false;
            PrimaryBtnText = "Save";
        }
    }
    /// <summary>
    /// Returns true while a required input is missing: a blank bill number, date or remarks, or no
    /// supplier chosen (AccountId 0 or lower). BuildRenderTree combines it with DisablePrimaryBtn,
    /// and OnRemarksKeyDownAsync checks it before an Enter submit. Detail lines are checked in
    /// OnDialogSubmitAsync, not here.
    /// </summary>
    private bool DisableSubmitBtn()
    {
        return string.IsNullOrWhiteSpace(Purchase?.PurchaseBillNo) || string.IsNullOrWhiteSpace(Purchase?.PurchaseDate) || (Purchase?.AccountId <= 0) || string.IsNullOrWhiteSpace(Purchase?.Remarks);
    }
    /// <summary>
    /// The PDF spinner flag wraps the service call. Nothing is caught here, so a failure reaches
    /// OnDialogSubmitAsync's catch blocks.
    /// </summary>
    private async Task VoucherExportToPdfAsync(int masterId)
    {
        ShowPdfSpinner = true;

        await PdfGenerationService.GenerateVoucherPdfAsync(masterId).ConfigureAwait(false);

        ShowPdfSpinner = false;
    }
    /// <summary>
    /// Freight is entered only at bill level and is added to NetAmount as typed, for every
    /// organization type.
    /// </summary>
    private void OnFreightInput(decimal frieght)
    {
        Purchase.Freight = frieght;

        CalculateGrossAndNetAmt();
    }
    /// <summary>
    /// A clicked item merges into an existing line only when both ItemsId and the line's Rate match
    /// the item's PurchaseRate. A line whose rate was edited no longer matches, so the same item
    /// can appear on several lines at different rates. A merge adds 1 to the quantity, recomputes
    /// tax on the line's current discount, and returns without moving focus.
    /// </summary>
    private async Task OnItemRowClickedAsync(DtoForItems item)
    {
        var purchaseDetail = Purchase.PurchaseDetails.FirstOrDefault(x => x.ItemsId == item.ItemsId && x.Rate == (decimal)item.PurchaseRate);

        if (purchaseDetail is not null)
        {
            purchaseDetail.Quantity += 1;

            purchaseDetail.SubTotal = purchaseDetail.Quantity * purchaseDetail.Rate;

            purchaseDetail.Tax = purchaseDetail.IsTaxable ? (purchaseDetail.SubTotal - purchaseDetail.Discount) * 0.13m : 0m;

            purchaseDetail.NetAmount = purchaseDetail.SubTotal - purchaseDetail.Discount + purchaseDetail.Tax;

            CalculateGrossAndNetAmt();

            return;
        }
        else
        {
            // New lines compute tax in float from PurchaseRate with the 13/100 factor, then
            // convert to decimal. Example: a taxable item with PurchaseRate 100 becomes a line
            // with Quantity 1, SubTotal 100, Tax 13 and NetAmount 113, with no discount.
            float tax = item.IsTaxable ? item.PurchaseRate * 13f / 100f : 0;

            Purchase.PurchaseDetails.Add(new()
            {
                ItemsId = (short)item?.ItemsId,
                ItemName = item?.ItemsName,
                ItemCode = item?.ItemsCode,
                Quantity = 1,
                Rate = (decimal)item?.PurchaseRate!,
                SubTotal = (decimal)item?.PurchaseRate!,
                Tax = (decimal)tax,
                NetAmount = (decimal)(item?.PurchaseRate! + tax),
                IsTaxable = (bool)item?.IsTaxable!,
                AssetsId = (int)item?.AssetsId!,
                IncomeId = (short)item?.IncomeId!,
                ExpensesId = (int)item?.ExpensesId!,
                Type = (ItemsType)item?.Type!
            });
        }

        // The await lets Blazor render the grid with the new row, so the quantity boxes re-render
        // and capture QuantityRef before it is focused. Totals are recomputed afterwards and
        // appear in the render that follows completion.
        await Task.Delay(30).ConfigureAwait(false);

        await QuantityRef.FocusAsync().ConfigureAwait(false);

        CalculateGrossAndNetAmt();
    }
    /// <summary>
    /// Enter in Remarks acts like pressing the primary button; DisablePrimaryBtn also keeps a
    /// second Enter from submitting while a save is running.
    /// </summary>
    private async Task OnRemarksKeyDownAsync(KeyboardEventArgs arg)
    {
        if (arg.Key == "Enter")
        {
            // This guard also checks DisableSubmitBtn, so Enter can't submit while a required
            // field is empty.
            if (DisablePrimaryBtn || DisableSubmitBtn()) return;

            await OnDialogSubmitAsync(true).ConfigureAwait(false);
        }
    }
    /// <summary>
    /// Enter in the bill number box moves focus to the item search box.
    /// </summary>
    private async Task OnBillNoKeyDownAsync(KeyboardEventArgs arg)
    {
        if (arg.Key == "Enter")
        {
            await SearchRef.FocusAsync().ConfigureAwait(false);
        }
    }
    /// <summary>
    /// The dropdown yields a short account id, which is stored straight into the purchase.
    /// </summary>
    private void OnSupplierChanged(short accountId)
    {
        Purchase.AccountId = accountId;
    }
    private void OnPurchaseTypeChanged(PurchaseType purchaseType)
    {
        Purchase.PurchaseType = purchaseType;
    }
    /// <summary>
    /// Reachable only through the bill discount box, which is editable only for Profit
    /// organizations; for any other type, CalculateGrossAndNetAmt overwrites the value with line
    /// sums.
    /// </summary>
    private void OnBillDiscountInput(decimal discount)
    {
        Purchase.Discount = discount;

        CalculateGrossAndNetAmt();
    }
    /// <summary>
    /// Same rule as the bill discount, applied to bill tax.
    /// </summary>
    private void OnBillTaxInput(decimal tax)
    {
        Purchase.Tax = tax;

        CalculateGrossAndNetAmt();
    }
    /// <summary>
    /// Toggling the flag recalculates the line tax on the discounted amount. Example: SubTotal 200
    /// and discount 20 give Tax 23.4 and NetAmount 203.4 when checked, or Tax 0 and NetAmount 180
    /// when unchecked.
    /// </summary>
    private void TaxableChanged(bool isChecked, DtoForPurchaseDetail item)
    {
        item.IsTaxable = isChecked;

        item.Tax = isChecked ? (item.SubTotal - item.Discount) * 0.13m : 0m;

        item.NetAmount = item.SubTotal - item.Discount + item.Tax;

        CalculateGrossAndNetAmt();
    }
    /// <summary>
    /// Closes the item entry dialog in both cases. On a save it reloads the whole item list with
    /// the same office filter used at start, so the new item appears in the grid, then returns
    /// focus to the search box after a render.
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

            var itemsFilter = new ItemsFilter() { OfficeId = ScomsConfig.VOfficeId, PageNumber = 0, PageSize = 0 };

            var items = await ItemClient.GetItemsAsync(itemsFilter).ConfigureAwait(false);

            Items = items.ToList();

            await Task.Delay(30).ConfigureAwait(false);
            await SearchRef.FocusAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException e)
        {
            HandleException.HttpRequestException(e, ToastService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
    }
    /// <summary>
    /// On a save it reloads and filters suppliers exactly as OnInitializedAsync does, selects the
    /// returned Id as the supplier (narrowed to short), and focuses the dropdown after a render.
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

            var suppliers = await CustomersClient.GetCusSupListAsync().ConfigureAwait(false);
            Suppliers = suppliers.Where(x => x.Type == ((int)CustomerTypes.Suppliers).ToString()).ToList();

            // Set after the reload, so the dropdown's list already holds the new supplier.
            Purchase.AccountId = (short)onClose.Id;

            await Task.Delay(30).ConfigureAwait(false);
            await SupplierRef.FocusAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException e)
        {
            HandleException.HttpRequestException(e, ToastService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
    }
    #endregion

    #region Render

    /// <summary>
    /// The PDF spinner is drawn outside the dialog, which is always shown. The item and vendor
    /// entry dialogs are appended only while their flags are set by the plus buttons, and their
    /// close handlers clear those flags.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (ShowPdfSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.AddComponentParameter(1, "Centered", true);
            builder.AddComponentParameter(2, "Label", "Exporting to PDF...");
            builder.CloseComponent();
        }

        builder.OpenComponent<ScomsDialog>(3);
        builder.AddComponentParameter(4, "ShowDialog", true);
        builder.AddComponentParameter(5, "OnClose", EventCallback.Factory.Create<bool>(this, OnDialogSubmitAsync));
        builder.AddComponentParameter(6, "Width", "1400px");
        builder.AddComponentParameter(7, "PrimaryButtonText", PrimaryBtnText);
        // Re-evaluated on every render: disabled during a save and while any required field is
        // missing.
        builder.AddComponentParameter(8, "DisablePrimaryButton", DisablePrimaryBtn || DisableSubmitBtn());
        builder.AddComponentParameter(9, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(10, Title)));
        builder.AddComponentParameter(11, "ChildContent", (RenderFragment)BuildDialogContent);
        builder.CloseComponent();

        if (ShowItemEntry)
        {
            builder.OpenComponent<ItemEntryComponent>(259);
            builder.AddComponentParameter(260, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitItemsAsync));
            builder.CloseComponent();
        }

        if (ShowVendorEntry)
        {
            builder.OpenComponent<VendorEntryComponent>(261);
            builder.AddComponentParameter(262, "CustomerType", CustomerTypes.Suppliers);
            builder.AddComponentParameter(263, "OnFormClosed", EventCallback.Factory.Create<VendorEntryComponent.OnCloseResponse>(this, SubmitVendorAsync));
            builder.CloseComponent();
        }
    }
    /// <summary>
    /// While loading, only the spinner renders, so SupplierRef, SearchRef, ItemsGrid and
    /// QuantityRef are not captured yet. Afterwards a col-md-9 column holds the date, supplier,
    /// type, bill number, detail grid, bill amounts and remarks, and a col-md-3 column holds the
    /// item search box, the new-item button and the item grid.
    /// </summary>
    private void BuildDialogContent(RenderTreeBuilder builder)
    {
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(12);
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(13, "div");
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "row g-2");

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "col-md-9");
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "row gx-2");

        // Purchase date
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "col-4 mb-1");
        builder.AddMarkupContent(22, "<label class=\"scoms-label\">Purchase Date<span class=\"text-danger\">*</span></label>");
        builder.OpenComponent<DatePickerComponent>(23);
        builder.AddComponentParameter(24, "SelectedDate", Purchase.PurchaseDate);
        builder.AddComponentParameter(25, "OnSelect", EventCallback.Factory.Create<string>(this, OnSaveDateChanged));
        builder.CloseComponent();
        builder.CloseElement();

        // Supplier
        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "col-3 mb-1");
        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "d-flex gap-1");
        builder.AddMarkupContent(31, "<label class=\"scoms-label\">Supplier<span class=\"text-danger\">*</span></label>");
        builder.OpenComponent<ScomsButton>(32);
        builder.AddComponentParameter(33, "ButtonClass", "p-0 border-0 brand-color");
        // Opens VendorEntryComponent; its result comes back through SubmitVendorAsync.
        builder.AddComponentParameter(34, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowVendorEntry = true));
        builder.AddComponentParameter(35, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(36, "<i style=\"font-size: 12px\" class=\"fa fa-plus\"></i>")));
        builder.CloseComponent();
        builder.CloseElement();
        builder.OpenComponent<ScomsDropdownList<short, CustomersDto>>(38);
        builder.AddComponentParameter(39, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(40, "EnableFilter", true);
        builder.AddComponentParameter(41, "DataSource", (IEnumerable<CustomersDto>)Suppliers);
        builder.AddComponentParameter(42, "Placeholder", "Supplier");
        builder.AddComponentParameter(43, "SelectedValue", Purchase.AccountId);
        builder.AddComponentParameter(44, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnSupplierChanged));
        // Entries read "Name - Address", and AccountId is narrowed to short to match
        // Purchase.AccountId.
        builder.AddComponentParameter(45, "GetItemText", new Func<CustomersDto, string>(supplier => supplier.Name + " - " + supplier.Address));
        builder.AddComponentParameter(46, "GetItemValue", new Func<CustomersDto, short>(supplier => (short)supplier.AccountId));
        builder.AddComponentReferenceCapture(47, value => SupplierRef = (ScomsDropdownList<short, CustomersDto>)value);
        builder.CloseComponent();
        builder.CloseElement();

        // Purchase type
        builder.OpenElement(49, "div");
        builder.AddAttribute(50, "class", "col-3 mb-1");
        builder.OpenElement(51, "div");
        builder.OpenComponent<ScomsDropdownList<PurchaseType, string>>(52);
        builder.AddComponentParameter(53, "EnableFilter", true);
        builder.AddComponentParameter(54, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(55, "Label", "Type");
        builder.AddComponentParameter(56, "SelectedValue", Purchase.PurchaseType);
        builder.AddComponentParameter(57, "SelectedValueChanged", EventCallback.Factory.Create<PurchaseType>(this, OnPurchaseTypeChanged));
        // The Return purchase type is left out of the choices. Names are parsed back into the enum
        // for values and shown through EnumHelper's description.
        builder.AddComponentParameter(58, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(PurchaseType)).Where(x => x != PurchaseType.Return.ToString()).ToList());
        builder.AddComponentParameter(59, "GetItemValue", new Func<string, PurchaseType>(name => (PurchaseType)Enum.Parse(typeof(PurchaseType), name)));
        builder.AddComponentParameter(60, "GetItemText", new Func<string, string>(name => EnumHelper.GetDescription((PurchaseType)Enum.Parse(typeof(PurchaseType), name))));
        builder.AddComponentParameter(61, "Placeholder", "Issue Status");
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Bill no
        builder.OpenElement(63, "div");
        builder.AddAttribute(64, "class", "col-2 mb-1");
        builder.OpenComponent<ScomsTextBox>(65);
        builder.AddComponentParameter(66, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(67, "MoveNextOnEnter", true);
        builder.AddComponentParameter(68, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnBillNoKeyDownAsync));
        builder.AddComponentParameter(69, "Label", "Purchase Bill No");
        builder.AddComponentParameter(70, "Placeholder", "Purchase Bill No");
        builder.AddComponentParameter(71, "Value", Purchase.PurchaseBillNo);
        builder.AddComponentParameter(72, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Purchase.PurchaseBillNo = value));
        builder.CloseComponent();
        builder.CloseElement();

        // Purchase details grid
        builder.OpenElement(74, "div");
        builder.AddAttribute(75, "class", "col- mb-1");
        builder.OpenComponent<ScomsGridView<DtoForPurchaseDetail>>(76);
        // The grid is bound to the same list the handlers change, so the next render shows added,
        // edited or removed lines.
        builder.AddComponentParameter(77, "DataSource", (IEnumerable<DtoForPurchaseDetail>)Purchase.PurchaseDetails);
        builder.AddComponentParameter(78, "MaxHeight", "230px");
        builder.AddComponentParameter(79, "Height", "230px");
        builder.AddComponentParameter(80, "ChildContent", (RenderFragment)(gridBuilder =>
        {
            gridBuilder.OpenComponent<GridColumns>(81);
            gridBuilder.AddComponentParameter(82, "ChildContent", (RenderFragment)BuildPurchaseDetailColumns);
            gridBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        // Gross total
        builder.OpenElement(159, "div");
        builder.AddAttribute(160, "class", "col-3 mb-1");
        builder.OpenComponent<ScomsNumericTextBox<decimal>>(161);
        // Read-only; the value comes from CalculateGrossAndNetAmt.
        builder.AddComponentParameter(162, "ReadOnly", true);
        builder.AddComponentParameter(163, "Label", "Gross Total");
        builder.AddComponentParameter(164, "Placeholder", "Gross Total");
        builder.AddComponentParameter(165, "Value", Purchase.SubTotal);
        builder.AddComponentParameter(166, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => Purchase.SubTotal = value));
        builder.CloseComponent();
        builder.CloseElement();

        // Bill discount
        builder.OpenElement(168, "div");
        builder.AddAttribute(169, "class", "col-2 mb-1");
        builder.OpenComponent<ScomsNumericTextBox<decimal>>(170);
        // Editable only when OrgnType is Profit, matching CalculateGrossAndNetAmt. OnInput
        // triggers recalculation, while ValueChanged only stores the value.
        builder.AddComponentParameter(171, "ReadOnly", AuthResponse?.TenantOfficesProfile?.OrgnType != OrgnTypes.Profit);
        builder.AddComponentParameter(172, "OnInput", EventCallback.Factory.Create<decimal>(this, OnBillDiscountInput));
        builder.AddComponentParameter(173, "Label", "Bill Discount");
        builder.AddComponentParameter(174, "Placeholder", "Discount");
        builder.AddComponentParameter(175, "Value", Purchase.Discount);
        builder.AddComponentParameter(176, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => Purchase.Discount = value));
        builder.CloseComponent();
        builder.CloseElement();

        // Bill VAT
        builder.OpenElement(178, "div");
        builder.AddAttribute(179, "class", "col-2 mb-1");
        builder.OpenComponent<ScomsNumericTextBox<decimal>>(180);
        builder.AddComponentParameter(181, "ReadOnly", AuthResponse?.TenantOfficesProfile?.OrgnType != OrgnTypes.Profit);
        builder.AddComponentParameter(182, "OnInput", EventCallback.Factory.Create<decimal>(this, OnBillTaxInput));
        builder.AddComponentParameter(183, "Label", "Bill VAT");
        builder.AddComponentParameter(184, "Placeholder", "VAT");
        builder.AddComponentParameter(185, "Value", Purchase.Tax);
        builder.AddComponentParameter(186, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => Purchase.Tax = value));
        builder.CloseComponent();
        builder.CloseElement();

        // Freight
        builder.OpenElement(188, "div");
        builder.AddAttribute(189, "class", "col-2 mb-1");
        builder.OpenComponent<ScomsNumericTextBox<decimal>>(190);
        builder.AddComponentParameter(191, "OnInput", EventCallback.Factory.Create<decimal>(this, OnFreightInput));
        builder.AddComponentParameter(192, "Label", "Freight");
        builder.AddComponentParameter(193, "Placeholder", "Freight");
        builder.AddComponentParameter(194, "Value", Purchase.Freight);
        builder.AddComponentParameter(195, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => Purchase.Freight = value));
        builder.CloseComponent();
        builder.CloseElement();

        // Net total
        builder.OpenElement(197, "div");
        builder.AddAttribute(198, "class", "col-3 mb-1");
        builder.OpenComponent<ScomsNumericTextBox<decimal>>(199);
        builder.AddComponentParameter(200, "ReadOnly", true);
        builder.AddComponentParameter(201, "Label", "Net Total");
        builder.AddComponentParameter(202, "Placeholder", "Net Total");
        builder.AddComponentParameter(203, "Value", Purchase.NetAmount);
        builder.AddComponentParameter(204, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => Purchase.NetAmount = value));
        builder.CloseComponent();
        builder.CloseElement();

        // Remarks
        builder.OpenElement(206, "div");
        builder.AddAttribute(207, "class", "col-12");
        builder.OpenComponent<ScomsTextBox>(208);
        builder.AddComponentParameter(209, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(210, "Label", "Remarks");
        builder.AddComponentParameter(211, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnRemarksKeyDownAsync));
        builder.AddComponentParameter(212, "Placeholder", "Remarks");
        builder.AddComponentParameter(213, "Value", Purchase.Remarks);
        builder.AddComponentParameter(214, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Purchase.Remarks = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        // Item search
        builder.OpenElement(216, "div");
        builder.AddAttribute(217, "class", "col-md-3");
        builder.OpenElement(218, "div");
        builder.AddAttribute(219, "class", "mb-1");
        builder.OpenElement(220, "div");
        builder.AddAttribute(221, "class", "d-flex gap-1");
        builder.OpenComponent<ScomsTextBox>(222);
        builder.AddComponentParameter(223, "Placeholder", "Search Item...");
        // Each keystroke is forwarded to the item grid's Search method; ItemsGrid is captured
        // further down at sequence 258.
        builder.AddComponentParameter(224, "OnInput", EventCallback.Factory.Create<string>(this, text => ItemsGrid.Search(text)));
        builder.AddComponentReferenceCapture(225, value => SearchRef = (ScomsTextBox)value);
        builder.CloseComponent();
        builder.OpenComponent<ScomsButton>(227);
        builder.AddComponentParameter(228, "Title", "New Item");
        builder.AddComponentParameter(229, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowItemEntry = true));
        builder.AddComponentParameter(230, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(231, "<i class=\"fa fa-plus\"></i>")));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<ScomsGridView<DtoForItems>>(233);
        builder.AddComponentParameter(234, "DataSource", (IEnumerable<DtoForItems>)Items);
        builder.AddComponentParameter(235, "MaxHeight", "375px");
        builder.AddComponentParameter(236, "Height", "375px");
        // A row click adds the item as a new line or raises the quantity of a matching one.
        builder.AddComponentParameter(237, "OnRowClicked", EventCallback.Factory.Create<DtoForItems>(this, OnItemRowClickedAsync));
        builder.AddComponentParameter(238, "EnableSorting", true);
        builder.AddComponentParameter(239, "ChildContent", (RenderFragment)(gridBuilder =>
        {
            gridBuilder.OpenComponent<GridColumns>(240);
            gridBuilder.AddComponentParameter(241, "ChildContent", (RenderFragment)BuildItemColumns);
            gridBuilder.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(258, value => ItemsGrid = (ScomsGridView<DtoForItems>)value);
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
    /// <summary>
    /// Code, name and stock columns for the item list; the name cell uses AddItemName with
    /// sequences 250 to 253.
    /// </summary>
    private void BuildItemColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridColumn>(242);
        builder.AddComponentParameter(243, "Heading", "Code");
        builder.AddComponentParameter(244, "Field", "ItemsCode");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(246);
        builder.AddComponentParameter(247, "Heading", "Item");
        builder.AddComponentParameter(248, "Field", "ItemsName");
        builder.AddComponentParameter(249, "Template", (RenderFragment<object>)(context => nameBuilder =>
            AddItemName(nameBuilder, 250, (context as DtoForItems)?.ItemsName)));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(255);
        builder.AddComponentParameter(256, "Heading", "Stock");
        builder.AddComponentParameter(257, "Field", "Stock");
        builder.CloseComponent();
    }
    /// <summary>
    /// Taxable, discount, tax and net columns render only when OrgnType is not Profit, the same
    /// case in which CalculateGrossAndNetAmt sums those line values into the bill. Editable cells
    /// cast the row context to DtoForPurchaseDetail and route OnInput to the line handlers; their
    /// ValueChanged callbacks only store values without recalculating.
    /// </summary>
    private void BuildPurchaseDetailColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridColumn>(83);
        builder.AddComponentParameter(84, "Heading", "Code");
        builder.AddComponentParameter(85, "Field", "ItemCode");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(87);
        builder.AddComponentParameter(88, "Heading", "Item");
        builder.AddComponentParameter(89, "Width", "100%");
        builder.AddComponentParameter(90, "MinWidth", "100%");
        builder.AddComponentParameter(91, "Field", "ItemName");
        builder.AddComponentParameter(92, "AggregateTemplate", (RenderFragment<decimal>)(_ => totalBuilder => totalBuilder.AddMarkupContent(93, "<span>Total</span>")));
        builder.AddComponentParameter(94, "Template", (RenderFragment<object>)(context => nameBuilder =>
            AddItemName(nameBuilder, 95, (context as DtoForPurchaseDetail)?.ItemName)));
        builder.CloseComponent();

        if (AuthResponse?.TenantOfficesProfile?.OrgnType != OrgnTypes.Profit)
        {
            builder.OpenComponent<GridColumn>(99);
            builder.AddComponentParameter(100, "Heading", "Taxable");
            builder.AddComponentParameter(101, "Field", "IsTaxable");
            builder.AddComponentParameter(102, "Template", (RenderFragment<object>)(context => cellBuilder =>
            {
                var item = context as DtoForPurchaseDetail;
                cellBuilder.OpenComponent<ScomsCheckbox>(103);
                cellBuilder.AddComponentParameter(104, "Checked", item.IsTaxable);
                cellBuilder.AddComponentParameter(105, "CheckedChanged", EventCallback.Factory.Create<bool>(this, isChecked => TaxableChanged(isChecked, item)));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        builder.OpenComponent<GridColumn>(106);
        builder.AddComponentParameter(107, "MinWidth", "80px");
        builder.AddComponentParameter(108, "Width", "80px");
        builder.AddComponentParameter(109, "Heading", "Quantity");
        builder.AddComponentParameter(110, "Field", "Quantity");
        builder.AddComponentParameter(111, "Template", (RenderFragment<object>)(context => cellBuilder =>
        {
            var item = context as DtoForPurchaseDetail;
            cellBuilder.OpenComponent<ScomsNumericTextBox<decimal>>(112);
            cellBuilder.AddComponentParameter(113, "Width", "80px");
            cellBuilder.AddComponentParameter(114, "OnInput", EventCallback.Factory.Create<decimal>(this, quantity => OnGridQuantityInput(quantity, item)));
            cellBuilder.AddComponentParameter(115, "Value", item.Quantity);
            cellBuilder.AddComponentParameter(116, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => item.Quantity = value));
            // Each rendered row overwrites this capture; see QuantityRef.
            cellBuilder.AddComponentReferenceCapture(117, value => QuantityRef = (ScomsNumericTextBox<decimal>)value);
            cellBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(119);
        builder.AddComponentParameter(120, "Heading", "Rate");
        builder.AddComponentParameter(121, "Field", "Rate");
        builder.AddComponentParameter(122, "Template", (RenderFragment<object>)(context => cellBuilder =>
        {
            var item = context as DtoForPurchaseDetail;
            cellBuilder.OpenComponent<ScomsNumericTextBox<decimal>>(123);
            cellBuilder.AddComponentParameter(124, "Width", "80px");
            cellBuilder.AddComponentParameter(125, "OnInput", EventCallback.Factory.Create<decimal>(this, rate => OnGridRateInput(rate, item)));
            cellBuilder.AddComponentParameter(126, "Value", item.Rate);
            cellBuilder.AddComponentParameter(127, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => item.Rate = value));
            cellBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(129);
        builder.AddComponentParameter(130, "Heading", "Amount");
        builder.AddComponentParameter(131, "Field", "SubTotal");
        builder.CloseComponent();

        if (AuthResponse?.TenantOfficesProfile?.OrgnType != OrgnTypes.Profit)
        {
            builder.OpenComponent<GridColumn>(132);
            builder.AddComponentParameter(133, "MinWidth", "80px");
            builder.AddComponentParameter(134, "Width", "80px");
            builder.AddComponentParameter(135, "Heading", "Dis");
            builder.AddComponentParameter(136, "Field", "Discount");
            builder.AddComponentParameter(137, "Template", (RenderFragment<object>)(context => cellBuilder =>
            {
                var item = context as DtoForPurchaseDetail;
                cellBuilder.OpenComponent<ScomsNumericTextBox<decimal>>(138);
                cellBuilder.AddComponentParameter(139, "Width", "80px");
                cellBuilder.AddComponentParameter(140, "OnInput", EventCallback.Factory.Create<decimal>(this, discount => OnGridDiscountInputAsync(discount, item)));
                cellBuilder.AddComponentParameter(141, "Value", item.Discount);
                cellBuilder.AddComponentParameter(142, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => item.Discount = value));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(144);
            builder.AddComponentParameter(145, "Heading", "Tax");
            builder.AddComponentParameter(146, "Field", "Tax");
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(148);
            builder.AddComponentParameter(149, "Heading", "Net Amt");
            builder.AddComponentParameter(150, "Field", "NetAmount");
            builder.CloseComponent();
        }

        builder.OpenComponent<GridColumn>(151);
        builder.AddComponentParameter(152, "Template", (RenderFragment<object>)(context => cellBuilder =>
        {
            var item = context as DtoForPurchaseDetail;
            cellBuilder.OpenComponent<ScomsButton>(153);
            cellBuilder.AddComponentParameter(154, "ButtonClass", "m-0 p-0 text-danger");
            cellBuilder.AddComponentParameter(155, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveItemFromGrid(item)));
            cellBuilder.AddComponentParameter(156, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(157, "<i class=\"fa fa-trash\"></i>")));
            cellBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
    /// <summary>
    /// Writes a span whose title holds the full name. Names up to 50 characters show in full;
    /// longer ones go through CustomTextLingth with 25. A null name fails the lifted length
    /// comparison and reaches the else branch, which adds null content. It uses sequence to
    /// sequence + 3, so callers leave at least four numbers, as 95→99 and 250→255 do.
    /// </summary>
    private static void AddItemName(RenderTreeBuilder builder, int sequence, string name)
    {
        builder.OpenElement(sequence, "span");
        builder.AddAttribute(sequence + 1, "title", name);

        if (name?.Length <= 50)
        {
            builder.AddContent(sequence + 2, name);
        }
        else
        {
            builder.AddContent(sequence + 3, name is null ? null : CYRODEX.Shared.StringHelper.StringHelper.CustomTextLingth(name, 25));
        }

        builder.CloseElement();
    }
    #endregion
}
