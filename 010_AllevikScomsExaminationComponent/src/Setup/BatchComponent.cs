/*
 * Blazor page component that lists batches and adds or edits one in a side panel. On start it
 * reads the stored organisation auth info and loads the batch list. ShowBatchPanelAsync chooses
 * add or edit mode from the batch Id and fills the shared Batch field. HandlePanelSubmitAsync then
 * stamps the staff id onto that Batch, submits it, reloads the list and caches it in local
 * storage. Failures are reported as toast messages instead of being thrown.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared.Components.Dynamic;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Examination.Components.Setup;

public partial class BatchComponent : DynamicMenuComponent
{
    [Inject]
    public CYRODEX.Client.Interface.General.IBatchClient BatchClient { get; set; }

    public bool ShowPanel { get; set; }
    public string PanelTitle { get; set; }
    public string PrimaryButtonText { get; set; }
    public bool ShowSpinner { get; set; }
    public DtoForBatch Batch { get; set; }
    public IEnumerable<DtoForBatch> Batches { get; set; }
    public bool DisablePrimaryButton { get; set; }

    public Allevik.Scoms.Shared.Components.Grid.ScomsGridView<DtoForBatch> DtoForBatchGrid { get; set; }
    public bool ShowPanelSpinner { get; set; }
    public string ExistingBatchName { get; set; }
    public string ExistingDescription { get; set; }
    public CYRODEX.Shared.Dtos.Auth.DtosForOrgnAuthResponse AuthResponse { get; set; }
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            await base.OnInitializedAsync().ConfigureAwait(false);
            // Kept for HandlePanelSubmitAsync, which reads the staff id from it.
            AuthResponse = await LocalStorageService.GetItemAsync<CYRODEX.Shared.Dtos.Auth.DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
            await RefreshBatchesAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            ex.HttpRequestException(ToastService);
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

    private async Task RefreshBatchesAsync()
    {
        try
        {
            ShowSpinner = true;
            Batches = await BatchClient.GetBatchesAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            ex.HttpRequestException(ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
            // The awaits use ConfigureAwait(false), so the re-render is marshalled back through
            // InvokeAsync. It is not awaited.
            InvokeAsync(StateHasChanged);
        }
    }

    private async Task ShowBatchPanelAsync(DtoForBatch batch)
    {
        try
        {
            ShowPanel = true;
            ShowPanelSpinner = true;
            // A positive Id means edit mode. For example, Id 7 gives "Update" and "Edit Batch",
            // while Id 0 gives "Add" and "Add Batch".
            PrimaryButtonText = batch.Id > 0 ? "Update" : "Add";
            PanelTitle = batch.Id > 0 ? "Edit Batch" : "Add Batch";
            // Edit mode fetches a fresh copy by Id, and add mode starts from an empty DTO.
            Batch = batch.Id > 0 ? await BatchClient.GetBatchAsync(batch.Id).ConfigureAwait(false) : new DtoForBatch();
            DisablePrimaryButton = false;
            // The baseline for DisablePrimaryBtn comes from the argument passed in, not from the
            // fetched Batch.
            ExistingBatchName = batch?.Batch;
            ExistingDescription = batch?.Description;
        }
        catch (HttpRequestException ex)
        {
            // If the load fails, the panel closes so it never shows a half-filled form.
            ShowPanel = false;
            ex.HttpRequestException(ToastService);
        }
        catch (Exception ex)
        {
            ShowPanel = false;
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowPanelSpinner = false;
        }
    }

    private async Task HandlePanelSubmitAsync(bool status)
    {
        // A false status means the user cancelled, so the panel closes without submitting.
        if (!status)
        {
            ShowPanel = false;
            return;
        }
        try
        {
            DisablePrimaryButton = true;
            PrimaryButtonText = Batch.Id > 0 ? "Updating..." : "Adding...";
            // If no staff id is available, .Value throws InvalidOperationException, and the
            // generic catch shows its message.
            Batch.CreatedBy = (AuthResponse?.EmployeeInfo?.StaffId).Value;
            Batch.UpdatedBy = (AuthResponse?.EmployeeInfo?.StaffId).Value;
            Response response = await BatchClient.SubmitBatchAsync(Batch).ConfigureAwait(false);
            // A rejected submit leaves the panel open with the user's input, and the finally block
            // re-enables the button.
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }
            ShowPanel = false;
            await RefreshBatchesAsync().ConfigureAwait(false);
            // The refreshed list is cached under "batches" for use elsewhere.
            await LocalStorageService.SetItemAsync("batches", Batches).ConfigureAwait(false);
            ToastService.ShowSuccess(Batch?.Id > 0 ? "Batch updated successfully" : "New batch added successfully");
        }
        catch (HttpRequestException ex)
        {
            ex.HttpRequestException(ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            DisablePrimaryButton = false;
            // The label is restored from Batch.Id, so a failed edit shows "Update" again.
            PrimaryButtonText = Batch.Id > 0 ? "Update" : "Add";
        }
    }

    private bool DisablePrimaryBtn()
    {
        // Returns true only when both the name and the description match their baselines after
        // trimming. For example, a baseline " Alpha " and current "Alpha" count as unchanged. Two
        // nulls also compare equal.
        return string.Equals(ExistingBatchName?.Trim(), Batch?.Batch?.Trim(), StringComparison.CurrentCulture) && string.Equals(ExistingDescription?.Trim(), Batch?.Description?.Trim(), StringComparison.CurrentCulture);
    }

    private async Task OnAddBtnClickedAsync()
    {
        // Passes a new DTO, so the panel opens through the add path of ShowBatchPanelAsync.
        await ShowBatchPanelAsync(new DtoForBatch()).ConfigureAwait(false);
    }
}
