/*
 * A dialog for returning items from one recorded sale, chosen by MasterId. On initialization it
 * loads the sale's detail rows, sets each row's returned quantity to its sold quantity and checks
 * every row. The grid lists all rows. A row checkbox adds the row to FilteredSalesDetails or
 * removes it, and a numeric box edits the returned quantity, capped at the sold quantity.
 * Confirming the dialog sends only the checked rows and the remarks, renders the resulting voucher
 * to a PDF through a JavaScript function and closes the dialog with true.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.ScomsInventory;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Pos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;

namespace Allevik.Scoms.Inventory.Components.Sales;
public class SalesReturnEntryComponent : ComponentBase
{
    [Inject] public IJSRuntime JsRuntime { get; set; } = default!;
    [Inject] public IPreviewer Previewer { get; set; } = default!;
    [Inject] public ITemplateDesignClient TemplateClient { get; set; } = default!;
    [Inject] public IVoucherClient VoucherClient { get; set; } = default!;
    [Inject] public ILocalStorageService LocalStorageService { get; set; } = default!;
    [Inject] public ISalesClient SalesClient { get; set; } = default!;
    [Inject] public IToastService ToastService { get; set; } = default!;
    [Parameter] public EventCallback<bool> CloseDialog { get; set; }
    /// <summary>
    /// Id of the sale whose detail rows are loaded; it is also copied into the return request as
    /// its MasterId.
    /// </summary>
    [Parameter] public int MasterId { get; set; }
    private bool DisablePrimaryBtn { get; set; } = false;
    private string PrimaryBtnText { get; set; } = "Save";
    private List<CustomersDto> Customers { get; set; } = default!;
    private bool ShowSpinner { get; set; } = false;
    private DtosForOrgnAuthResponse AuthResponse { get; set; } = default!;
    private string Title { get; set; } = null!;
    private bool ShowPdfSpinner { get; set; } = false;
    private List<DtoForFeeReceivedAccount> FeeReceivedAccounts { get; set; } = default!;
    private List<DtoForItemsStock> IssueStocks { get; set; } = default!;
    private ScomsGridView<DtoForItemsStock> ItemStockGrid { get; set; } = default!;

    private DtoForSalesReturn SalesReturn { get; set; } = default!;
    /// <summary>
    /// Every detail row of the sale, used as the grid's data source; rows are never removed from
    /// it, so unchecked rows stay visible.
    /// </summary>
    private IEnumerable<DtoForSalesDetail> SalesDetails { get; set; } = new List<DtoForSalesDetail>();
    /// <summary>
    /// The checked rows, and the only rows sent on submit. The row checkbox tests membership by
    /// DetailId, not by reference.
    /// </summary>
    private List<DtoForSalesDetail> FilteredSalesDetails { get; set; } = new List<DtoForSalesDetail>();
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            // Staff id for CreatedBy and LastUpdatedBy comes from this stored value at submit
            // time.
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
            Title = "Sales Return";
            PrimaryBtnText = "Return";
            SalesReturn = new DtoForSalesReturn
            {
                MasterId = MasterId,
            };
            SalesDetails = await SalesClient.GetSalesDetailsAsync(MasterId).ConfigureAwait(false);
            // The default is a full return. If a row was sold with quantity 5, its returned
            // quantity starts at 5. DtoForSalesDetail is used with "as", so it is a class: the
            // ToList copy holds the same row objects, and the assignment changes the rows in
            // SalesDetails.
            SalesDetails.ToList().ForEach(x => x.ReturnedQuantity = x.Quantity);
            // A separate list, so that clearing the selection later leaves SalesDetails intact;
            // every row therefore starts checked.
            FilteredSalesDetails = SalesDetails.ToList();
        }
        catch (HttpRequestException httpRequestException)
        {
            HandleException.HttpRequestException(httpRequestException, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Cleared on success and on failure alike, so the dialog content replaces the spinner
            // either way.
            ShowSpinner = false;
        }
    }
    private async Task OnGridQuantityInputAsync(decimal quantity, DtoForSalesDetail item)
    {
        // With 5 sold and 7 typed, the user sees an error and, after a 30 ms pause, the returned
        // quantity goes back to 5. With 3 typed, 3 is stored.
        if (quantity > item.Quantity)
        {
            ToastService.ShowError("Returned quantity can not be greater than sold quantity");
            await Task.Delay(30).ConfigureAwait(false);
            item.ReturnedQuantity = item.Quantity;
            return;
        }
        item.ReturnedQuantity = quantity;
        item.SubTotal = item.Quantity * item.Rate;
    }
    private static void OnGridRateInput(decimal rate, DtoForSalesDetail item)
    {
        // Sets the rate and recomputes SubTotal as Quantity times Rate; a quantity of 4 at rate
        // 2.5 gives 10.
        item.Rate = rate;
        item.SubTotal = item.Quantity * item.Rate;
    }
    private async Task OnDialogSubmitAsync(bool status)
    {
        // A false status means the dialog was dismissed, so it closes with false and nothing is
        // sent.
        if (!status)
        {
            await CloseDialog.InvokeAsync(false);
            return;
        }
        try
        {
            DisablePrimaryBtn = true;
            PrimaryBtnText = "Saving...";

            // Audit ids and the fiscal year and office come from the stored auth info and
            // ScomsConfig just before sending, not from initialization.
            SalesReturn.CreatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId;
            SalesReturn.LastUpdatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId;
            SalesReturn.FYearId = ScomsConfig.FiscalYearId;
            SalesReturn.VOfficeId = ScomsConfig.VOfficeId;

            // Each detail carries only DetailId and ReturnedQuantity, taken from checked rows. An
            // unchecked row is left out entirely; it is not sent with a zero quantity.
            SalesReturn.SalesReturnDetails = FilteredSalesDetails.Select(x => new DtoForSalesReturnDetail
            {
                DetailId = x.DetailId,
                ReturnedQuantity = x.ReturnedQuantity
            }).ToList();

            // With every row unchecked the list is empty, so the count is 0; the user gets an
            // error and the return statement still runs the finally block below.
            if (SalesReturn?.SalesReturnDetails?.Count <= 0)
            {
                ToastService.ShowError("Please add at least one item to return");
                return;
            }

            var response = await SalesClient.SalesReturnAsync(SalesReturn).ConfigureAwait(false);

            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }
            ToastService.ShowSuccess("Sales return submitted successfully");

            // The id passed here is the VoucherId from the return response. The export catches its
            // own errors, so the dialog still closes with true if the PDF step fails.
            await VoucherExportToPdfAsync(response.Values.VoucherId).ConfigureAwait(false);


            // Earlier awaits use ConfigureAwait(false), so the close callback is routed through
            // the component's InvokeAsync dispatcher.
            await InvokeAsync(() => CloseDialog.InvokeAsync(true)).ConfigureAwait(false);
        }
        catch (HttpRequestException httpRequestException)
        {
            HandleException.HttpRequestException(httpRequestException, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Runs on every path, including early returns, so the button is re-enabled and its
            // text reset to "Save" after any outcome.
            DisablePrimaryBtn = false;
            PrimaryBtnText = "Save";
        }
    }
    private bool DisableSubmitBtn()
    {
        // Remarks are required: a blank or whitespace-only value keeps the button disabled, as do
        // loading and an active save.
        return DisablePrimaryBtn || ShowSpinner || string.IsNullOrWhiteSpace(SalesReturn?.Remarks);
    }
     
 
    private async Task VoucherExportToPdfAsync(int masterId)
    {
        try
        {
            ShowPdfSpinner = true;
            // Loads the saved voucher by id for the current virtual office, then the office's
            // default voucher template.
            var voucher = await VoucherClient.GetVoucherByIdAsync(masterId, (int)ScomsConfig.VOfficeId).ConfigureAwait(false);

            var template = await TemplateClient.GetDefaultTemplateAsync(ScomsConfig.OfficeId, TemplateType.Voucher).ConfigureAwait(false);

            // Without a template no PDF can be built, so the method stops after an error message
            // and no preview opens.
            if (template is null)
            {
                ToastService.ShowError("Voucher template is missing, please design the voucher template first, or contact with service provider.");
                return;
            }

            // The JavaScript function gets the voucher and both template parts and returns a
            // string that the previewer opens as the PDF location.
            var pdfUrl = await JsRuntime.InvokeAsync<string>("generateVoucherPdf", voucher, template.TemplateMaster, template.ReceiptTemplate);

            Previewer.OpenPreviewer(pdfUrl, "Voucher");
        }
        catch (HttpRequestException httpRequestException)
        {
            HandleException.HttpRequestException(httpRequestException, ToastService);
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
        // Checking the header selects all rows as a fresh copy of SalesDetails; unchecking clears
        // the selection list only.
        if (isChecked) FilteredSalesDetails = SalesDetails.ToList();
        else FilteredSalesDetails.Clear();
    }
    private void ItemChecked(DtoForSalesDetail item, bool isChecked)
    {
        if (isChecked) FilteredSalesDetails.Add(item);
        else
        {
            // The match is by DetailId, so a different object for the same detail is still
            // removed. If nothing matches, FirstOrDefault gives null and Remove returns false
            // without change.
            var removingItem = FilteredSalesDetails.FirstOrDefault(x => x.DetailId == item.DetailId);

            FilteredSalesDetails.Remove(removingItem);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The sequence numbers are fixed literals that the renderer uses to match elements between
        // renders. They must stay unique and must not be computed at run time.
        builder.OpenComponent<ScomsDialog>(0);
        builder.AddAttribute(1, "ShowDialog", true);
        // The dialog reports a bool through OnClose: true for the primary button and false for
        // dismissal, both handled by OnDialogSubmitAsync.
        builder.AddAttribute(2, "OnClose", EventCallback.Factory.Create<bool>(this, OnDialogSubmitAsync));
        builder.AddAttribute(3, "Width", "500px");
        builder.AddAttribute(4, "ShowAsPanel", true);
        builder.AddAttribute(5, "PrimaryButtonText", PrimaryBtnText);
        // Evaluated on each render, so the button state follows the current spinner, saving state
        // and remarks.
        builder.AddAttribute(6, "DisablePrimaryButton", DisableSubmitBtn());
        builder.AddAttribute(7, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(8, Title)));
        builder.AddAttribute(9, "ChildContent", (RenderFragment)BuildDialogContent);
        builder.CloseComponent();
    }

    private void BuildDialogContent(RenderTreeBuilder builder)
    {
        // While loading, only the spinner renders; the grid and remarks box do not exist yet.
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(10);
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(11, "div");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "row gx-2");

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "col-12 mb-1");
        builder.OpenComponent<ScomsGridView<DtoForSalesDetail>>(16);
        // Bound to the full list, so the grid shows all rows whatever their checked state.
        builder.AddAttribute(17, "DataSource", SalesDetails);
        builder.AddAttribute(18, "Height", "400px");
        builder.AddAttribute(19, "MaxHeight", "400px");
        builder.AddAttribute(20, "ChildContent", (RenderFragment)(gridBuilder =>
        {
            gridBuilder.OpenComponent<GridColumns>(21);
            gridBuilder.AddAttribute(22, "ChildContent", (RenderFragment)BuildGridColumns);
            gridBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(57, "div");
        builder.AddAttribute(58, "class", "col-12");
        builder.OpenComponent<ScomsTextBox>(59);
        builder.AddAttribute(60, "EnableRequiredSymbol", true);
        builder.AddAttribute(61, "FloatingLabel", true);
        builder.AddAttribute(62, "Label", "Remarks");
        builder.AddAttribute(63, "Placeholder", "Remarks");
        builder.AddAttribute(64, "Value", SalesReturn.Remarks);
        // Writes straight into the request object, which also drives DisableSubmitBtn on the next
        // render.
        builder.AddAttribute(65, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SalesReturn.Remarks = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildGridColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridColumn>(23);
        builder.AddAttribute(24, "HeadingTemplate", (RenderFragment)(headingBuilder =>
        {
            headingBuilder.OpenComponent<ScomsCheckbox>(25);
            // The header shows checked only when the selection and the full list have equal
            // counts, for example 3 of 3 rows.
            headingBuilder.AddAttribute(26, "Checked", FilteredSalesDetails.Count == SalesDetails.Count());
            headingBuilder.AddAttribute(27, "CheckedChanged", EventCallback.Factory.Create<bool>(this, AllItemsChecked));
            headingBuilder.CloseComponent();
        }));
        builder.AddAttribute(28, "Template", (RenderFragment<object>)(context => rowBuilder =>
        {
            var item = context as DtoForSalesDetail;
            rowBuilder.OpenComponent<ScomsCheckbox>(29);
            // A row is checked when its DetailId appears in the selection, so the box stays
            // correct after the selection list is rebuilt by AllItemsChecked.
            rowBuilder.AddAttribute(30, "Checked", FilteredSalesDetails.Select(x => x.DetailId).Contains(item.DetailId));
            rowBuilder.AddAttribute(31, "CheckedChanged", EventCallback.Factory.Create<bool>(this, e => ItemChecked(item, e)));
            rowBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(33);
        builder.AddAttribute(34, "Heading", "Code");
        builder.AddAttribute(35, "Field", "ItemCode");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(37);
        builder.AddAttribute(38, "Heading", "Item");
        builder.AddAttribute(39, "Width", "100%");
        builder.AddAttribute(40, "MinWidth", "100%");
        builder.AddAttribute(41, "Field", "ItemName");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(43);
        builder.AddAttribute(44, "Heading", "Qty");
        builder.AddAttribute(45, "Field", "Quantity");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(47);
        builder.AddAttribute(48, "Heading", "Returned Qty");
        builder.AddAttribute(49, "Field", "ReturnedQuantity");
        builder.AddAttribute(50, "Template", (RenderFragment<object>)(context => rowBuilder =>
        {
            var item = context as DtoForSalesDetail;
            rowBuilder.OpenComponent<ScomsNumericTextBox<decimal>>(51);
            rowBuilder.AddAttribute(52, "Width", "80px");
            // OnInput checks each keystroke against the sold quantity. ValueChanged also writes
            // the committed value, capped at the sold quantity, so both handlers update
            // ReturnedQuantity.
            rowBuilder.AddAttribute(53, "OnInput", EventCallback.Factory.Create<decimal>(this, e => OnGridQuantityInputAsync(e, item)));
            rowBuilder.AddAttribute(54, "Value", item.ReturnedQuantity);
            rowBuilder.AddAttribute(55, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => item.ReturnedQuantity = value > item.Quantity ? item.Quantity : value));
            rowBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
