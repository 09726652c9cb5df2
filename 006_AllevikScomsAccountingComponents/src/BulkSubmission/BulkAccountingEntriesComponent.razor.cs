/*
 * Lets a user enter debit and credit amounts against every sub-ledger of the configured office and
 * save them as one bulk accounting voucher. On initialization it resolves the submenu and the
 * stored organisation info. It then loads the sub-ledgers and fills their amounts from the newest
 * bulk voucher of the current Nepali fiscal year. Submitting first checks that debits equal
 * credits, then opens a confirmation dialog that needs a narration; confirming sends the rows with
 * a positive amount and reloads everything. LedgersForGrid is shared by the grid cells, the
 * balance check and the voucher being saved, so edits made in the grid flow straight into the
 * submission.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.UI.Components.Interface;
using NepDate;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Accounting.Components.BulkSubmission;

/// <summary>
/// The render tree is built by hand in BuildRenderTree instead of markup, so every element and
/// component sequence number is a fixed literal.
/// </summary>
public class BulkAccountingEntriesComponent : ComponentBase
{
    [Inject]
    public IReportClient ReportClient { get; set; }
    [Inject]
    public IVoucherClient VoucherClient { get; set; }
    [Inject]
    public IToastService ToastService { get; set; }
    [Inject]
    public ILocalStorageService LocalStorageService { get; set; }
    [Parameter]
    public Guid SubMenuId { get; set; }
    [Parameter]
    public string? ApplicationUrl { get; set; }
    [Parameter]
    public string? MenuUrl { get; set; }

    /// <summary>
    /// Read from local storage under the key "orgnInfo"; its EmployeeInfo.StaffId is cast to short
    /// for the creating and modifying user ids on submit.
    /// </summary>
    public DtosForOrgnAuthResponse AuthResponse { get; set; }
    public DtoForSubMenus SubMenu { get; set; }
    public bool ShowSpinner { get; set; }
    /// <summary>
    /// Filled by the reference capture when the grid renders and used by the search box, so it
    /// stays null until the grid has been rendered at least once.
    /// </summary>
    public ScomsGridView<LedgerDto> SubLedgersGridView { get; set; }
    public List<SubLedgerDto> SubLedgers { get; set; }
    /// <summary>
    /// One row per sub-ledger; the amount cells write into these same objects, so the sums and the
    /// saved ledgers see every edit.
    /// </summary>
    public List<LedgerDto> LedgersForGrid { get; set; }
    /// <summary>
    /// Starts empty with no MasterId and is replaced by the loaded voucher whenever a previous bulk
    /// voucher exists, so later submits carry that voucher's ids.
    /// </summary>
    public VoucherSaveDto Voucher { get; set; } = new VoucherSaveDto();
    public bool ShowSubmitConfirmationDialog { get; set; }
    public bool DisableSubmitConfirmationPrimaryBtn { get; set; }
    public string SubmitConfirmationPrimaryBtnText { get; set; }
    /// <summary>
    /// Bound to the dialog's narration box; while it is blank the dialog's primary button stays
    /// disabled.
    /// </summary>
    public string NarrationText { get; set; }
    /// <summary>
    /// Errors raised while loading sub-ledgers are caught inside RefreshSubLedgersAsync, so the
    /// handlers here only see failures from the submenu lookup or the local storage read.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            // Both route parts get a leading slash, so "sales" and "entries" become "/sales" and
            // "/entries".
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
            await RefreshSubLedgersAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError($"{ex.Message}", true);
        }
        finally
        {
            ShowSpinner = false;
        }
    }

    /// <summary>
    /// Rebuilds the grid rows from the sub-ledger list, then overlays the amounts and detail ids of
    /// the most recent bulk voucher if one is found; without one, every row keeps zero amounts and
    /// Voucher is left unchanged.
    /// </summary>
    private async Task RefreshSubLedgersAsync()
    {
        try
        {
            ShowSpinner = true;
            SubLedgers = await VoucherClient.GetSubLedgerListAsync(0 , (int)ScomsConfig.OfficeId).ConfigureAwait(false);
            LedgersForGrid = SubLedgers.Select(x => new LedgerDto { AccountId = x.Id, Code = x.Code, SubLedger = x.SubLedger, Particulars = string.Empty }).ToList();
            
            // The range runs from the start to the end of the Nepali fiscal year that contains the
            // current UTC date, both passed as strings.
            var tempVouchersList = await VoucherClient.GetVouchersListAsync(DateTime.UtcNow.ToNepaliDate().FiscalYearStartDate().ToString(), DateTime.UtcNow.ToNepaliDate().FiscalYearEndDate().ToString(), ScomsConfig.OfficeId).ConfigureAwait(false);
            // Takes the newest voucher by SaveDate among those typed as bulk accounting entries; a
            // null list or no match gives a null id and skips the overlay.
            int? masterId = tempVouchersList?.OrderByDescending(x => x.SaveDate).FirstOrDefault(x => x.VType == VoucherTypes.BulkAccountingEntries)?.MasterId;
            if (masterId != null)
            {
                Voucher = await VoucherClient.GetVoucherByIdAsync(masterId.Value,(int)ScomsConfig.VOfficeId).ConfigureAwait(false);
                NarrationText = Voucher?.Narration;
                //Set unsaved subledger values to 0
                foreach (var ledger in LedgersForGrid)
                {
                    var tempLedger = Voucher?.Ledgers.FirstOrDefault(x => x.AccountId == ledger.AccountId);
                    if(tempLedger != null)
                    {
                        ledger.DrAmount = tempLedger.DrAmount;
                        ledger.CrAmount = tempLedger.CrAmount;
                        ledger.DetailId = tempLedger.DetailId;
                    }
                    else
                    {
                        // Sub-ledgers absent from the saved voucher are set to zero, and their
                        // DetailId is left untouched.
                        ledger.DrAmount = 0;
                        ledger.CrAmount = 0;
                    }
                }
                // Sorting by a bool puts true first and OrderByDescending is stable, so rows
                // A(0,0), B(500,0), C(0,0) and D(0,200) come out as B, D, A, C.
                LedgersForGrid = LedgersForGrid.OrderByDescending(x => x.DrAmount > 0 || x.CrAmount > 0).ToList();
            }
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError($"{ex.Message}", true);
        }
        finally
        {
            ShowSpinner = false;
            // The re-render request is sent through InvokeAsync because the continuations after
            // ConfigureAwait(false) may not run on the renderer's context.
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Only the totals are compared: debits of 500 and 300 against a single credit of 800 pass and
    /// open the dialog, while a credit total of 700 shows the error and keeps the dialog closed.
    /// </summary>
    private void OnBulkAccountEntriesSubmit()
    {
        if (LedgersForGrid.Sum(x => x.CrAmount) != LedgersForGrid.Sum(x => x.DrAmount))
        {
            ToastService.ShowError("Debit and Credit amount should be equal.");
        }
        else
        {
            ShowSubmitConfirmationDialog = true;
            SubmitConfirmationPrimaryBtnText = "Submit";
            DisableSubmitConfirmationPrimaryBtn = false;
        }
    }

    /// <summary>
    /// True when there are no rows or every row has zero amounts on both sides; the balance check
    /// is left to the submit step.
    /// </summary>
    private bool DisableSubmitBtn()
    {
        return LedgersForGrid is null ||
            !LedgersForGrid.Any() ||
            !LedgersForGrid.Any(x => x.DrAmount > 0 || x.CrAmount > 0);
    }

    /// <summary>
    /// The dialog reports false for close or cancel, which only hides it, and true for the primary
    /// button, which saves.
    /// </summary>
    private async Task HandleBulkAccountEntriesSubmit(bool status)
    {
        if (!status)
        {
            ShowSubmitConfirmationDialog = false;
            return;
        }
        try
        {
            SubmitConfirmationPrimaryBtnText = "Processing...";
            DisableSubmitConfirmationPrimaryBtn = true;

            // Rows with no positive amount on either side are left out of the saved ledgers.
            Voucher.Ledgers = new List<LedgerDto>(LedgersForGrid.Where(x => x.DrAmount > 0 || x.CrAmount > 0));
            // Creation fields are filled only when the voucher has no positive MasterId, that is,
            // when no earlier bulk voucher was loaded.
            if (Voucher.MasterId <= 0)
            {
                Voucher.CUserId = (short)AuthResponse?.EmployeeInfo?.StaffId;
                Voucher.CDate = DateTime.UtcNow;
                Voucher.VType = VoucherTypes.BulkAccountingEntries;
                Voucher.SaveDate = DateTime.UtcNow.ToNepaliDate().ToString();
                Voucher.FYearId = ScomsConfig.FiscalYearId;
                Voucher.OfficeId = ScomsConfig.OfficeId;
            }
            Voucher.MUserId = (short)AuthResponse?.EmployeeInfo?.StaffId;
            Voucher.MDate = DateTime.UtcNow;
            // After the balance check the debit total equals the credit total, so debits of 500
            // and 300 give an Amount of 800, and the words are built from the string "800".
            Voucher.Amount = Voucher?.Ledgers?.Sum(x => x.DrAmount) ?? 0;
            Voucher.InWord = StringHelper.NepaliAmountToWords(Voucher?.Amount.ToString());
            Voucher.Narration = NarrationText;
            Response response = await VoucherClient.SubmitVoucherSaveAsync(Voucher).ConfigureAwait(false);
            // On failure the dialog stays open and the finally block re-enables the primary
            // button, so the user can retry.
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message, true);
                return;
            }
            ToastService.ShowSuccess("Bulk Accounting Entries submitted successfully.");
            ShowSubmitConfirmationDialog = false;
            // Reloading replaces Voucher with the server copy, so the next submit goes out with
            // its MasterId and detail ids.
            await RefreshSubLedgersAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError($"{ex.Message}", true);
        }
        finally
        {
            // Runs on every outcome, including a failed response, so the button never stays stuck
            // on "Processing...".
            SubmitConfirmationPrimaryBtnText = "Submit";
            DisableSubmitConfirmationPrimaryBtn = false;
        }
    }

    /// <summary>
    /// While the spinner shows, the spinner takes the place of the toolbar and grid, but the
    /// confirmation dialog is rendered in both cases.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "card mt-1");
            builder.AddAttribute(3, "style", "border-top: 3px solid #002a5c");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-header py-1 px-2 d-flex gap-1");
            // Each submenu action becomes a toolbar button; a null SubMenu or a null Actions list
            // renders no buttons.
            foreach (var action in SubMenu?.Actions ?? [])
            {
                builder.OpenComponent<ScomsButton>(6);
                builder.AddComponentParameter(7, "ButtonClass", action?.ButtonClass);
                builder.AddComponentParameter(8, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddComponentParameter(9, "Title", action?.Title);
                // The click and the disabled state are both resolved through ActionService with
                // this component and the action's Function or Method name.
                builder.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                builder.AddComponentParameter(11, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddAttribute(12, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.OpenElement(13, "i");
                    iconBuilder.AddAttribute(14, "class", action?.Icon);
                    iconBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
            // An empty auto-margin block pushes the search box to the right end of the header.
            builder.AddMarkupContent(15, "<div class=\"mx-auto\"></div>");
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<ScomsTextBox>(18);
            builder.AddComponentParameter(19, "Placeholder", "Search");
            // The typed text goes to the grid instance captured below, not to LedgersForGrid
            // itself.
            builder.AddComponentParameter(20, "OnInput", EventCallback.Factory.Create<string>(this, searchText => SubLedgersGridView.Search(searchText)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<ScomsGridView<LedgerDto>>(22);
            builder.AddComponentParameter(23, "DataSource", (IEnumerable<LedgerDto>)LedgersForGrid);
            builder.AddComponentParameter(24, "MaxHeight", "65vh");
            builder.AddAttribute(25, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                gridBuilder.OpenComponent<GridColumns>(26);
                gridBuilder.AddAttribute(27, "ChildContent", (RenderFragment)(columnsBuilder =>
                {
                    columnsBuilder.OpenComponent<GridColumn>(28);
                    columnsBuilder.AddComponentParameter(29, "Heading", "Code");
                    columnsBuilder.AddComponentParameter(30, "Field", "Code");
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(32);
                    columnsBuilder.AddComponentParameter(33, "Heading", "SubLedger");
                    columnsBuilder.AddComponentParameter(34, "Field", "SubLedger");
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(36);
                    columnsBuilder.AddComponentParameter(37, "Heading", "Dr. Amount");
                    // The debit box is read-only once the row has a credit, so a row can hold an
                    // amount on only one side unless the credit is cleared first.
                    columnsBuilder.AddAttribute(38, "Template", (RenderFragment<object>)(context => cellBuilder =>
                    {
                        var ledger = context as LedgerDto;
                        cellBuilder.OpenComponent<ScomsNumericTextBox<decimal>>(39);
                        cellBuilder.AddComponentParameter(40, "ReadOnly", ledger.CrAmount > 0);
                        cellBuilder.AddComponentParameter(41, "Value", ledger.DrAmount);
                        // The new value is written straight onto the row object, the same one held
                        // in LedgersForGrid.
                        cellBuilder.AddComponentParameter(42, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => ledger.DrAmount = value));
                        cellBuilder.CloseComponent();
                    }));
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(44);
                    columnsBuilder.AddComponentParameter(45, "Heading", "Cr. Amount");
                    columnsBuilder.AddAttribute(46, "Template", (RenderFragment<object>)(context => cellBuilder =>
                    {
                        var ledger = context as LedgerDto;
                        cellBuilder.OpenComponent<ScomsNumericTextBox<decimal>>(47);
                        // Mirrors the debit cell: the credit box locks while the row has a debit.
                        cellBuilder.AddComponentParameter(48, "ReadOnly", ledger.DrAmount > 0);
                        cellBuilder.AddComponentParameter(49, "Value", ledger.CrAmount);
                        cellBuilder.AddComponentParameter(50, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => ledger.CrAmount = value));
                        cellBuilder.CloseComponent();
                    }));
                    columnsBuilder.CloseComponent();
                }));
                gridBuilder.CloseComponent();
            }));
            // Captures the grid instance so the search callback can call Search on it.
            builder.AddComponentReferenceCapture(51, value => SubLedgersGridView = (ScomsGridView<LedgerDto>)value);
            builder.CloseComponent();
        }

        builder.OpenComponent<ScomsDialog>(52);
        builder.AddComponentParameter(53, "ShowDialog", ShowSubmitConfirmationDialog);
        builder.AddComponentParameter(54, "PrimaryButtonText", SubmitConfirmationPrimaryBtnText);
        // The primary button is disabled while a save is in progress or while the narration is
        // empty or whitespace.
        builder.AddComponentParameter(55, "DisablePrimaryButton", DisableSubmitConfirmationPrimaryBtn || string.IsNullOrWhiteSpace(NarrationText));
        // Both closing and confirming go to the same handler, which tells them apart by the bool
        // it receives.
        builder.AddComponentParameter(56, "OnClose", EventCallback.Factory.Create<bool>(this, HandleBulkAccountEntriesSubmit));
        builder.AddAttribute(57, "Title", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(58, "Confirmation");
        }));
        builder.AddAttribute(59, "ChildContent", (RenderFragment)(dialogBuilder =>
        {
            dialogBuilder.AddMarkupContent(60, "<p>Are you sure you want to submit the entries?</p>");
            dialogBuilder.OpenElement(61, "div");
            dialogBuilder.AddAttribute(62, "class", "mt-1");
            dialogBuilder.OpenComponent<ScomsTextBox>(63);
            dialogBuilder.AddComponentParameter(64, "EnableRequiredSymbol", true);
            dialogBuilder.AddComponentParameter(65, "Multiline", true);
            dialogBuilder.AddComponentParameter(66, "MultilineRow", "3");
            dialogBuilder.AddComponentParameter(67, "FloatingLabel", true);
            dialogBuilder.AddComponentParameter(68, "Label", "Narration");
            dialogBuilder.AddComponentParameter(69, "Placeholder", "Narration");
            dialogBuilder.AddComponentParameter(70, "Value", NarrationText);
            // The narration is updated on every change, which also re-evaluates the primary
            // button's disabled state on the next render.
            dialogBuilder.AddComponentParameter(71, "ValueChanged", EventCallback.Factory.Create<string>(this, value => NarrationText = value));
            dialogBuilder.CloseComponent();
            dialogBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }
}
