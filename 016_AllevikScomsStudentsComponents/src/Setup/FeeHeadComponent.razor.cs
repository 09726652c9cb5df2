/*
 * Backs a fee head setup page. Initialization loads the sub-menu, the stored organisation auth
 * info, a page size and the account heads, then fetches income types into a list sorted by Period,
 * newest first. A type choice narrows that list into FilteredIncomeTypes. An entry panel opens for
 * a new or an existing fee head; submitting it stamps office, year and staff fields, posts the
 * record and reloads the list, which also resets every filter. Spinner and button flags are set
 * before each call and restored in finally blocks, so they reset whether the call succeeds or
 * fails.
 */
using System.Net.Http;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Students.Components.Setup;

public partial class FeeHeadComponent
{
    [Inject]
    public JsInteropService JsInteropService { get; set; } = default!;

    [Inject]
    public IJSRuntime JsRuntime { get; set; } = default!;

    [Inject]
    public IIncomeTypeClient IncomeTypeClient { get; set; } = default!;

    [Inject]
    public IAccTreeClient AccTreeClient { get; set; } = default!;

    [Inject]
    public ILocalStorageService LocalStorageService { get; set; } = default!;

    [Inject]
    public IToastService ToastService { get; set; } = default!;

    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter]
    public string ApplicationUrl { get; set; }

    [Parameter]
    public string MenuUrl { get; set; }

    [Parameter]
    public string TenantId { get; set; }

    [Parameter]
    public bool ShowStaticActions { get; set; } = false;

    [Parameter]
    public int? PageSize { get; set; }

    public DtoForSubMenus SubMenu { get; set; }

    public List<AccountTreeDto> AccountHeads { get; set; } = default!;

    public List<DtoForIncomeType> IncomeTypes { get; set; } = default!;

    public List<DtoForIncomeType> FilteredIncomeTypes { get; set; } = default!;

    public DtoForIncomeType IncomeType { get; set; } = default!;

    public ScomsGridView<DtoForIncomeType> IncomeTypesGrid { get; set; } = default!;

    public string SearchText { get; set; }

    public bool ShowSpinner { get; set; } = false;

    public int AccountHeadId { get; set; }

    public bool ShowFeeHeadEntryPanel { get; set; }

    public bool ShowFeeHeadEntryPanelSpinner { get; set; }

    public bool DisableFeeHeadEntryPanelPrimaryBtn { get; set; }

    public string FeeHeadEntryPanelPrimaryBtnText { get; set; }

    public string FeeHeadEntryPanelTitle { get; set; }

    public IncomeType IncomeTypeForFilter { get; set; }

    public DtosForOrgnAuthResponse AuthResponse { get; set; }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
            // The JS page size is asked for only when no PageSize parameter was passed in.
            PageSize ??= await JsInteropService.GetDynamicPageSize().ConfigureAwait(false);
            // Loaded once here; OpenFeeHeadEntryPanelAsync refuses to open the panel while this
            // list is null or empty.
            AccountHeads = await AccTreeClient.GetAccTreeListAsync(9).ConfigureAwait(false);
            // RefreshIncomeTypes catches its own errors, so a failure there does not reach the
            // catches below.
            await RefreshIncomeTypes().ConfigureAwait(false);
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
    /// Resets the search text, account head and type filter before reloading, so the page always
    /// shows the full, unfiltered list afterwards.
    /// </summary>
    private async Task RefreshIncomeTypes()
    {
        try
        {
            ShowSpinner = true;
            SearchText = string.Empty;
            AccountHeadId = 0;
            IncomeTypeForFilter = CYRODEX.Shared.Enum.IncomeType.None;
            var incomeTypes = await IncomeTypeClient.GetIncomeTypesAsync().ConfigureAwait(false);
            IncomeTypes = incomeTypes.OrderByDescending(x => x.Period).ToList();
            // Both properties point to the same list object until a type filter builds a new one.
            FilteredIncomeTypes = IncomeTypes;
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
            // Not awaited; InvokeAsync asks the renderer to redraw on its own context, since the
            // awaits above use ConfigureAwait(false).
            InvokeAsync(StateHasChanged);
        }
    }

    private void OnIncomeTypeChanged(IncomeType incomeType)
    {
        IncomeTypeForFilter = incomeType;
        FilterIncomeTypes();
    }

    private void FilterIncomeTypes()
    {
        // This is an exact match on Type. Choosing None lists all fee heads, as after a refresh.
        FilteredIncomeTypes = IncomeTypeForFilter == CYRODEX.Shared.Enum.IncomeType.None
            ? IncomeTypes
            : IncomeTypes.Where(x => x.Type == IncomeTypeForFilter).ToList();
    }

    /// <summary>
    /// The panel treats an IncomeTypeId of zero or less as a new fee head.
    /// </summary>
    private async Task OnFeeHeadAddBtnClickedAsync()
    {
        await OpenFeeHeadEntryPanelAsync(new DtoForIncomeType()).ConfigureAwait(false);
    }

    private async Task OpenFeeHeadEntryPanelAsync(DtoForIncomeType incomeType)
    {
        try
        {
            ShowFeeHeadEntryPanelSpinner = true;
            ShowFeeHeadEntryPanel = true;
            // For example, an IncomeTypeId of 0 gives "Add" and "Add Fee Head", while 12 gives
            // "Update" and "Update Fee Head".
            FeeHeadEntryPanelPrimaryBtnText = incomeType.IncomeTypeId <= 0 ? "Add" : "Update";
            FeeHeadEntryPanelTitle = incomeType.IncomeTypeId <= 0 ? "Add Fee Head" : "Update Fee Head";
            DisableFeeHeadEntryPanelPrimaryBtn = false;

            // The panel is set visible above and then hidden again here, with a warning, when
            // there are no account heads to choose from.
            if (AccountHeads == null || !AccountHeads.Any())
            {
                ToastService.ShowWarning("No Account Heads found! Please create account head from Account Tree first.");
                ShowFeeHeadEntryPanel = false;
                return;
            }

            // A new record takes AccountHeadId cast to short, which is 0 after a refresh. An
            // existing one is fetched again from the server by its id instead of using the grid
            // row.
            IncomeType = incomeType.IncomeTypeId <= 0 ? new DtoForIncomeType
            {
                AccountId = (short)AccountHeadId,
                OfficeId = ScomsConfig.OfficeId,
                YearId = ScomsConfig.UserYear,
                IsActive = true
            } : await IncomeTypeClient.GetIncomeTypeAsync(incomeType.IncomeTypeId).ConfigureAwait(false);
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
            // Runs on the early return too, so the panel spinner never stays on.
            ShowFeeHeadEntryPanelSpinner = false;
        }
    }

    private async Task FeeHeadEntryPanelSubmitAsync(bool status)
    {
        // A false status means the panel was dismissed; it closes without saving.
        if (status == false)
        {
            ShowFeeHeadEntryPanel = false;
            return;
        }

        try
        {
            FeeHeadEntryPanelPrimaryBtnText = "Processing...";
            DisableFeeHeadEntryPanelPrimaryBtn = true;
            // Office and year are overwritten from ScomsConfig on every submit, updates included.
            IncomeType.OfficeId = ScomsConfig.OfficeId;
            IncomeType.YearId = ScomsConfig.UserYear;

            // Creation fields are set only for new records, while the last-updated fields below
            // are set on each save.
            if (IncomeType.IncomeTypeId <= 0)
            {
                // If AuthResponse, EmployeeInfo or StaffId is null, the cast to int throws and the
                // general catch shows its message.
                IncomeType.CreatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId;
                IncomeType.CreatedDateTime = DateTime.UtcNow;
            }

            IncomeType.LastUpdatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId;
            IncomeType.LastUpdatedDateTime = DateTime.UtcNow;

            var response = await IncomeTypeClient.SubmitIncomeTypeAsync(IncomeType).ConfigureAwait(false);
            // On failure the panel stays open with the server's message, and the finally block
            // re-enables the button.
            if (response.IsSuccess == false)
            {
                ToastService.ShowError(response.Message);
                return;
            }

            ToastService.ShowSuccess("Fee Head saved successfully.");
            ShowFeeHeadEntryPanel = false;
            // Reloading clears the search and type filter, as RefreshIncomeTypes resets them.
            await RefreshIncomeTypes().ConfigureAwait(false);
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
            // Restores the label from the record's id; if IncomeType is null the comparison is
            // false, so the label becomes "Update".
            FeeHeadEntryPanelPrimaryBtnText = IncomeType?.IncomeTypeId <= 0 ? "Add" : "Update";
            DisableFeeHeadEntryPanelPrimaryBtn = false;
        }
    }
}
