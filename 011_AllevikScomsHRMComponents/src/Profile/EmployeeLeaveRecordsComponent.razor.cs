/*
 * Shows an employee's applicable leaves or, when toggled, their past leave requests, and lets them
 * submit a new leave request. Initialization looks up the sub-menu and then calls
 * RefreshApplicableLeavesAsync, which loads only the list matching ShowLeaveRequestHistory. The
 * Add button opens an entry panel with a fresh request dated today in the Nepali calendar, and the
 * date pickers reject any choice that would put FromDate after ToDate. Submitting checks the
 * requested day count against the loaded balances, fills in the requester fields, sends the
 * request, and then reloads the list. HTTP failures go to HandleException, and all other errors
 * are shown as toasts.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM.Leave;
using NepDate;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;
namespace Allevik.Scoms.HRM.Components.Profile;

public partial class EmployeeLeaveRecordsComponent : ComponentBase
{
    [Inject]
    public ILeaveTypeClient LeaveTypeClient { get; set; } = default!;
    [Inject]
    public ILeaveRequestClient LeaveRequestClient { get; set; } = default!;
    [Inject]
    public CYRODEX.UI.Components.Interface.IToastService ToastService { get; set; } = default!;

    [Parameter]
    public int EmployeeId { get; set; }
    [Parameter]
    public Guid SubMenuId { get; set; } = default!;
    [Parameter]
    public string ApplicationUrl { get; set; }
    [Parameter]
    public string MenuUrl { get; set; }
    [Parameter]
    public bool ShowStaticActionsOnly { get; set; } = false;

    /// <summary>
    /// Loaded only while history is hidden; it keeps its last contents when history is shown, and
    /// ValidateLeaveBalance reads balances from it.
    /// </summary>
    public List<DtoForApplicableLeaves>? ApplicableLeaves { get; set; } = default!;
    public Shared.Components.Grid.ScomsGridView<DtoForApplicableLeaves> ApplicableLeavesGridView { get; set; } = default!;

    public DtoForLeaveRequest LeaveRequest { get; set; } = default!;

    public bool ShowSpinner { get; set; } = false;
    public CYRODEX.Shared.Dtos.Auth.DtoForSubMenus SubMenu { get; set; }

    public bool ShowLeaveRequestEntryPanel { get; set; } = false;
    public bool ShowEntryPanelSpinner { get; set; } = false;
    public bool DisableEntryPanelPrimaryBtn { get; set; } = false;
    public string EntryPanelPrimaryBtnText { get; set; } = default!;

    public bool ShowLeaveRequestHistory { get; set; } = false;
    /// <summary>
    /// Loaded only while ShowLeaveRequestHistory is true.
    /// </summary>
    public List<DtoForLeaveRequest> LeaveRequests { get; set; }
    public Shared.Components.Grid.ScomsGridView<DtoForLeaveRequest> LeaveRequestsGridView { get; set; }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            // Both path segments get a leading slash before being used with SubMenuId to look up
            // the sub-menu.
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            await RefreshApplicableLeavesAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
        }
        finally
        {
            ShowSpinner = false;
        }
    }

    private async Task RefreshApplicableLeavesAsync()
    {
        try
        {
            ShowSpinner = true;

            // Each call refreshes only one of the two lists, and the other list keeps whatever it
            // held before.
            if (ShowLeaveRequestHistory)
            {
                LeaveRequests = await LeaveRequestClient.GetLeaveRequestsByRequesterAsync(EmployeeId, RequesterType.Employee).ConfigureAwait(false);
            }
            else
            {
                ApplicableLeaves = await LeaveRequestClient.GetApplicableLeavesAsync(EmployeeId, RequesterType.Employee).ConfigureAwait(false);
            }


        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
        }
        finally
        {
            ShowSpinner = false;
            // The awaits above use ConfigureAwait(false), so the re-render is sent through
            // InvokeAsync to run on the component's dispatcher.
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }
    #region Events
    private async Task OnAddBtnClickedAsync()
    {
        try
        {
            ShowEntryPanelSpinner = true;
            ShowLeaveRequestEntryPanel = true;
            DisableEntryPanelPrimaryBtn = false;
            EntryPanelPrimaryBtnText = "Submit";

            // Both dates start as today, so the pickers begin with a valid order and the request
            // covers one day.
            LeaveRequest = new DtoForLeaveRequest
            {
                FromDate = NepaliDate.Now.ToString(),
                ToDate = NepaliDate.Now.ToString()
            };
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
        }
        finally
        {
            ShowEntryPanelSpinner = false;
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }
    private async Task OnSubmitLeaveRequestEntryPanelAsync(bool status)
    {
        // A false status means the panel was cancelled, so it closes and the request is left as it
        // is.
        if (!status)
        {
            ShowLeaveRequestEntryPanel = false;
            return;
        }
        try
        {
            DisableEntryPanelPrimaryBtn = true;
            EntryPanelPrimaryBtnText = "Submitting...";

            // The result comes back through the isLeaveBalanceValid field, not a return value, so
            // the check must run right before it is read. An early return still reaches the
            // finally block, which resets the button.
            ValidateLeaveBalance(LeaveRequest.LeaveTypeId);
            if (!isLeaveBalanceValid)
                return;

            // These values are always set here, so they overwrite anything the form may hold.
            LeaveRequest.RequesterId = EmployeeId;
            LeaveRequest.Requester = RequesterType.Employee;
            LeaveRequest.RequestStatus = LeaveStatus.Pending;
            LeaveRequest.RequestedDate = DateTime.UtcNow;
            LeaveRequest.YearId = ScomsConfig.UserYear;
            LeaveRequest.OfficeId = ScomsConfig.OfficeId;

            var response = await LeaveRequestClient.SubmitLeaveRequestAsync(LeaveRequest).ConfigureAwait(false);
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response?.Message, true);
                return;
            }

            ToastService.ShowSuccess("Leave request submitted successfully.");
            ShowLeaveRequestEntryPanel = false;
            // The panel closes before the reload, and the reload refreshes whichever list is
            // currently shown.
            await RefreshApplicableLeavesAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
        }
        finally
        {
            // This runs on every path, including a failed balance check, so the Submit button is
            // always enabled again with its text restored.
            ShowEntryPanelSpinner = false;
            DisableEntryPanelPrimaryBtn = false;
            EntryPanelPrimaryBtnText = "Submit";
        }
    }
    private bool isLeaveBalanceValid;
    private void ValidateLeaveBalance(int leaveTypeId)
    {
        // A leave type that is not in the list gets a balance of 0, so any request for it fails.
        var leave = ApplicableLeaves.FirstOrDefault(x => x.TypeId == leaveTypeId);
        int availableBalance = leave?.Balance ?? 0;
        // The count includes both ends. For example, from the 5th to the 7th gives a difference of
        // 2 days, plus 1, which is 3 days.
        int requestDays = (NepaliDate.Parse(LeaveRequest.ToDate).Subtract(NepaliDate.Parse(LeaveRequest.FromDate))).Days + 1;

        // With a balance of 3, a 3-day request passes and a 4-day request fails.
        var isValid = availableBalance >= requestDays;
        isLeaveBalanceValid = isValid;
        if (!isValid)
        {
            ToastService.ShowError($"You don't have enough leave balance. Your available leave balance is {availableBalance.ToString()}days.", true);
        }
    }
    private void OnFromDateSelect(string fromDate)
    {
        // A date equal to ToDate is accepted, while a rejected pick leaves FromDate unchanged.
        if (NepaliDate.Parse(fromDate) > NepaliDate.Parse(LeaveRequest.ToDate))
        {
            ToastService.ShowError("From date should be less than or equal to To date.", true);
        }
        else
            LeaveRequest.FromDate = fromDate;
    }
    private void OnToDateSelect(string toDate)
    {
        // This mirrors OnFromDateSelect: a date equal to FromDate is accepted, and a rejected pick
        // keeps the old ToDate.
        if (NepaliDate.Parse(toDate) < NepaliDate.Parse(LeaveRequest.FromDate))
        {
            ToastService.ShowError("To date should be greater than or equal to From date.", true);
        }
        else
            LeaveRequest.ToDate = toDate;
    }
    private async Task OnShowHistoryChecked(bool showHistory)
    {
        // The flag is set before the refresh because it decides which list gets loaded.
        ShowLeaveRequestHistory = showHistory;
        await InvokeAsync(RefreshApplicableLeavesAsync).ConfigureAwait(false);
    }
    #endregion


}
