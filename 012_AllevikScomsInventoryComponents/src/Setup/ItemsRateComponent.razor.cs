/*
 * Drives a page for listing, adding and editing item rates for the configured office, or for one
 * item when ItemId is positive. OnInitializedAsync loads the menu entry, stored organisation info,
 * page size and item list, then loads the rates through RefreshItemsRatesAsync. Add or edit opens
 * an entry panel via ShowRateEntryPanelAsync, which fills ItemsRate. HandlePanelSubmitAsync saves
 * ItemsRate and reloads the rates. ItemsRate is shared by the panel, the submit handler, the
 * button-state helpers and the date handler, so it must be set by ShowRateEntryPanelAsync before
 * any of those run.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.ScomsInventory;
using CYRODEX.UI.Components.Interface;
using NepDate;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface.Pos;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Inventory.Components.Setup;

public partial class ItemsRateComponent : ComponentBase
{

    [Inject]
    public ILocalStorageService LocalStorageService { get; set; } = default!;
    [Inject]
    public JsInteropService JsInteropService { get; set; } = default!;
    [Inject]
    public IItemsRateClient ItemsRateClient { get; set; } = default!;
    [Inject]
    public IItemClient ItemClient { get; set; } = default!;
    [Inject]
    public IToastService ToastService { get; set; } = default!;
    [Parameter]
    public Guid SubMenuId { get; set; }
    [Parameter]
    public string? ApplicationUrl { get; set; }
    [Parameter]
    public string? MenuUrl { get; set; }
    [Parameter]
    public int ItemId { get; set; }
    [Parameter]
    public bool EnableStaticActions { get; set; }


    public IEnumerable<DtoForItems>? Items { get; set; }
    public IEnumerable<DtoForItemsRate>? ItemsRates { get; set; }
    public DtoForItemsRate? ItemsRate { get; set; }
    public bool ShowSpinner { get; set; }
    public ScomsGridView<DtoForItemsRate>? ItemsRateGridView { get; set; }
    public bool ShowPanel { get; set; }
    public string? PanelTitle { get; set; }
    public string? PrimaryButtonText { get; set; }
    public bool DisablePrimaryButton { get; set; }
    public DtoForSubMenus? SubMenu { get; set; }
    public int PageSize { get; set; }
    public bool ShowPanelSpinner { get; set; }
    public DtosForOrgnAuthResponse AuthResponse { get; set; }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            // Route parameters are given a leading slash before the submenu lookup.
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            // The organisation info stored under "orgnInfo" is kept so that submit can stamp the
            // staff id onto the rate.
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
            PageSize = await JsInteropService.GetDynamicPageSize().ConfigureAwait(false);
            Items = await ItemClient.GetItemsAsync(new ItemsFilter() { OfficeId = ScomsConfig.VOfficeId }).ConfigureAwait(false);

            // Rates load last, after the item list and page size are in place.
            await RefreshItemsRatesAsync().ConfigureAwait(continueOnCapturedContext: false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, useAlertContainer: false);
        }
        finally
        {
            ShowSpinner = false;
        }
    }

    private async Task RefreshItemsRatesAsync()
    {
        try
        {
            ShowSpinner = true;
            // The choice rests on ItemId alone: with ItemId 0 all rates for the office are
            // fetched, and with ItemId 5 only the rates for item 5 are fetched.
            ItemsRates = ItemId <= 0 ? await ItemsRateClient.GetRatesAsync((int)ScomsConfig.VOfficeId).ConfigureAwait(false) : await ItemsRateClient.GetRatesByItemAsync(ItemId).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, useAlertContainer: false);
        }
        finally
        {
            ShowSpinner = false;
            // Because the awaits use ConfigureAwait(false), the rest of the method may run off the
            // renderer's context, so the re-render is queued through InvokeAsync.
            InvokeAsync(StateHasChanged);
        }
    }

    private async Task ShowRateEntryPanelAsync(DtoForItemsRate itemsRate)
    {
        try
        {
            ShowPanel = true;
            ShowPanelSpinner = true;
            DisablePrimaryButton = false;
            // A RateId above zero means an existing rate, so both the button text and the title
            // switch to edit wording.
            PrimaryButtonText = itemsRate.RateId > 0 ? "Update" : "Add";
            PanelTitle = itemsRate.RateId > 0 ? "Edit Rate" : "Add Rate";
            // An existing rate is fetched fresh from the server. A new one is tied to the current
            // ItemId and given today's Nepali date as its applicable date.
            ItemsRate = itemsRate.RateId > 0 ? await ItemsRateClient.GetRateAsync(itemsRate.RateId).ConfigureAwait(false) : new()
            {
                ItemsId = ItemId,
                ApplicableDate = NepaliDate.Now.ToString()
            };
        }
        catch (HttpRequestException ex)
        {
            // On failure the panel is closed again so that no half-loaded form is left open.
            ShowPanel = false;
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ShowPanel = false;
            ToastService.ShowError(ex.Message, useAlertContainer: false);
        }
        finally
        {
            ShowPanelSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    private async Task OnAddBtnClickedAsync()
    {
        await ShowRateEntryPanelAsync(new()).ConfigureAwait(false);
    }

    private async Task HandlePanelSubmitAsync(bool status)
    {
        // A false status is a cancel, so the panel closes without saving.
        if (!status)
        {
            ShowPanel = false;
            return;
        }

        try
        {
            ChangePrimaryButtonTextAndState(value: true);
            ItemsRate.OfficeId = ScomsConfig.VOfficeId;
            // The staff id comes from the organisation info loaded at startup.
            ItemsRate.LastUpdatedBy = (AuthResponse?.EmployeeInfo?.StaffId).Value;
            if (ItemsRate.RateId <= 0)
            {
                // CreatedBy is set only for new rates, so edits keep the original creator.
                ItemsRate.CreatedBy = ItemsRate.LastUpdatedBy;
            }
            Response response = await ItemsRateClient.SubmitRateAsync(ItemsRate).ConfigureAwait(false);

            // On a failed response the panel stays open with the entered values so they can be
            // corrected.
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message, useAlertContainer: false);
                return;
            }
            ToastService.ShowSuccess("Items rate submitted successfully");
            ShowPanel = false;
            await RefreshItemsRatesAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, useAlertContainer: false);
        }
        finally
        {
            // This runs on success and failure alike, so the button is always re-enabled and its
            // label restored.
            ChangePrimaryButtonTextAndState(value: false);
        }
    }

    private void ChangePrimaryButtonTextAndState(bool value)
    {
        DisablePrimaryButton = value;
        // With RateId 7, true gives "Updating..." and false gives "Update". With RateId 0 they
        // give "Adding..." and "Add".
        PrimaryButtonText = value ? (ItemsRate.RateId > 0 ? "Updating..." : "Adding...") : (ItemsRate.RateId > 0 ? "Update" : "Add");
    }
    /// <summary>
    /// If ItemsRate is null, the lifted comparisons are false but IsNullOrWhiteSpace(null) is true,
    /// so the button stays disabled. Otherwise it is also disabled while a save is running or when
    /// the item id or either rate is zero or less.
    /// </summary>
    private bool DisablePrimaryBtn() => DisablePrimaryButton || ItemsRate?.ItemsId <= 0 || string.IsNullOrWhiteSpace(ItemsRate?.ApplicableDate) || ItemsRate?.PurchaseRate <= 0 || ItemsRate?.SalesRate <= 0;
    private void OnDateSelected(string date)
    {
        // ItemsRate must already be set by ShowRateEntryPanelAsync when this handler runs.
        ItemsRate.ApplicableDate = date;
    }
}
