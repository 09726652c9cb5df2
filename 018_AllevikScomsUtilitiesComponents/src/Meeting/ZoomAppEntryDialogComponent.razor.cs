/*
 * Drives a dialog that creates or edits a Zoom app record tied to an employee. On initialization
 * it loads the employee list, then either starts a blank record (AppId zero or below) or fetches
 * the existing one from the service. Submitting with false only reports closure to the parent.
 * Submitting with true validates the required fields, sends the record, and closes with a success
 * toast only when the service reports success. Employee selection writes straight into the record,
 * so the record must already exist when selection events arrive.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Meeting;
using Allevik.Scoms.Shared.Interface.Meeting;
using CYRODEX.UI.Components.Interface;
using CYRODEX.Shared.HRM;

namespace Allevik.Scoms.Utilities.Components.Meeting;

public partial class ZoomAppEntryDialogComponent : ComponentBase
{
    #region Injects
    [Inject] IEmployeeInfoClient EmployeeInfoClient { get; set; }
    [Inject] IZoomAppService ZoomAppService { get; set; }
    [Inject] IToastService ToastService { get; set; }
    #endregion Injects
    #region Parameters
    [Parameter] public long AppId { get; set; }
    [Parameter] public EventCallback<bool> OnClose { get; set; }
    #endregion 
    #region Properteries
    private List<DtoForEmployeeDashboard> Employees { get; set; }
    private DtoForZoomApp ZoomApp { get; set; }
    private string DialogTitle { get; set; }
    private bool IsDisablePrimaryButton { get; set; } = false;
    private bool DialogSpinner { get; set; } = false;
    #endregion
    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Any AppId of zero or below means create mode: for example, 0 gives "Create Zoom App"
            // and 15 gives "Update Zoom App".
            DialogTitle = AppId <= 0 ? "Create Zoom App" : "Update Zoom App";
            DialogSpinner = true;
            Employees = await EmployeeInfoClient.EmployeeInfoesAsync(0, (short)1).ConfigureAwait(false);
            if (AppId <= 0)
            {
                ZoomApp = new DtoForZoomApp();
            }
            else
            {
                ZoomApp = await ZoomAppService.GetZoomAppAsync(AppId).ConfigureAwait(false);
            }
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            DialogSpinner = false;
        }
    }

    private async Task SubmitZoomAppAsync(bool status)
    {
        IsDisablePrimaryButton = true;
        // A false status closes through the parent callback without validating or saving, and
        // returns before the try block is entered.
        if (!status)
        {
            await InvokeAsync(() => OnClose.InvokeAsync(status)).ConfigureAwait(false);
            return;
        }
        try
        {
            DialogSpinner = true;
            PrimaryButtonText = "Saving";
            InvokeAsync(StateHasChanged);
            bool validation = ZoomAppEntryValidation();
            // Returning here still runs the finally block, so the spinner, button state and button
            // text are restored after a failed check.
            if (!validation) return;

            var response = await ZoomAppService.SubmitZoomAppAsync(ZoomApp).ConfigureAwait(false);
            // A response without success leaves the dialog open and shows no toast.
            if (response.IsSuccess)
            {
                await InvokeAsync(() => OnClose.InvokeAsync(status)).ConfigureAwait(false);
                ToastService.ShowSuccess("Zoom App Submitted");
            }
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            DialogSpinner = false;
            IsDisablePrimaryButton = false;
            PrimaryButtonText = "Save";
        }
    }
    private void SelectedEmployeeIdChanged(int selectedEmployeeId)
        => ZoomApp.StaffId = selectedEmployeeId;

    /// <summary>
    /// Checks the fields in a fixed order and warns only about the first failing one. For example,
    /// with no staff and no app name, only "Select the employee" is shown.
    /// </summary>
    private bool ZoomAppEntryValidation()
    {
        if (ZoomApp.StaffId <= 0)
        {
            ToastService.ShowWarning("Select the employee");
            return false;
        }
        else if (string.IsNullOrWhiteSpace(ZoomApp.AppName))
        {
            ToastService.ShowWarning("Enter the app name");
            return false;
        }
        else if (string.IsNullOrWhiteSpace(ZoomApp.ClientId))
        {
            ToastService.ShowWarning("Enter the client id");
            return false;
        }
        else if (string.IsNullOrWhiteSpace(ZoomApp.ClientSecret))
        {
            ToastService.ShowWarning("Enter the client secret");
            return false;

        }
        else if (string.IsNullOrWhiteSpace(ZoomApp.RedirectUri))
        {
            ToastService.ShowWarning("Enter the redirect uri");
            return false;
        }
        return true;
    }
}
