/*
 * Lists the offices assigned to one employee and lets the user add or remove them, with toasts
 * reporting results and errors. Startup resolves the sub-menu and loads the list. The add button
 * opens an entry panel and loads every office to choose from. Submitting saves the entry, reloads
 * the list and, when exactly one office remains, also sets the employee's login office. Deleting
 * is two steps: OpenOfficeDeleteConfirmation stores the chosen row, then HandleOfficeDeleteAsync
 * deletes it and reloads. The boolean and button-text properties hold the panel, dialog and
 * spinner state that each handler sets and resets.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Tenant;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;
using static Allevik.Scoms.Shared.ScomsConfig;

namespace Allevik.Scoms.HRM.Components.Profile
{
    public partial class EmployeeOffices : ComponentBase
    {
        #region Injections
        [Inject] public IEmployeeInfoClient EmployeeInfoClient { get; set; }
        [Inject] public IOfficeClient OfficeClient { get; set; }
        [Inject] public IUserOfficeClient UserOfficeClient { get; set; }
        [Inject] public IToastService ToastService { get; set; }
        #endregion

        #region Parameters
        [Parameter] public int EmployeeId { get; set; }
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string ApplicationUrl { get; set; }
        [Parameter] public string MenuUrl { get; set; }
        [Parameter] public int ListViewPageSize { get; set; } = 3;

        // if true then static actions will not be shown otherwise static actions will be shown
        [Parameter] public bool ShowStaticActionsOnly { get; set; }
        #endregion

        #region Variables
        /// <summary>
        /// Null until the first load finishes, and replaced by each reload after a save or delete.
        /// </summary>
        public List<DtoForUserOffice> UserOffices { get; set; }
        public List<DtoForOfficeDetail> Offices { get; set; }
        public ScomsGridView<DtoForUserOffice> UserOfficesGridView { get; set; }

        public DtoForUserOffice UserOffice { get; set; }
        public bool ShowSpinner { get; set; }
        public DtoForSubMenus SubMenu { get; set; }

        public bool ShowOfficeEntryPanel { get; set; }
        public bool ShowEntryPanelSpinner { get; set; }
        public bool DisableEntryPanelPrimaryBtn { get; set; }
        public string EntryPanelPrimaryBtnText { get; set; }


        public bool ShowDeleteConfirmation { get; set; }
        public bool DisableDeleteConfirmationPrimaryBtn { get; set; }
        public string DeleteConfirmationPrimaryBtnText { get; set; }
        /// <summary>
        /// Set by OpenOfficeDeleteConfirmation and read by HandleOfficeDeleteAsync, so the dialog
        /// must be opened through that method before a delete is confirmed.
        /// </summary>
        public DtoForUserOffice UserOfficeToDelete { get; set; }
        #endregion

        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                // Both route parts get a leading slash, so an ApplicationUrl of "hrm" is looked up
                // as "/hrm".
                SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);

                // RefreshUserOfficesAsync catches its own errors, so the catches here mostly cover
                // the sub-menu lookup.
                await RefreshUserOfficesAsync().ConfigureAwait(false);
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
        /// Reloads the list and always requests a re-render, even when the call fails.
        /// </summary>
        private async Task RefreshUserOfficesAsync()
        {
            try
            {
                ShowSpinner = true;

                // The client takes the employee id as a short, so the int parameter is cast.
                UserOffices = await UserOfficeClient.GetUserOfficesAsync((short)EmployeeId).ConfigureAwait(false);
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
                // After ConfigureAwait(false) this code may not run on the renderer's context, so
                // StateHasChanged is routed through InvokeAsync.
                await InvokeAsync(() => StateHasChanged()).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The panel opens right away with its spinner on while the office list loads, and starts
        /// from a blank DTO with the button reset to "Save".
        /// </summary>
        private async Task OnOfficeAddBtnClickedAsync()
        {
            try
            {
                ShowEntryPanelSpinner = true;
                ShowOfficeEntryPanel = true;
                DisableEntryPanelPrimaryBtn = false;
                EntryPanelPrimaryBtnText = "Save";
                UserOffice = new DtoForUserOffice();

                // An empty string is passed as the argument to the office query.
                Offices = await OfficeClient.GetOfficesAsync("").ConfigureAwait(false);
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
                ShowEntryPanelSpinner = false;
                // Schedules the re-render without awaiting it.
                InvokeAsync(StateHasChanged);
            }
        }

        private async Task OnSubmitOfficeEntryPanelAsync(bool status)
        {
            // A false status means the panel was dismissed, so it closes without saving.
            if (!status)
            {
                ShowOfficeEntryPanel = false;
                return;
            }
            try
            {
                DisableEntryPanelPrimaryBtn = true;
                EntryPanelPrimaryBtnText = "Saving...";

                // The blank DTO from the add click carries no user, so the employee id is filled
                // in here.
                UserOffice.UserId = (short)EmployeeId;
                var response = await UserOfficeClient.SubmitUserOfficeAsync(UserOffice).ConfigureAwait(false);

                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response?.Message);
                    // Returning leaves the panel open with the entry intact, and the finally block
                    // re-enables the button.
                    return;
                }

                ToastService.ShowSuccess("Office saved successfully.");

                ShowOfficeEntryPanel = false;
                // Reloading first means the count check below sees the entry just saved.
                await RefreshUserOfficesAsync().ConfigureAwait(false); // refresh list view

                if (UserOffices?.Count == 1) // in case that is the first entry of user office then update login office [Usually is required for fresh data-base]
                {
                    // UserYear and FiscalYearId come from the statically imported ScomsConfig; the
                    // office id is that of the only remaining entry.
                    var userOffice = new DtoForScomsUserOffice
                    {
                        AyearId = (int)UserYear,
                        StaffId = EmployeeId,
                        SOfficeId = (int)UserOffices.FirstOrDefault()?.OfficeId,
                        FAyearId = (int)ScomsConfig.FiscalYearId
                    };
                    await EmployeeInfoClient.UpdateUserLoginOfficeAsync(userOffice).ConfigureAwait(false);
                }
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
                // Runs on success, failure and early return alike, so the button is never left
                // disabled or showing "Saving...".
                ShowEntryPanelSpinner = false;
                DisableEntryPanelPrimaryBtn = false;
                EntryPanelPrimaryBtnText = "Save";
            }
        }

        private async Task HandleOfficeDeleteAsync(bool status)
        {
            // A false status cancels the dialog without deleting.
            if (!status)
            {
                ShowDeleteConfirmation = false;
                return;
            }
            try
            {
                DisableDeleteConfirmationPrimaryBtn = true;
                DeleteConfirmationPrimaryBtnText = "Deleting...";
                var response = await UserOfficeClient.DeleteFromUserOfficeAsync(UserOfficeToDelete).ConfigureAwait(false);

                // On failure the dialog stays open with an error toast, and the finally block
                // restores the button.
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }
                ShowDeleteConfirmation = false;
                ToastService.ShowSuccess("User office deleted successfully.");

                await RefreshUserOfficesAsync().ConfigureAwait(false);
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
                // Restores the button whatever the outcome, so another attempt can be made.
                DisableDeleteConfirmationPrimaryBtn = false;
                DeleteConfirmationPrimaryBtnText = "Delete";
            }
        }

        /// <summary>
        /// Resets the button each time the dialog opens, so state left by an earlier delete does
        /// not carry over.
        /// </summary>
        private void OpenOfficeDeleteConfirmation(DtoForUserOffice office)
        {
            ShowDeleteConfirmation = true;
            DisableDeleteConfirmationPrimaryBtn = false;
            DeleteConfirmationPrimaryBtnText = "Delete";
            UserOfficeToDelete = office;
        }
    }
}
