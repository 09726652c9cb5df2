/*
 * A Blazor form for creating or editing an accounting voucher made of debit and credit ledger
 * lines. Initialization reads office, fiscal-year and login data from browser local storage, loads
 * the sub-ledger list, and either starts a blank voucher or fetches the existing one by MasterId.
 * Keyboard handlers move the user from ledger to particular to amount and back, adding lines to
 * Voucher.Ledgers until the debit and credit totals match. Saving submits the voucher, renders it
 * to a PDF through a JavaScript template renderer, and closes the form through
 * OnVoucherEntryFormClose, passing true on success and false on cancel or load failure.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.General;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using NepDate;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Calendar;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Allevik.Scoms.Accounting.Components.BookKeeping
{
    public partial class VoucherFormComponent : ComponentBase, IDisposable
    {
        [Inject] public ShortcutService ShortcutService { get; set; }
        [Inject] public AuthenticationStateProvider AuthStateProvider { get; set; }
        [Inject] public IAuthService AuthService { get; set; }
        [Inject] public IPreviewer Previewer { get; set; }
        [Inject] public ITemplateDesignClient TemplateClient { get; set; }

        /// <summary>
        /// Zero or less means a new voucher; a positive id loads that voucher for editing and
        /// switches the title and button text.
        /// </summary>
        [Parameter] public int MasterId { get; set; }
        [Parameter] public VoucherTypes VoucherType { get; set; }
        [Parameter] public EventCallback<bool> OnVoucherEntryFormClose { get; set; }
        [Inject] public IJSRuntime JsRuntime { get; set; }

        public VoucherSaveDto Voucher { get; set; }
        public List<SubLedgerDto> SubLedgers { get; set; }
        public ScomsGrid<LedgerDto> LedgerGrid { get; set; }

        public DtosForOrgnAuthResponse AuthResponse { get; set; }
        public DtoForOfficeDetail OfficeDetail { get; set; }
        public string VoucherEntryFormTitle { get; set; }
        public bool DisableVoucherEntryFormPrimaryBtn { get; set; }
        public string VoucherEntryFormPrimaryBtnText { get; set; }
        public bool ShowVoucherEntryFormSpinner { get; set; }
        public short OfficeId { get; set; }
        public short FiscalYearId { get; set; }
        public List<DtoForFiscalYear> FiscalYears { get; set; }
        /// <summary>
        /// Ledger currently chosen in the entry row; 0 means none, which blocks adding a line and
        /// the Ctrl+F12 shortcut.
        /// </summary>
        public int LedgerId { get; set; } = 0;
        /// <summary>
        /// Zero while a new line is being entered; when a grid row is being edited it holds that
        /// row's DetailId, so UpdateLedgerEntry replaces the row instead of appending.
        /// </summary>
        public int LedgerGridRowId { get; set; } = 0;
        public string Particular { get; set; } = null;
        public decimal DrAmount { get; set; } = 0;
        public decimal CrAmount { get; set; } = 0;
        public ScomsNumericTextBox<decimal> CrAmountTextBox { get; set; }
        [Inject] public IVoucherClient VoucherClient { get; set; }
        [Inject] public IReportClient ReportClient { get; set; }
        /// <summary>
        /// Only read and written for offices outside Nepal, where the date is picked in the
        /// Gregorian calendar and converted to the Nepali SaveDate on save.
        /// </summary>
        public DateTime EnglishDate { get; set; } = DateTime.UtcNow;
        public ScomsDropdownList<int, SubLedgerDto> LedgerDropdown { get; set; }
        public ScomsTextBox NarrationTextBox { get; set; }
        public bool ShowLedgerDetails { get; set; } = false;
        public bool LedgerDetailsSpinner { get; set; } = false;
        public List<RepSubLedgerDto> SubLedgersForDetails { get; set; }

        [Inject] public IToastService ToastService { get; set; }
        [Inject] public ILocalStorageService LocalStorageService { get; set; }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowVoucherEntryFormSpinner = true;

                ShortcutService.RegisterShortcut("Ctrl+F12", async () => await CtrlF12PressedAsync().ConfigureAwait(false));

                VoucherEntryFormTitle = MasterId <= 0 ? "New Voucher" : "Edit Voucher";
                VoucherEntryFormPrimaryBtnText = MasterId <= 0 ? "Save" : "Update";

                // An unset enum parameter arrives as 0, so a form opened without a voucher type
                // defaults to a journal voucher.
                VoucherType = (VoucherType == 0) ? VoucherTypes.Journal : VoucherType;

                OfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
                FiscalYearId = await LocalStorageService.GetItemAsync<short>("fiscalYearId").ConfigureAwait(false);
                FiscalYears = await LocalStorageService.GetItemAsync<List<DtoForFiscalYear>>("fiscalYears").ConfigureAwait(false);
                DisableVoucherEntryFormPrimaryBtn = false;

                // The sub-ledger list is kept so UpdateLedgerEntry can copy the sub-ledger name of
                // the chosen ledger onto each line.
                SubLedgers = await VoucherClient.GetSubLedgerListAsync(0, (int)ScomsConfig.VOfficeId).ConfigureAwait(false);

                Voucher = MasterId <= 0 ? new VoucherSaveDto
                {
                    FYearId = FiscalYearId,
                    OfficeId = ScomsConfig.VOfficeId,
                    SaveDate = DateTime.Now.ToNepaliDate().ToString(),
                    VType = VoucherType
                } : await VoucherClient.GetVoucherByIdAsync(MasterId, (int)ScomsConfig.VOfficeId).ConfigureAwait(false);

                // SaveDate is stored as a Nepali date string, so for non-Nepal offices an edited
                // voucher's date is converted to the Gregorian date shown in the picker.
                if (MasterId > 0 && AuthResponse?.TenantOfficesProfile?.CountryId != (int)Countries.Nepal)
                {
                    EnglishDate = NepaliDate.Parse(Voucher.SaveDate).EnglishDate;
                }

                // System-generated vouchers are rejected right after loading and the form closes
                // with false; user roles are only loaded for vouchers that can be edited.
                if (MasterId > 0 && Voucher.IsSystemGenerated)
                {
                    ToastService.ShowError("This voucher is auto generated by system so it cannot be modified.", false);
                    await InvokeAsync(() => OnVoucherEntryFormClose.InvokeAsync(false)).ConfigureAwait(false);
                }
                else
                {
                    UserRoles = await AuthService.GetRolesFromClaimAsync(AuthStateProvider).ConfigureAwait(false);
                }
            }
            catch (System.Net.Http.HttpRequestException ex)
            {
                ex.HttpRequestException(ToastService);
                await InvokeAsync(() => OnVoucherEntryFormClose.InvokeAsync(false)).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
                await InvokeAsync(() => OnVoucherEntryFormClose.InvokeAsync(false)).ConfigureAwait(false);
            }
            finally
            {
                ShowVoucherEntryFormSpinner = false;
                // Focus goes to the ledger dropdown only for a new, unposted voucher; the form is
                // re-rendered first so the dropdown is on screen before it is focused.
                if (Voucher != null && !Voucher.Posted && MasterId <= 0)
                {
                    await InvokeAsync(StateHasChanged);
                    await LedgerDropdown.FocusAsync().ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Ctrl+F12 fills the current ledger line with the credit amount that balances the voucher.
        /// For example, with lines totalling Dr 1000 and Cr 400, CrAmount becomes 600 and the line
        /// is added; if credits already equal or exceed debits, nothing happens.
        /// </summary>
        private async Task CtrlF12PressedAsync()
        {
            if (LedgerId <= 0)
            {
                return;
            }

            CrAmount = Voucher.Ledgers.Sum(x=>x.DrAmount) - Voucher.Ledgers.Sum(x=> x.CrAmount);
            if (CrAmount <= 0)
            {
                return;
            }

            UpdateLedgerEntry();
            InvokeAsync(StateHasChanged);

            await NarrationTextBox.FocusAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Handles both buttons of the form dialog: false cancels without saving, true validates,
        /// saves, previews the PDF and closes with true.
        /// </summary>
        private async Task HandleVoucherEntryFormAsync(bool status)
        {
            if (!status)
            {
                await OnVoucherEntryFormClose.InvokeAsync(false).ConfigureAwait(false);
                return;
            }

            try
            {
                // Narration is the only field checked here; balance is enforced by
                // DisableSubmitBtn on the button.
                if (string.IsNullOrWhiteSpace(Voucher.Narration))
                {
                    ToastService.ShowError("Please enter narration.");
                    await NarrationTextBox.FocusAsync().ConfigureAwait(false);
                    return;
                }

                // The button is disabled and relabelled while the request runs, and the finally
                // block restores both whether the save succeeds or fails, so a failed save can be
                // retried.
                DisableVoucherEntryFormPrimaryBtn = true;
                VoucherEntryFormPrimaryBtnText = MasterId <= 0 ? "Saving..." : "Updating...";

                // Creator, creation date and approver are set only for a new voucher; modifier and
                // modification date are set on every save. The casts from nullable values throw if
                // the staff id or approver is missing, which the generic catch shows as an error
                // toast.
                if(MasterId <= 0)
                {
                    Voucher.CUserId = (short)AuthResponse?.EmployeeInfo?.StaffId;
                    Voucher.CDate = DateTime.UtcNow;
                    Voucher.AUserId = (short)OfficeDetail?.ApprovedBy;                    
                }
                Voucher.MUserId = (short)AuthResponse?.EmployeeInfo?.StaffId;
                Voucher.MDate = DateTime.UtcNow;

                // The voucher amount is the debit total, which equals the credit total once the
                // voucher is balanced.
                Voucher.Amount = (decimal)Voucher?.Ledgers?.Sum(x => x.DrAmount);

                if (AuthResponse?.TenantOfficesProfile?.CountryId != (int)Countries.Nepal)
                {
                    Voucher.SaveDate = EnglishDate.ToNepaliDate().ToString();
                }

                // On a failed response the form stays open with the server message shown, and no
                // PDF is produced.
                var response = await VoucherClient.SubmitVoucherSaveAsync(Voucher).ConfigureAwait(false);

                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message, true);
                    return;
                }

                ToastService.ShowSuccess(MasterId <= 0 ? "Voucher saved successfully." : "Voucher updated successfully.");

                // The saved voucher is reloaded by the id the server returns, so the PDF shows
                // server-assigned values such as the voucher number.
                await VoucherExportToPdfAsync((int)response?.Id).ConfigureAwait(false);

                await InvokeAsync(() => OnVoucherEntryFormClose.InvokeAsync(true)).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                ex.HttpRequestException(ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                ShowVoucherEntryFormSpinner = false;
                DisableVoucherEntryFormPrimaryBtn = false;
                VoucherEntryFormPrimaryBtnText = MasterId <= 0 ? "Save" : "Update";
            }
        }

        /// <summary>
        /// Selecting a ledger loads its sub-ledger report from the first day of the current Nepali
        /// month to today and shows the ledger details panel; posted vouchers and a cleared
        /// selection skip the lookup.
        /// </summary>
        private async Task OnLedgerDropdownChangedAsync(int ledgerId)
        {
            LedgerId = ledgerId;

            try
            {
                LedgerDetailsSpinner = true;

                if (Voucher?.Posted == false && LedgerId > 0)
                {
                    SubLedgersForDetails = await ReportClient.GetSubLedgerReportsAsync(LedgerId, StringHelper.FirstDateOfCurrentMonthInNepali().ToString(), DateTime.Now.ToNepaliDate().ToString(), (int)ScomsConfig.VOfficeId,false).ConfigureAwait(false);
                    ShowLedgerDetails = true;
                }
            }
            catch (HttpRequestException ex)
            {
                ex.HttpRequestException(ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                LedgerDetailsSpinner = false;
            }
        }

        /// <summary>
        /// Enter on the ledger dropdown moves focus to the particular text box, the next field in
        /// the entry sequence.
        /// </summary>
        private async Task OnLedgerKeyDownAsync(KeyboardEventArgs e)
        {
            if (e.Key == "Enter")
            {
                await ParticularTextBox.FocusAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Enter on the credit amount commits the entry row. It needs a selected ledger and exactly
        /// one positive amount, then adds or replaces the line.
        /// </summary>
        private async Task OnCrAmountKeyDownAsync(KeyboardEventArgs e)
        {
            if (e.Key == "Enter")
            {
                if (LedgerId <= 0)
                {
                    ToastService.ShowError("Please select ledger.");
                    await LedgerDropdown.FocusAsync().ConfigureAwait(false);
                    return;
                }

                if (!ValidateAmount())
                {
                    await CrAmountTextBox.FocusAsync().ConfigureAwait(false);
                    return;
                }

                UpdateLedgerEntry();

                // If the totals now match, for example Dr 500 then Cr 500, focus jumps to
                // narration to finish the voucher; otherwise focus returns to the ledger dropdown
                // for another line and the details panel is hidden.
                if (Voucher?.Ledgers?.Sum(x => x.DrAmount) == Voucher?.Ledgers?.Sum(x => x.CrAmount))
                {
                    await NarrationTextBox.FocusAsync().ConfigureAwait(false);
                }
                else 
                {
                    await LedgerDropdown.FocusAsync().ConfigureAwait(false);
                    LedgerGridRowId = 0;
                    ShowLedgerDetails = false;
                    InvokeAsync(StateHasChanged);
                }
            }
        }

        /// <summary>
        /// Builds a line from the entry fields; the sub-ledger name is null when LedgerId is not in
        /// SubLedgers.
        /// </summary>
        private void UpdateLedgerEntry()
        {
            var ledger = new LedgerDto
            {
                AccountId = LedgerId,
                Particulars = Particular ?? string.Empty,
                SubLedger = SubLedgers.FirstOrDefault(x => x.Id == LedgerId)?.SubLedger,
                OfficeId = (int)ScomsConfig.VOfficeId,
                DrAmount = DrAmount,
                CrAmount = CrAmount,
                DetailId = LedgerGridRowId
            };

            // Replacement finds the row by DetailId, so the edited row must still be in the list;
            // FindIndex returns -1 otherwise and the indexer throws.
            if (LedgerGridRowId > 0)
            {
                Voucher.Ledgers[Voucher.Ledgers.FindIndex(x => x.DetailId == LedgerGridRowId)] = ledger;
            }
            else
            {
                Voucher.Ledgers.Add(ledger);
            }

            // The amount in words follows the debit total and is recomputed after every add, edit
            // or delete.
            Voucher.InWord = StringHelper.NepaliAmountToWords(Voucher.Ledgers?.Sum(x=>x.DrAmount).ToString());

            // The entry fields are cleared after every add. LedgerGridRowId is cleared here too,
            // so the next line is appended rather than overwriting the edited row.
            ResetLedgerEntry();
            LedgerGridRowId = 0;
        }

        /// <summary>
        /// Accepts a line only when exactly one side carries an amount: Dr 100 with Cr 0 passes, Cr
        /// 100 with Dr 0 passes, both 0 fails, and Cr 100 with Dr 50 fails.
        /// </summary>
        private bool ValidateAmount()
        {
            if (CrAmount <= 0)
            {
                if (DrAmount <= 0)
                {
                    ToastService.ShowError("Enter Dr. or Cr. amount.");
                    return false;
                }
            }
            else if (DrAmount > 0)
            {
                ToastService.ShowError("Enter either Dr. or Cr. amount not both.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Clears the entry fields but not LedgerGridRowId; UpdateLedgerEntry clears that
        /// separately.
        /// </summary>
        private void ResetLedgerEntry()
        {
            LedgerId = 0;
            Particular = string.Empty;
            DrAmount = 0;
            CrAmount = 0;
        }

        /// <summary>
        /// The submit button stays disabled unless there is at least one line, both totals are
        /// positive, and they are equal.
        /// </summary>
        private bool DisableSubmitBtn()
        {
            return Voucher?.Ledgers?.Sum(x => x.DrAmount) <= 0 ||
                   Voucher?.Ledgers?.Sum(x => x.CrAmount) <= 0 ||
            Voucher?.Ledgers?.Sum(x => x.DrAmount) != Voucher?.Ledgers?.Sum(x => x.CrAmount) ||
                   Voucher?.Ledgers?.Any() == false;
        }

        /// <summary>
        /// Builds a printable voucher: reloads the saved voucher, maps it to VoucherPdfDto, finds
        /// the default voucher template for the office, loads its details, and asks the JavaScript
        /// function generateVoucherPdf for a URL that the previewer opens. Errors only raise
        /// toasts, so the caller still closes the form after a successful save.
        /// </summary>
        private async Task VoucherExportToPdfAsync(int masterId)
        {
            try
            {
                ShowPdfSpinner = true;

                var voucher = await VoucherClient.GetVoucherByIdAsync(masterId, (int)ScomsConfig.VOfficeId).ConfigureAwait(false);

                var voucherPdf = new VoucherPdfDto
                {
                    Vno = (int)voucher?.Vno,
                    SaveDate = voucher?.SaveDate,
                    Amount = (float)voucher?.Amount,
                    VType = (VoucherTypes)voucher?.VType,
                    Narration = voucher?.Narration,
                    InWords = voucher?.InWord,
                    Encloser = voucher?.Encloser,
                    CStaffName = voucher?.CreatedBy?.DisplayName,
                    CPositionName = voucher?.CreatedBy?.PositionName,
                    AStaffName = voucher?.ApprovedBy?.DisplayName,
                    APositionName = voucher?.ApprovedBy?.PositionName,
                    Ledgers = voucher?.Ledgers
                };

                var templateMasters = await TemplateClient.GetTemplateDesignListAsync(ScomsConfig.OfficeId, string.Empty).ConfigureAwait(false);

                // Only a template marked as the office default for the voucher type is used;
                // without one, no PDF is produced.
                var templateMaster = templateMasters.FirstOrDefault(x => x.TemplateType == (int)TemplateType.Voucher && x.IsDefault);
                if (templateMaster == null)
                {
                    ToastService.ShowError("Voucher template is missing, please design the voucher template first, or contact with service provider.", true);
                    return;
                }

                var templateDetails = await TemplateClient.GetTemplateDetailByMasterIdAsync(templateMaster.MasterId, string.Empty).ConfigureAwait(false);
                if (templateDetails?.Any() == false)
                {
                    ToastService.ShowError("Voucher template is missing, please design the voucher template first, or contact with service provider.", true);
                    return;
                }

                // The DTO, the template master and its details are passed to JavaScript, which
                // returns the URL of the generated PDF.
                string pdfUrl = await JsRuntime.InvokeAsync<string>("generateVoucherPdf", voucherPdf, templateMaster, templateDetails);

                Previewer.OpenPreviewer(pdfUrl, "Voucher");

            }
            catch(HttpRequestException ex)
            {
                ex.HttpRequestException(ToastService);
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

        /// <summary>
        /// Loads a grid row into the entry fields. Keeping its DetailId in LedgerGridRowId makes
        /// the next commit replace that row.
        /// </summary>
        private void OnLedgerGridEditBtnClicked(LedgerDto ledger)
        {
            LedgerGridRowId = ledger?.DetailId ?? 0;
            LedgerId = ledger?.AccountId ?? 0;
            Particular = ledger?.Particulars ?? string.Empty;
            DrAmount = ledger?.DrAmount ?? 0;
            CrAmount = ledger?.CrAmount ?? 0;
        }

        /// <summary>
        /// The row is removed by reference and the amount in words is recomputed from the remaining
        /// debit total.
        /// </summary>
        private void OnLedgerGridDeleteBtnClicked(LedgerDto ledger)
        {
            Voucher.Ledgers.Remove(ledger);
            Voucher.InWord = StringHelper.NepaliAmountToWords(Voucher.Ledgers?.Sum(x => x.DrAmount).ToString());
        }

        /// <summary>
        /// Disposes the shortcut service that Ctrl+F12 was registered on during initialization.
        /// </summary>
        public void Dispose()
        {
            ShortcutService.DisposeAsync();
        }

        /// <summary>
        /// Enter in the evidence field submits the voucher, unless a save is already running and
        /// the button is disabled, which prevents a second submit.
        /// </summary>
        private async Task OnEvidenceKeyDownAsync(KeyboardEventArgs args)
        {
            if (args.Key == "Enter")
            {
                if (DisableVoucherEntryFormPrimaryBtn) { return; }

                await HandleVoucherEntryFormAsync(true).ConfigureAwait(false);
            }
        }

        #region PageProperties
        /// <summary>
        /// Filled during initialization from the authentication claims, and only for vouchers that
        /// can be edited.
        /// </summary>
        public List<string> UserRoles { get; set; } = new();
        /// <summary>
        /// Set while the PDF is being generated and cleared in the export's finally block.
        /// </summary>
        public bool ShowPdfSpinner { get; set; } = false;
        #endregion

        public ScomsTextBox ParticularTextBox { get; set; }
    }
}
