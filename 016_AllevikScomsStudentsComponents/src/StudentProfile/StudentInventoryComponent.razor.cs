/*
 * Displays a student's sales records and lets the user create a new credit or cash sale for that
 * student. Everything is built by hand in BuildRenderTree rather than from markup. On start it
 * reads the menu, the grid page size and the organisation info, then fills SalesFilter with the
 * current Nepali month and the student's account, and loads the sales list through
 * RefreshSalesMastersAsync. The entry dialog keeps a draft in SalesEntry, and item fields plus the
 * grid callbacks change its detail lines and totals. A successful submit shows the invoice PDF
 * through TransactionDetailsAsync and then reloads the list. Returned sales have their amounts
 * shown as positive numbers and get their own row colour.
 */
using System.Net.Http;
using System.Runtime.CompilerServices;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.ScomsInventory;
using CYRODEX.UI.Components.Interface;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.ListView;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Pos;
using Allevik.Scoms.Shared.Services;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;

namespace Allevik.Scoms.Students.Components.StudentProfile;

public class StudentInventoryComponent : ComponentBase
{
    /// <summary>
    /// Set while the sales list is loading. When true, BuildRenderTree shows a spinner in place of
    /// the toolbar, the list or grid, and the entry dialog.
    /// </summary>
    public bool ShowSpinner { get; set; } = false;

    [Parameter]
    public int ListViewPageSize { get; set; } = 3;

    [Parameter]
    public string MaxHeight { get; set; } = "300px";

    [Inject]
    public ITemplateDesignClient TemplateClient { get; set; }

    [Inject]
    public IPreviewer Previewer { get; set; }

    [Inject]
    public IItemClient ItemClient { get; set; }

    [Inject]
    public ITransactionClient TransactionClient { get; set; }

    [Inject]
    public ILocalStorageService LocalStorageService { get; set; }

    [Inject]
    public ISalesClient SalesClient { get; set; }

    [Inject]
    public IJSRuntime JsRuntime { get; set; }

    [Inject]
    public IToastService ToastService { get; set; }

    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter]
    public string ApplicationUrl { get; set; }

    [Parameter]
    public string MenuUrl { get; set; }

    [Parameter]
    public int StudentId { get; set; }

    [Parameter]
    public int ClassId { get; set; }

    [Parameter]
    public bool ShowStaticActionsOnly { get; set; }

    /// <summary>
    /// Items offered in the entry dialog's drop-down. Loaded from the salable items of the current
    /// office each time the entry dialog opens.
    /// </summary>
    public IEnumerable<DtoForItems> IssueStocks { get; set; }

    /// <summary>
    /// Item currently picked in the drop-down. OnQuantityChangedAsync needs it to add a line and
    /// clears it after each add.
    /// </summary>
    public DtoForItems IssueStock { get; set; }

    public IEnumerable<DtoForSalesMaster> SalesMasters { get; set; }

    /// <summary>
    /// Captured by reference from the desktop grid. The toolbar search box calls Search on it, so
    /// it stays unset on mobile, where no grid is built.
    /// </summary>
    public ScomsGridView<DtoForSalesMaster> SalesMasterGridView { get; set; }

    public DtoForSubMenus SubMenu { get; set; }

    /// <summary>
    /// Page size for the desktop grid, returned by the script function calculatePageSize during
    /// initialisation.
    /// </summary>
    public int PageSize { get; set; }

    public bool ShowSalesEntryDialog { get; set; }

    public bool DisableSalesEntryDialogPrimaryBtn { get; set; }

    public string SalesEntryDialogPrimaryBtnText { get; set; }

    public bool ShowSalesDialogSpinner { get; set; }

    /// <summary>
    /// Draft sale edited in the entry dialog. OpenSalesEntryDialogAsync replaces it each time the
    /// dialog opens, and its SalesDetails and totals are changed in place by the item and grid
    /// handlers.
    /// </summary>
    public DtoForSalesMaster SalesEntry { get; set; }

    /// <summary>
    /// Organisation and staff info read from local storage. Supplies the organisation type and the
    /// staff id stamped on submitted sales and reprint records.
    /// </summary>
    public DtosForOrgnAuthResponse AuthResponse { get; set; }

    /// <summary>
    /// ItemId, ItemName, Quantity and Rate hold the line being entered above the entry grid. They
    /// become a detail line only when OnQuantityChangedAsync accepts them.
    /// </summary>
    public int ItemId { get; set; }

    public string ItemName { get; set; }

    public decimal Quantity { get; set; }

    public decimal Rate { get; set; }

    public bool ShowPdfSpinner { get; set; }

    /// <summary>
    /// Captured reference to the Remarks box, so focus can move to it after a line is added.
    /// </summary>
    public ScomsTextBox RemarksRef { get; set; }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // The spinner goes up before any await, so the first render shows it while the menu,
            // page size and filter are being prepared.
            ShowSpinner = true;
            // ApplicationUrl and MenuUrl are given a leading slash before the lookup. The
            // resulting SubMenu supplies the toolbar's action buttons.
            SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
            PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
            // The organisation info is stored under the key orgnInfo. Its tenant profile gives the
            // OrgnType that is cast into the filter below.
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo");
            // The default range runs from the first day of the current Nepali month up to today's
            // Nepali date. Both dates are kept as strings.
            SalesFilter.FromDate = StringHelper.FirstDateOfCurrentMonthInNepali().ToString();
            SalesFilter.ToDate = DateTime.Now.ToNepaliDate().ToString();
            SalesFilter.OfficeId = ScomsConfig.VOfficeId;
            SalesFilter.OrgnTypes = (OrgnTypes)AuthResponse?.TenantOfficesProfile?.OrgnType;
            // The student's id acts as the account id, so the list holds only this student's
            // sales.
            SalesFilter.AccountId = StudentId;
            SalesFilter.OfficeId = ScomsConfig.VOfficeId;
            SalesFilter.PageNumber = 0;
            SalesFilter.PageSize = 0;

            // Loading the list goes through the same path as later refreshes, which also
            // re-renders in its own finally block.
            await RefreshSalesMastersAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            // HTTP failures go to the shared handler. Any other exception only shows its message
            // in a toast, and the component still renders.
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
    /// Fetches sales for the current SalesFilter and normalises returned entries. It is called at
    /// startup, after a date change, after a successful submit, and from OnSalesEntryAsync.
    /// </summary>
    private async Task RefreshSalesMastersAsync()
    {
        try
        {
            ShowSpinner = true;
            SalesMasters = await SalesClient.GetSalesMastersAsync(SalesFilter).ConfigureAwait(false);
            // Entries whose Ref matches RefType.Returned have every amount replaced by its
            // absolute value, so they read as positive figures. For example a NetAmount of -250 is
            // shown as 250, and SetGridRowColor marks the row instead.
            SalesMasters.Where(x => x.Ref == RefType.Returned.ToString()).ToList().ForEach(x =>
            {
                x.Discount = Math.Abs(x.Discount);
                x.NetAmount = Math.Abs(x.NetAmount);
                x.Tax = Math.Abs(x.Tax);
                x.SubTotal = Math.Abs(x.SubTotal);
                x.TaxableAmount = Math.Abs(x.TaxableAmount);
                x.NonTaxableAmount = Math.Abs(x.NonTaxableAmount);
            });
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
            // The awaits above use ConfigureAwait(false). The re-render is therefore routed
            // through InvokeAsync so StateHasChanged runs on the renderer's context.
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Opens an empty entry dialog. Its only shown effect is OpenSalesEntryDialogAsync.
    /// </summary>
    private async Task OnAddBtnClickedAsync()
    {
        await OpenSalesEntryDialogAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Closes the entry dialog. The list is reloaded only when the dialog reports true.
    /// </summary>
    private async Task OnSalesEntryAsync(bool status)
    {
        ShowSalesEntryDialog = false;

        if (status)
        {
            await RefreshSalesMastersAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Row style callback for the desktop grid. Returned sales get "#FFEBEB" and every other sale
    /// gets "#fff".
    /// </summary>
    private static string SetGridRowColor(DtoForSalesMaster sales)
    {
        return sales.Ref == RefType.Returned.ToString() ? "#FFEBEB" : "#fff";
    }    

    /// <summary>
    /// Resets the item inputs and starts a fresh draft dated today in the Nepali calendar, tied to
    /// the student and defaulting to credit. It then loads the stock list while the dialog spinner
    /// shows.
    /// </summary>
    private async Task OpenSalesEntryDialogAsync()
    {
        try
        {
            ShowSalesEntryDialog = true;
            SalesEntryDialogPrimaryBtnText = "Save";
            DisableSalesEntryDialogPrimaryBtn = false;
            ShowSalesDialogSpinner = true;
            ItemId = 0;
            ItemName = string.Empty;
            Rate = 0;
            Quantity = 0;
            SalesEntry = new DtoForSalesMaster
            {
                SaveDate = DateTime.Now.ToNepaliDate().ToString(),
                AccountId = StudentId,
                SalesType = PurchaseType.Credit
            };

            // Items are requested for the current office with the Sales stock type. Each is later
            // shown as its name followed by its stock count.
            IssueStocks = await ItemClient.GetSalableItemsWithStockAsync(
                ScomsConfig.VOfficeId, TransactionStockType.Sales).ConfigureAwait(false);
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
            // The dialog spinner is cleared even when loading fails, so the dialog opens with an
            // empty item list rather than staying in the loading state.
            ShowSalesDialogSpinner = false;
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Handles the entry dialog's close event. False means the dialog was dismissed. True means the
    /// primary button was pressed and a save is attempted.
    /// </summary>
    private async Task OnSalesSubmitAsync(bool status)
    {
        if (!status)
        {
            ShowSalesEntryDialog = false;
            return;
        }

        try
        {
            // The button is switched to a saving state first. Every return below, including the
            // validation failures, still passes through the finally block, which restores the text
            // and enables the button again.
            SalesEntryDialogPrimaryBtnText = "Saving...";
            DisableSalesEntryDialogPrimaryBtn = true;

            // These two checks repeat the conditions that BuildSalesEntryDialog uses to disable
            // the primary button: remarks must be present and at least one line must exist.
            if (string.IsNullOrWhiteSpace(SalesEntry?.Remarks))
            {
                ToastService.ShowError("Please enter remarks");
                return;
            }

            if (!(SalesEntry?.SalesDetails?.Any() ?? false))
            {
                ToastService.ShowError("Please add items to issue");
                return;
            }

            // Creator fields are set only for an entry with MasterId zero or less. The update
            // fields below are set on every submit.
            if (SalesEntry.MasterId <= 0)
            {
                SalesEntry.CreatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId;
                SalesEntry.CreatedDateTime = DateTime.UtcNow;
            }

            SalesEntry.AccountId = StudentId;
            SalesEntry.LastUpdatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId;
            SalesEntry.YearId = ScomsConfig.UserYear;
            SalesEntry.OfficeId = ScomsConfig.VOfficeId;
            SalesEntry.IOfficeId = ScomsConfig.IOfficeId;
            SalesEntry.VOfficeId = ScomsConfig.VOfficeId;
            // ClassId is narrowed to short for the DTO, as ItemsId is when lines are added.
            SalesEntry.ClassId = (short)ClassId;
            SalesEntry.LastUpdatedDateTime = DateTime.UtcNow;
            SalesEntry.OrgnTypes = (OrgnTypes)AuthResponse?.TenantOfficesProfile?.OrgnType;

            var response = await SalesClient.SubmitSalesAsync(SalesEntry).ConfigureAwait(false);

            // A response that is not successful keeps the dialog open with the draft intact, so
            // the user can retry.
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }

            ToastService.ShowSuccess("Sales submitted successfully");
            ShowSalesEntryDialog = false;

            // The returned InvoiceId is printed with ref "B", which takes the GST invoice branch
            // of TransactionDetailsAsync. The list refresh runs only after the preview has been
            // prepared.
            await TransactionDetailsAsync(response.InvoiceId, "B").ConfigureAwait(false);

            await RefreshSalesMastersAsync().ConfigureAwait(false);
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
            SalesEntryDialogPrimaryBtnText = "Save";
            DisableSalesEntryDialogPrimaryBtn = false;
        }
    }

    /// <summary>
    /// Adds the pending item as a detail line. It runs on a key press in the Quantity box, and the
    /// plus button calls it with a synthetic Enter key, so both paths share these checks.
    /// </summary>
    private async Task OnQuantityChangedAsync(KeyboardEventArgs args)
    {
        if (args.Key != "Enter")
        {
            return;
        }

        // The checks run in order: rate first, then the selected item, then quantity. When rate or
        // item is missing, Quantity is cleared after a 100 ms delay.
        if (Rate <= 0)
        {
            ToastService.ShowError("Please enter rate");
            await Task.Delay(100).ConfigureAwait(false);
            Quantity = 0;
            return;
        }

        if (IssueStock == null)
        {
            ToastService.ShowError("Please select an item");
            await Task.Delay(100).ConfigureAwait(false);
            Quantity = 0;
            return;
        }

        if (Quantity <= 0)
        {
            ToastService.ShowError("Please enter quantity");
            return;
        }

        // A line with the same item id and the same rate is merged rather than duplicated. The
        // same item at a different rate becomes a separate line.
        var checkItem = SalesEntry.SalesDetails.FirstOrDefault(x => x.ItemsId == ItemId && x.Rate == Rate);

        if (checkItem != null)
        {
            // Merging example: an existing line has quantity 2 at rate 50 and 3 more are added.
            // Quantity becomes 5, and SubTotal and NetAmount both become 250.
            checkItem.Quantity += Quantity;
            checkItem.SubTotal = checkItem.Quantity * Rate;
            checkItem.NetAmount = checkItem.SubTotal;
        }
        else
        {
            // A new line takes its ledger ids and display name from the selected stock record. Net
            // equals subtotal because no discount or tax is applied here.
            SalesEntry.SalesDetails.Add(new DtoForSalesDetail
            {
                ItemsId = (short)ItemId,
                Quantity = Quantity,
                Rate = Rate,
                SubTotal = Quantity * Rate,
                NetAmount = Quantity * Rate,
                AssetsId = IssueStock.AssetsId,
                ExpensesId = IssueStock.ExpensesId,
                IncomeId = IssueStock.IncomeId,
                ItemName = IssueStock.ItemsName
            });
        }

        // The inputs are cleared so the next item starts fresh. Quantity is cleared after a 100 ms
        // delay.
        ItemId = 0;
        ItemName = string.Empty;
        IssueStock = null;
        Rate = 0;
        await Task.Delay(100).ConfigureAwait(false);
        Quantity = 0;

        // The header totals are recomputed from all lines after each add. The user is then sent to
        // Remarks, which must be filled before saving.
        CalculateGrossAndNetAmt();

        await RemarksRef.FocusAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Header SubTotal and NetAmount are plain sums over the lines. With lines of 250 and 100, both
    /// become 350, and with no lines both become 0.
    /// </summary>
    private void CalculateGrossAndNetAmt()
    {
        SalesEntry.SubTotal = SalesEntry.SalesDetails.Sum(x => x.SubTotal);
        SalesEntry.NetAmount = SalesEntry.SalesDetails.Sum(x => x.NetAmount);
    }

    /// <summary>
    /// Called by the trash button in each entry grid row. It removes that exact line object and
    /// recomputes the totals.
    /// </summary>
    private void RemoveItemFromGrid(DtoForSalesDetail item)
    {
        SalesEntry.SalesDetails.Remove(item);
        CalculateGrossAndNetAmt();
    }

    /// <summary>
    /// Runs on each keystroke in a grid Quantity cell. Example: quantity 4 at rate 25 gives a
    /// SubTotal and NetAmount of 100 for the line, and the header totals follow.
    /// </summary>
    private void OnGridQuantityInput(decimal quantity, DtoForSalesDetail item)
    {
        item.Quantity = quantity;
        item.SubTotal = item.Quantity * item.Rate;
        item.NetAmount = item.Quantity * item.Rate;

        CalculateGrossAndNetAmt();
    }

    /// <summary>
    /// Rate counterpart of OnGridQuantityInput. The line amounts are recomputed from the line's
    /// current quantity and the new rate.
    /// </summary>
    private void OnGridRateInput(decimal rate, DtoForSalesDetail item)
    {
        item.Rate = rate;
        item.SubTotal = item.Quantity * item.Rate;
        item.NetAmount = item.Quantity * item.Rate;

        CalculateGrossAndNetAmt();
    }

    /// <summary>
    /// Picking an item pre-fills the rate from its sales rate and sets quantity to 1, so pressing
    /// Enter or the plus button straight away adds one unit.
    /// </summary>
    private void OnIssueStockChanged(DtoForItems stockDetails)
    {
        ItemId = stockDetails.ItemsId;
        ItemName = stockDetails.ItemsName;
        Rate = (decimal)stockDetails.SalesRate;
        IssueStock = stockDetails;
        Quantity = 1;
    }

    /// <summary>
    /// Loads a transaction and opens its printable preview. Ref "B" renders a GST invoice, and any
    /// other ref renders a receipt. A ref of "P" fetches details as MonthlyPayment, and every other
    /// ref fetches them as Admission.
    /// </summary>
    private async Task TransactionDetailsAsync(int masterId, string transactionRef)
    {
        try
        {
            ShowPdfSpinner = true;

            var transactionDetails = await TransactionClient.GetTransactionDetailsAsync
                (masterId, masterId, transactionRef == "P" ? IntimationType.MonthlyPayment : IntimationType.Admission).ConfigureAwait(false);

            // This check stops only when StudentInfos exists and is empty. A null result or a null
            // StudentInfos does not match == false, so the code goes on.
            if (transactionDetails?.StudentInfos?.Any() == false)
            {
                ToastService.ShowError("Transaction details not found");
                return;
            }
            if (transactionRef == "B")
            {
                foreach (var student in transactionDetails.StudentInfos)
                {
                    // The amount in words is Balance plus DrAmount minus Discount, truncated to
                    // long. Example: a balance of 100, DrAmount of 500 and Discount of 50 give
                    // 550.
                    student.InWords = StringHelper.AmountToWords((long)(student?.IntimationMaster?.Balance + (student?.IntimationMaster?.DrAmount - student?.IntimationMaster?.Discount)));
                }

                // The office's default GST invoice template is required. Without it an error toast
                // is shown and no PDF is generated.
                var gstInvoiceTemplate = await TemplateClient.GetDefaultTemplateAsync(ScomsConfig.VOfficeId, TemplateType.GstInvoice, "").ConfigureAwait(false);
                if (gstInvoiceTemplate == null)
                {
                    ToastService.ShowError("Invoice template is missing, please design the invoice template first, or contact with service provider.");
                    return;
                }
                // The script function generateInvoicePdf receives the student infos and both
                // template parts. It returns the URL that the previewer opens.
                var invoicePdfUrl = await JsRuntime.InvokeAsync<string>("generateInvoicePdf", transactionDetails?.StudentInfos, gstInvoiceTemplate?.TemplateMaster, gstInvoiceTemplate?.ReceiptTemplate);

                // The callback passed to the previewer builds a reprint record of type Admission,
                // carrying the current print count and the staff id, or 0 when none is known.
                Previewer.OpenPreviewer(invoicePdfUrl, "Invoice", () =>
                {
                    try
                    {
                        var rePrintUpdate = new DtoForRePrintUpdate
                        {
                            StudentId = StudentId,
                            MasterId = masterId,
                            UserId = (int)(AuthResponse?.EmployeeInfo?.StaffId ?? 0),
                            PUserId = (int)(AuthResponse?.EmployeeInfo?.StaffId ?? 0),
                            DateTime = DateTime.UtcNow.ToString(),
                            PCount = (short)transactionDetails?.StudentInfos?.FirstOrDefault()?.IntimationMaster?.PCount,
                            IntimationType = IntimationType.Admission
                        };

                        // The update is started on a background task and not awaited. The catch
                        // blocks around it cover building the record, while failures inside the
                        // task stay in that task.
                        _ = Task.Run(async () =>
                        {
                            await TransactionClient.UpdateTransactionRePrintAsync(rePrintUpdate).ConfigureAwait(false);
                        });
                    }
                    catch (HttpRequestException ex)
                    {
                        HandleException.HttpRequestException(ex, ToastService);
                    }
                    catch (Exception ex)
                    {
                        ToastService.ShowError(ex.Message);
                    }
                }, false);

                return;
            }

            // Receipt path: only the first student's TenderAmount is put into words, truncated to
            // long.
            transactionDetails.StudentInfos.FirstOrDefault().InWords = StringHelper.AmountToWords((long)transactionDetails.StudentInfos.FirstOrDefault().IntimationMaster.TenderAmount);
            var transactionTemplate = await TemplateClient.GetDefaultTemplateAsync(ScomsConfig.VOfficeId, TemplateType.Receipt, "").ConfigureAwait(false);

            if (transactionTemplate == null)
            {
                ToastService.ShowError("Receipt template is missing, please design the receipt template first, or contact with service provider.");
                return;
            }

            var receiptPdfUrl = await JsRuntime.InvokeAsync<string>("generateInvoicePdf", transactionDetails?.StudentInfos, transactionTemplate?.TemplateMaster, transactionTemplate?.ReceiptTemplate);

            // Same reprint callback as the invoice path, but the record is tagged MonthlyPayment.
            Previewer.OpenPreviewer(receiptPdfUrl, "Receipt", () =>
            {
                try
                {
                    var rePrintUpdate = new DtoForRePrintUpdate()
                    {
                        StudentId = StudentId,
                        MasterId = masterId,
                        UserId = (int)(AuthResponse?.EmployeeInfo?.StaffId ?? 0),
                        PUserId = (int)(AuthResponse?.EmployeeInfo?.StaffId ?? 0),
                        DateTime = DateTime.UtcNow.ToString(),
                        PCount = (short)transactionDetails?.StudentInfos?.FirstOrDefault()?.IntimationMaster?.PCount,
                        IntimationType = IntimationType.MonthlyPayment
                    };

                    _ = Task.Run(async () =>
                    {
                        await TransactionClient.UpdateTransactionRePrintAsync(rePrintUpdate).ConfigureAwait(false);
                    });
                }
                catch (HttpRequestException ex)
                {
                    HandleException.HttpRequestException(ex, ToastService);
                }
                catch (Exception ex)
                {
                    ToastService.ShowError(ex.Message);
                }
            }, false);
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

    /// <summary>
    /// Switching to credit sets CashAmount to 0, and any other type sets it to the current
    /// NetAmount. Example: with a NetAmount of 500, choosing Cash pre-fills 500.
    /// </summary>
    private void OnPaymentTypeChangedAsync(PurchaseType purchaseType)
    {
        SalesEntry.SalesType = purchaseType;
        SalesEntry.CashAmount = SalesEntry.SalesType == PurchaseType.Credit ? 0 : SalesEntry.NetAmount;
    }

    /// <summary>
    /// Fetches the lines of one sale. It starts from an empty array, so an error yields no rows
    /// rather than null, and both the details dialog and the grid's detail rows can bind the result
    /// directly.
    /// </summary>
    private async Task<IEnumerable<DtoForSalesDetail>> GetSalesDetailsAsync(DtoForSalesMaster salesMaster)
    {
        IEnumerable<DtoForSalesDetail> salesDetails = Array.Empty<DtoForSalesDetail>();
        try
        {
            salesDetails = await SalesClient.GetSalesDetailsAsync(salesMaster.MasterId).ConfigureAwait(false);

            // Only returned sales are normalised. For them, rate, quantity and every amount are
            // shown as absolute values, matching what RefreshSalesMastersAsync does for the header
            // rows.
            if (salesMaster.Ref != RefType.Returned.ToString()) return salesDetails;

             salesDetails.ToList().ForEach(x =>
            {
                x.Rate = Math.Abs(x.Rate);
                x.Quantity = Math.Abs(x.Quantity);
                x.SubTotal = Math.Abs(x.SubTotal);
                x.Discount = Math.Abs(x.Discount);
                x.Tax = Math.Abs(x.Tax);
                x.NetAmount = Math.Abs(x.NetAmount);
            });
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }

        return salesDetails;
    }

    /// <summary>
    /// Opened from a mobile list item. The details dialog shows a spinner while lines for the
    /// tapped sale load, titled with its RefNo.
    /// </summary>
    private async Task OnSalesClickedAsync(DtoForSalesMaster salesMaster)
    {
        ShowSalesDetailsDialog = true;
        ShowSalesDialogSpinner = true;
        SalesDetailsDialogTitle = "Details of Ref No: " + salesMaster.RefNo;
        SalesDetails = await GetSalesDetailsAsync(salesMaster).ConfigureAwait(false);
        ShowSalesDialogSpinner = false;
    }

    public IEnumerable<DtoForSalesDetail> SalesDetails { get; set; }

    public bool ShowSalesDetailsDialog { get; set; }

    public string SalesDetailsDialogTitle { get; set; }

    /*Sales Filter*/
    public SalesFilter SalesFilter { get; set; } = new();

    /// <summary>
    /// The picker's dates are copied as given, and the list is fetched again for the new range.
    /// </summary>
    private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
    {
        SalesFilter.FromDate = dateRange.FromDate;
        SalesFilter.ToDate = dateRange.ToDate;

        await RefreshSalesMastersAsync().ConfigureAwait(false);
    }
    /*Sales Filter*/

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The PDF spinner is independent of the others, so it can show on top of whatever else
        // renders below.
        if (ShowPdfSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.AddComponentParameter(1, "Centered", true);
            builder.AddComponentParameter(2, "Label", "Exporting to PDF...");
            builder.CloseComponent();
        }

        // While the list is loading, the toolbar, the list or grid, and the entry dialog are all
        // left out. The details dialog further down is built in every state.
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(3);
            builder.CloseComponent();
        }
        else
        {
            // ShowStaticActionsOnly hides the whole toolbar, including the action buttons, the
            // date range picker and the search box.
            if (!ShowStaticActionsOnly)
            {
                BuildToolbar(builder);
            }

            // Mobile devices get a paged card list with a tap-to-open details dialog. Other
            // devices get the sortable grid with expandable detail rows.
            if (ScomsConfig.IsMobileDevice)
            {
                BuildSalesListView(builder);
            }
            else
            {
                BuildSalesGridView(builder);
            }

            BuildSalesEntryDialog(builder);
        }

        BuildSalesDetailsDialog(builder);
    }

    /// <summary>
    /// Builds the card header: one button per submenu action, the date range picker, and on desktop
    /// a search box.
    /// </summary>
    private void BuildToolbar(RenderTreeBuilder builder)
    {
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "card");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "card-header py-1 px-2");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "d-flex gap-1 align-items-md-center flex-column flex-md-row");

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "d-flex gap-1");
        // A missing SubMenu or a null action list yields no buttons. Sequence numbers 12 to 20 are
        // reused on each pass of the loop, as the render tree allows within a loop.
        foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
        {
            builder.OpenComponent<ScomsButton>(12);
            builder.AddComponentParameter(13, "Title", action.Title);
            builder.AddComponentParameter(14, "ButtonClass", action.ButtonClass);
            builder.AddComponentParameter(15, "TooltipPosition", TooltipPosition.Bottom);
            // Clicks and disabled state are resolved by ActionService from each action's Function
            // and Method values, with this component passed in.
            builder.AddComponentParameter(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
            builder.AddComponentParameter(17, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
            builder.AddComponentParameter(18, "ChildContent", (RenderFragment)(iconBuilder =>
            {
                iconBuilder.OpenElement(19, "i");
                iconBuilder.AddAttribute(20, "class", action?.Icon);
                iconBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "d-flex gap-1 flex-column flex-md-row");
        // The picker is seeded with the filter's current dates and calls OnDateRangeChangedAsync
        // when the range changes.
        builder.OpenComponent<CYRODEXDateRangePicker>(24);
        builder.AddComponentParameter(25, "OnDateRangeChanged", EventCallback.Factory.Create<CYRODEXDateRange>(this, OnDateRangeChangedAsync));
        builder.AddComponentParameter(26, "Width", "400px");
        builder.AddComponentParameter(27, "MobileWidth", "100%");
        builder.AddComponentParameter(28, "FromDate", SalesFilter.FromDate);
        builder.AddComponentParameter(29, "ToDate", SalesFilter.ToDate);
        builder.CloseComponent();
        builder.CloseElement();

        // The search box is only built when the grid is, because its handler calls
        // SalesMasterGridView.Search, which exists only after the grid reference is captured.
        if (!ScomsConfig.IsMobileDevice)
        {
            builder.AddMarkupContent(30, "<div class=\"mx-auto\"></div>");
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<ScomsTextBox>(33);
            builder.AddComponentParameter(34, "Placeholder", "Search");
            builder.AddComponentParameter(35, "OnInput", EventCallback.Factory.Create<string>(this, e => SalesMasterGridView.Search(e)));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Each card shows the pay type badge, the reference number, and the date with remarks. Tapping
    /// a card opens the details dialog through OnSalesClickedAsync.
    /// </summary>
    private void BuildSalesListView(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsListViewComponent<DtoForSalesMaster>>(36);
        builder.AddComponentParameter(37, "DividerWidth", "94%");
        builder.AddComponentParameter(38, "DataSource", SalesMasters);
        builder.AddComponentParameter(39, "EnablePagination", true);
        builder.AddComponentParameter(40, "PageSize", ListViewPageSize);
        builder.AddComponentParameter(41, "OnListItemClick", EventCallback.Factory.Create<DtoForSalesMaster>(this, OnSalesClickedAsync));
        builder.AddComponentParameter(42, "CssClass", "mt-1");
        builder.AddComponentParameter(43, "Style", "background-color: whitesmoke");
        builder.AddComponentParameter(44, "Template", (RenderFragment<DtoForSalesMaster>)(sales => itemBuilder =>
        {
            itemBuilder.OpenElement(45, "div");
            itemBuilder.AddAttribute(46, "class", "d-flex gap-2 align-items-center py-2");
            itemBuilder.OpenElement(47, "div");
            itemBuilder.AddAttribute(48, "class", "flex-grow-1");
            itemBuilder.OpenElement(49, "span");
            itemBuilder.AddAttribute(50, "class", "badge bg-primary");
            itemBuilder.AddContent(51, sales.SalesType);
            itemBuilder.CloseElement();
            itemBuilder.OpenElement(53, "p");
            itemBuilder.AddContent(54, "Ref No: ");
            itemBuilder.OpenElement(55, "strong");
            itemBuilder.AddContent(56, sales?.RefNo);
            itemBuilder.CloseElement();
            itemBuilder.CloseElement();
            itemBuilder.OpenElement(58, "p");
            itemBuilder.OpenElement(59, "strong");
            itemBuilder.AddContent(60, sales?.SaveDate);
            itemBuilder.CloseElement();
            itemBuilder.AddContent(61, " ");
            itemBuilder.AddContent(62, sales?.Remarks);
            itemBuilder.CloseElement();
            itemBuilder.CloseElement();
            itemBuilder.AddMarkupContent(64, "<div><i class=\"brand-color fa fa-angle-right\"></i></div>");
            itemBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Desktop grid of sales headers. Its columns come from AddGridColumn, with starting sequences
    /// four apart because each column uses three numbers.
    /// </summary>
    private void BuildSalesGridView(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsGridView<DtoForSalesMaster>>(65);
        builder.AddComponentParameter(66, "DataSource", SalesMasters);
        builder.AddComponentParameter(67, "SetGridRowColor", (Func<DtoForSalesMaster, string>)SetGridRowColor);
        builder.AddComponentParameter(68, "EnableSorting", true);
        builder.AddComponentParameter(69, "PageSize", PageSize);
        builder.AddComponentParameter(70, "EnablePagination", true);
        builder.AddComponentParameter(71, "AllowColumnsSelection", true);
        builder.AddComponentParameter(72, "EnableHover", true);
        builder.AddComponentParameter(73, "ChildContent", (RenderFragment)(columnsBuilder =>
        {
            columnsBuilder.OpenComponent<GridColumns>(74);
            columnsBuilder.AddComponentParameter(75, "ChildContent", (RenderFragment)(columnBuilder =>
            {
                AddGridColumn(columnBuilder, 76, "Ref No.", "RefNo");
                AddGridColumn(columnBuilder, 80, "Date", "SaveDate");
                AddGridColumn(columnBuilder, 84, "Net Amount", "NetAmount");
                AddGridColumn(columnBuilder, 88, "Pay Type", "SalesType");
                AddGridColumn(columnBuilder, 92, "Sales By", "CreatedByDisplayName");
            }));
            columnsBuilder.CloseComponent();
        }));
        // Expanding a row builds a nested grid whose GetData calls GetSalesDetailsAsync for that
        // sale, so lines are fetched only when a row is expanded.
        builder.AddComponentParameter(95, "DetailTemplate", (RenderFragment<DtoForSalesMaster>)(sales => detailBuilder =>
        {
            detailBuilder.OpenComponent<ScomsGridView<DtoForSalesDetail>>(96);
            detailBuilder.AddComponentParameter(97, "GetData", (Func<Task<IEnumerable<DtoForSalesDetail>>>)(() => GetSalesDetailsAsync(sales)));
            detailBuilder.AddComponentParameter(98, "EnableSorting", true);
            detailBuilder.AddComponentParameter(99, "SpinnerContainerHeight", "100px");
            // Sequence 101 reserves 101 through 117 for SalesDetailColumns, which fits below the
            // 118 used for the reference capture.
            detailBuilder.AddComponentParameter(100, "ChildContent", SalesDetailColumns(101));
            detailBuilder.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(118, value => SalesMasterGridView = (ScomsGridView<DtoForSalesMaster>)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the entry dialog as a side panel. Its OnClose event drives OnSalesSubmitAsync for
    /// both saving and dismissing.
    /// </summary>
    private void BuildSalesEntryDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsDialog>(119);
        builder.AddComponentParameter(120, "ShowDialog", ShowSalesEntryDialog);
        builder.AddComponentParameter(121, "ShowAsPanel", true);
        builder.AddComponentParameter(122, "Width", "700px");
        // The footer shows only for entries with MasterId zero or less. When SalesEntry is null,
        // the lifted comparison is false and the footer is hidden.
        builder.AddComponentParameter(123, "ShowFooter", SalesEntry?.MasterId <= 0);
        builder.AddComponentParameter(124, "PrimaryButtonText", SalesEntryDialogPrimaryBtnText);
        // The primary button stays disabled while saving or loading, when there are no lines, or
        // when Remarks is blank. These are the same rules OnSalesSubmitAsync checks.
        builder.AddComponentParameter(125, "DisablePrimaryButton", DisableSalesEntryDialogPrimaryBtn || ShowSalesDialogSpinner
            || SalesEntry?.SalesDetails?.Any() != true || string.IsNullOrWhiteSpace(SalesEntry?.Remarks));
        builder.AddComponentParameter(126, "OnClose", EventCallback.Factory.Create<bool>(this, OnSalesSubmitAsync));
        builder.AddComponentParameter(127, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(128, "Sales Entry")));
        builder.AddComponentParameter(129, "ChildContent", (RenderFragment)BuildSalesEntryContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// While the stock list loads, only a spinner shows. After that the panel shows the item row,
    /// the lines grid, payment type, grand total and remarks.
    /// </summary>
    private void BuildSalesEntryContent(RenderTreeBuilder builder)
    {
        if (ShowSalesDialogSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(130);
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(131, "div");
        builder.AddAttribute(132, "class", "d-flex gap-1 mb-1");

        builder.OpenElement(133, "div");
        builder.AddAttribute(134, "class", "flex-grow-1");
        builder.OpenComponent<ScomsDropdownList<DtoForItems, DtoForItems>>(135);
        builder.AddComponentParameter(136, "FloatingLabel", true);
        builder.AddComponentParameter(137, "EnableFilter", true);
        builder.AddComponentParameter(138, "DataSource", IssueStocks);
        builder.AddComponentParameter(139, "Label", "Item - Stock");
        builder.AddComponentParameter(140, "Placeholder", "Item - Stock");
        builder.AddComponentParameter(141, "SelectedValue", IssueStock);
        builder.AddComponentParameter(142, "SelectedValueChanged", EventCallback.Factory.Create<DtoForItems>(this, OnIssueStockChanged));
        // Each item appears as its name, a dash, and its stock count. The whole DTO is the
        // selected value, so OnIssueStockChanged receives the full stock record.
        builder.AddComponentParameter(143, "GetItemText", (Func<DtoForItems, string>)(item => item.ItemsName + " - " + item.Stock.ToString()));
        builder.AddComponentParameter(144, "GetItemValue", (Func<DtoForItems, DtoForItems>)(item => item));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(146, "div");
        builder.OpenComponent<ScomsNumericTextBox<decimal>>(147);
        builder.AddComponentParameter(148, "FloatingLabel", true);
        builder.AddComponentParameter(149, "Label", "Rate");
        builder.AddComponentParameter(150, "Placeholder", "Rate");
        builder.AddComponentParameter(151, "Value", Rate);
        builder.AddComponentParameter(152, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => Rate = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(154, "div");
        builder.OpenComponent<ScomsNumericTextBox<decimal>>(155);
        builder.AddComponentParameter(156, "FloatingLabel", true);
        // MoveNextOnEnter is off, so Enter in Quantity reaches OnQuantityChangedAsync through
        // OnKeyDown and adds the line instead of moving focus.
        builder.AddComponentParameter(157, "MoveNextOnEnter", false);
        builder.AddComponentParameter(158, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnQuantityChangedAsync));
        builder.AddComponentParameter(159, "Label", "Quantity");
        builder.AddComponentParameter(160, "Placeholder", "Quantity");
        builder.AddComponentParameter(161, "Value", Quantity);
        builder.AddComponentParameter(162, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => Quantity = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(164, "div");
        builder.OpenComponent<ScomsButton>(165);
        builder.AddComponentParameter(166, "ButtonClass", "py-2 btn-primary");
        // The plus button sends a made-up Enter key event, so it follows exactly the same checks
        // as pressing Enter.
        builder.AddComponentParameter(167, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnQuantityChangedAsync(new KeyboardEventArgs { Key = "Enter" })));
        builder.AddComponentParameter(168, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(169, "<i class=\"fa fa-plus\"></i>")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(170, "div");
        builder.AddAttribute(171, "class", "mb-1");
        builder.OpenComponent<ScomsGridView<DtoForSalesDetail>>(172);
        builder.AddComponentParameter(173, "DataSource", SalesEntry?.SalesDetails);
        builder.AddComponentParameter(174, "Height", "400px");
        builder.AddComponentParameter(175, "ChildContent", (RenderFragment)BuildSalesEntryColumns);
        builder.CloseComponent();
        builder.CloseElement();

        // Sequence numbers jump to 216 here because 176 to 215 are used by BuildSalesEntryColumns,
        // which renders inside the grid above.
        builder.OpenElement(216, "div");
        builder.AddAttribute(217, "class", "d-flex gap-1 mt-1");
        builder.OpenElement(218, "div");
        builder.AddAttribute(219, "class", "d-flex gap-1 flex-grow-1");

        builder.OpenElement(220, "div");
        builder.AddAttribute(221, "class", "flex-grow-1");
        builder.OpenComponent<ScomsDropdownList<PurchaseType, string>>(222);
        builder.AddComponentParameter(223, "EnableFilter", true);
        builder.AddComponentParameter(224, "FloatingLabel", true);
        builder.AddComponentParameter(225, "Label", "Payment Type");
        builder.AddComponentParameter(226, "SelectedValue", SalesEntry.SalesType);
        builder.AddComponentParameter(227, "SelectedValueChanged", EventCallback.Factory.Create<PurchaseType>(this, OnPaymentTypeChangedAsync));
        // Every PurchaseType name except Posted is offered. Each name is parsed back to the enum
        // for its value, and its label comes from the enum description.
        builder.AddComponentParameter(228, "DataSource", Enum.GetNames(typeof(PurchaseType)).Where(x => x != PurchaseType.Posted.ToString()));
        builder.AddComponentParameter(229, "GetItemValue", (Func<string, PurchaseType>)(item => Enum.Parse<PurchaseType>(item)));
        builder.AddComponentParameter(230, "GetItemText", (Func<string, string>)(item => EnumHelper.GetDescription(Enum.Parse<PurchaseType>(item))));
        builder.AddComponentParameter(231, "Placeholder", "Payment Type");
        builder.CloseComponent();
        builder.CloseElement();

        // The cash amount field appears only for Cash. OnPaymentTypeChangedAsync pre-fills it with
        // the net amount when the type changes.
        if (SalesEntry?.SalesType == PurchaseType.Cash)
        {
            builder.OpenElement(232, "div");
            builder.AddAttribute(233, "class", "flex-grow-1");
            builder.OpenComponent<ScomsNumericTextBox<decimal>>(234);
            builder.AddComponentParameter(235, "FloatingLabel", true);
            builder.AddComponentParameter(236, "Label", "Cash Amount");
            builder.AddComponentParameter(237, "Placeholder", "Cash Amount");
            builder.AddComponentParameter(238, "Value", SalesEntry.CashAmount);
            builder.AddComponentParameter(239, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => SalesEntry.CashAmount = value));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();

        builder.OpenElement(241, "div");
        builder.OpenComponent<ScomsNumericTextBox<decimal>>(242);
        builder.AddComponentParameter(243, "FloatingLabel", true);
        // Grand Total is read-only, and its value is maintained by CalculateGrossAndNetAmt.
        builder.AddComponentParameter(244, "ReadOnly", true);
        builder.AddComponentParameter(245, "Label", "Grand Total");
        builder.AddComponentParameter(246, "Placeholder", "Grand Total");
        builder.AddComponentParameter(247, "Value", SalesEntry.NetAmount);
        builder.AddComponentParameter(248, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => SalesEntry.NetAmount = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(249, "div");
        builder.AddAttribute(250, "class", "mt-1");
        builder.OpenComponent<ScomsTextBox>(251);
        builder.AddComponentParameter(252, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(253, "FloatingLabel", true);
        builder.AddComponentParameter(254, "MultilineRow", "3");
        builder.AddComponentParameter(255, "Multiline", true);
        builder.AddComponentParameter(256, "Label", "Remarks");
        builder.AddComponentParameter(257, "Placeholder", "Remarks");
        builder.AddComponentParameter(258, "Value", SalesEntry.Remarks);
        builder.AddComponentParameter(259, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SalesEntry.Remarks = value));
        // Captures the remarks box so OnQuantityChangedAsync can focus it after each added line.
        builder.AddComponentReferenceCapture(260, value => RemarksRef = (ScomsTextBox)value);
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Columns for the draft lines: item, editable rate and quantity, amount, and a remove button.
    /// </summary>
    private void BuildSalesEntryColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridColumns>(176);
        builder.AddComponentParameter(177, "ChildContent", (RenderFragment)(columnBuilder =>
        {
            columnBuilder.OpenComponent<GridColumn>(178);
            columnBuilder.AddComponentParameter(179, "Heading", "Item");
            columnBuilder.AddComponentParameter(180, "MinWidth", "250px");
            columnBuilder.AddComponentParameter(181, "Field", "ItemName");
            columnBuilder.CloseComponent();

            columnBuilder.OpenComponent<GridColumn>(183);
            columnBuilder.AddComponentParameter(184, "Heading", "Rate");
            columnBuilder.AddComponentParameter(185, "Field", "Rate");
            columnBuilder.AddComponentParameter(186, "Template", (RenderFragment<object>)(context => cellBuilder =>
            {
                // Cell templates get the row as object and cast it back to the detail DTO.
                var item = context as DtoForSalesDetail;
                cellBuilder.OpenComponent<ScomsNumericTextBox<decimal>>(187);
                // Rate and quantity cells become read-only once the entry has a positive MasterId.
                // Each keystroke goes through OnInput so line and header totals update as the user
                // types.
                cellBuilder.AddComponentParameter(188, "ReadOnly", SalesEntry.MasterId > 0);
                cellBuilder.AddComponentParameter(189, "OnInput", EventCallback.Factory.Create<decimal>(this, e => OnGridRateInput(e, item)));
                cellBuilder.AddComponentParameter(190, "Value", item.Rate);
                cellBuilder.AddComponentParameter(191, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => item.Rate = value));
                cellBuilder.CloseComponent();
            }));
            columnBuilder.CloseComponent();

            columnBuilder.OpenComponent<GridColumn>(193);
            columnBuilder.AddComponentParameter(194, "Heading", "Quantity");
            columnBuilder.AddComponentParameter(195, "Field", "Quantity");
            columnBuilder.AddComponentParameter(196, "Template", (RenderFragment<object>)(context => cellBuilder =>
            {
                var item = context as DtoForSalesDetail;
                cellBuilder.OpenComponent<ScomsNumericTextBox<decimal>>(197);
                cellBuilder.AddComponentParameter(198, "ReadOnly", SalesEntry.MasterId > 0);
                cellBuilder.AddComponentParameter(199, "OnInput", EventCallback.Factory.Create<decimal>(this, e => OnGridQuantityInput(e, item)));
                cellBuilder.AddComponentParameter(200, "Value", item.Quantity);
                cellBuilder.AddComponentParameter(201, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => item.Quantity = value));
                cellBuilder.CloseComponent();
            }));
            columnBuilder.CloseComponent();

            // Amount shows the line NetAmount, which the input handlers keep equal to quantity
            // times rate.
            AddGridColumn(columnBuilder, 203, "Amount", "NetAmount");

            columnBuilder.OpenComponent<GridColumn>(207);
            columnBuilder.AddComponentParameter(208, "Heading", "Action");
            columnBuilder.AddComponentParameter(209, "Template", (RenderFragment<object>)(context => cellBuilder =>
            {
                var item = context as DtoForSalesDetail;
                cellBuilder.OpenComponent<ScomsButton>(210);
                cellBuilder.AddComponentParameter(211, "ButtonClass", "m-0 p-0 text-danger");
                cellBuilder.AddComponentParameter(212, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveItemFromGrid(item)));
                cellBuilder.AddComponentParameter(213, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(214, "<i class=\"fa fa-trash\"></i>")));
                cellBuilder.CloseComponent();
            }));
            columnBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Details dialog for a mobile-tapped sale. It is built in every render state, so it can open
    /// even while the main spinner shows.
    /// </summary>
    private void BuildSalesDetailsDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsDialog>(261);
        builder.AddComponentParameter(262, "ShowDialog", ShowSalesDetailsDialog);
        builder.AddComponentParameter(263, "Width", "500px");
        builder.AddComponentParameter(264, "ShowFooter", false);
        builder.AddComponentParameter(265, "OnClose", EventCallback.Factory.Create<bool>(this, () => ShowSalesDetailsDialog = false));
        builder.AddComponentParameter(266, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(267, "Sales Details")));
        builder.AddComponentParameter(268, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            if (ShowSalesDialogSpinner)
            {
                contentBuilder.OpenComponent<ScomsSpinner>(269);
                contentBuilder.CloseComponent();
            }
            else
            {
                contentBuilder.OpenComponent<ScomsGridView<DtoForSalesDetail>>(270);
                contentBuilder.AddComponentParameter(271, "DataSource", SalesDetails);
                contentBuilder.AddComponentParameter(272, "EnableSorting", true);
                contentBuilder.AddComponentParameter(273, "SpinnerContainerHeight", "100px");
                // Sequence 275 reserves 275 through 291 for the shared detail columns.
                contentBuilder.AddComponentParameter(274, "ChildContent", SalesDetailColumns(275));
                contentBuilder.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Read-only detail columns shared by the grid's expanded rows and the details dialog. Example:
    /// with sequence 101, GridColumns uses 101 and its content 102, and the four columns start at
    /// 103, 107, 111 and 115.
    /// </summary>
    private static RenderFragment SalesDetailColumns(int sequence) => builder =>
    {
        builder.OpenComponent<GridColumns>(sequence);
        builder.AddComponentParameter(sequence + 1, "ChildContent", (RenderFragment)(columnBuilder =>
        {
            AddGridColumn(columnBuilder, sequence + 2, "Item", "ItemName");
            AddGridColumn(columnBuilder, sequence + 6, "Rate", "Rate");
            AddGridColumn(columnBuilder, sequence + 10, "Quantity", "Quantity");
            AddGridColumn(columnBuilder, sequence + 14, "Net Amount", "NetAmount");
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Adds one bound column using sequence, sequence plus 1 and sequence plus 2. Callers therefore
    /// space starting sequences at least three apart to avoid clashes.
    /// </summary>
    private static void AddGridColumn(RenderTreeBuilder builder, int sequence, string heading, string field)
    {
        builder.OpenComponent<GridColumn>(sequence);
        builder.AddComponentParameter(sequence + 1, "Heading", heading);
        builder.AddComponentParameter(sequence + 2, "Field", field);
        builder.CloseComponent();
    }
}
