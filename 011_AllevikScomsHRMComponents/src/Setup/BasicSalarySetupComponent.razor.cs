using System.Net.Http.Json;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.HRM;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.HRM.Components.Setup;

public partial class BasicSalarySetupComponent : ComponentBase
{
    #region Properties

    // Inject the toast service
    [Inject] public IToastService ToastService { get; set; }

    // Inject the salary client
    [Inject] public ICompensationsClient CompensationsClient { get; set; }

    // Inject the salary setup client
    [Inject] public ISalarySetUpClient SalarySetUpClient { get; set; }

    // Inject the local storage service
    [Inject] public ILocalStorageService LocalStorageService { get; set; }

    // Parameter for the submenu id
    [Parameter] public Guid SubMenuId { get; set; }

    // Parameter for the application url
    [Parameter] public string ApplicationUrl { get; set; }

    // Parameter for the menu url
    [Parameter] public string MenuUrl { get; set; }

    // Property to store the salaries
    public List<DtoForStaffBaseSalary> Salaries { get; set; }

    // Property for the salaries grid view
    public ScomsGridView<DtoForStaffBaseSalary> SalariesGridView { get; set; }

    // Property to store the submenu
    public DtoForSubMenus SubMenu { get; set; }
    
    public DtosForOrgnAuthResponse AuthResponse { get; set; }

    // Property to check if the spinner should be shown
    public bool ShowSpinner { get; set; }

    public bool ShowUpdateConfirmationDialog { get; set; }
    public bool DisableUpdateConfirmationDialogPrimaryBtn { get; set; }
    public string UpdateConfirmationDialogPrimaryBtnText { get; set; }


    #endregion

    #region Life Cycle Events

    // This method is called when the page load
    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Set the spinner to show
            ShowSpinner = true;

            // Get the submenu
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            // The stored organisation info is read under the "orgnInfo" key and is null when
            // nothing was saved there.
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>($"orgnInfo").ConfigureAwait(false);

            // Call the method to refresh the Salaries
            await RefreshSalariesAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException httpRequestException)
        {
            HandleException.HttpRequestException(httpRequestException, toastService: ToastService);
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
        }
        finally
        {
            // The markup reads SubMenu.Actions once the spinner hides; a failure before SubMenu is
            // set leaves it null, and no actions are shown.
            ShowSpinner = false;
        }
    }

    #endregion

    #region Methods

    #region Helpers

    // This method gets all the Salaries and updates the UI
    private async Task RefreshSalariesAsync()
    {
        try
        {
            // Set the spinner
            ShowSpinner = true;

            // Get all the Salaries
            Salaries = await CompensationsClient.GetBaseSalariesAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException httpRequestException)
        {
            HandleException.HttpRequestException(httpRequestException, toastService: ToastService);
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
        }
        finally
        {
            ShowSpinner = false;

            // Needed because the awaits use ConfigureAwait(false), and the spinner flag toggles
            // outside the normal render cycle; this forces the grid to redraw.
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Only opens the confirmation; saving waits for the dialog's answer.
    /// </summary>
    private void OnUpdateBtnClicked()
    {
        ShowUpdateConfirmationDialog = true;
        UpdateConfirmationDialogPrimaryBtnText = "Yes";
        DisableUpdateConfirmationDialogPrimaryBtn = false;
    }

    /// <summary>
    /// Disabled only when the list is loaded and empty; a null list, for example after a failed
    /// load, compares as not equal to false and leaves the button enabled.
    /// </summary>
    private bool DisableUpdateBtn() => Salaries?.Any() == false;

    private async Task SalaryUpdateDialogSubmitAsync(bool status)
    {
        // A false status means the dialog was dismissed, so it closes with nothing saved.
        if (!status)
        {
            ShowUpdateConfirmationDialog = false;
            return;
        }

        try
        {
            UpdateConfirmationDialogPrimaryBtnText = "Saving...";
            DisableUpdateConfirmationDialogPrimaryBtn = true;

            // Stamps each row with the current office and user year before saving, so the rows are
            // saved under those values rather than whatever the server returned.
            Salaries.ForEach(x =>
            {
                x.OfficeId = ScomsConfig.OfficeId;
                x.YearId = ScomsConfig.UserYear;
            });

            // Sends every row, not only the edited ones, because the grid edits the objects in
            // Salaries in place; the whole list is written back in a single call.
            Response response = await CompensationsClient.UpdateBaseSalariesAsync(Salaries).ConfigureAwait(false);
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                // Returns without closing the dialog, so the user can retry; the finally block
                // re-enables the Yes button.
                return;
            }

            ToastService.ShowSuccess("Salary updated successfully.");
            ShowUpdateConfirmationDialog = false;
            await RefreshSalariesAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException httpRequestException)
        {
            HandleException.HttpRequestException(httpRequestException, toastService: ToastService);
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
        }
        finally {
            // Runs on success, failure and exceptions alike, putting the primary button back to
            // its idle state.
            UpdateConfirmationDialogPrimaryBtnText = "Yes";
            DisableUpdateConfirmationDialogPrimaryBtn = false;
        }
    }

    #endregion

    #endregion
}
