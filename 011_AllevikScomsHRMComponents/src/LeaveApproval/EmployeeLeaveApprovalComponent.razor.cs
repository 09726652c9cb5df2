/*
 * Lists leave requests awaiting the signed-in staff member's approval within a Nepali-calendar
 * date range, and posts that member's review of one request. Initialization resolves the sub-menu
 * and the stored organisation response, then loads the list. Every date change and successful
 * submission reloads the list through RefreshLeaveRequestsAsync. The side panel works on the
 * single request held in LeaveRequest, set when the panel opens. Errors become toasts rather than
 * propagating.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using CYRODEX.Client;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.HRM.Leave;
using CYRODEX.UI.Components.Interface;
using NepDate;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System.Net.Http.Headers;

namespace Allevik.Scoms.HRM.Components.LeaveApproval;
public partial class EmployeeLeaveApprovalComponent
{
    [Inject]
    public required ILocalStorageService LocalStorageService { get; set; }
    [Inject]
    public required ILeaveTypeClient LeaveTypeClient { get; set; }
    [Inject]
    public required ILeaveRequestClient LeaveRequestClient { get; set; }
    [Inject]
    public required IToastService ToastService { get; set; }

    [Parameter]
    public Guid SubMenuId { get; set; }
    [Parameter]
    public string ApplicationUrl { get; set; }
    [Parameter]
    public string MenuUrl { get; set; }

    [Parameter]
    public bool ShowStaticActionsOnly { get; set; }


    public List<DtoForLeaveRequest> LeaveRequests { get; set; }
    public ScomsGridView<DtoForLeaveRequest>? LeaveRequestsGridView { get; set; }
    public DtoForLeaveRequest LeaveRequest { get; set; }
    public bool ShowSpinner { get; set; }
    public DtoForSubMenus SubMenu { get; set; }
    public bool ShowLeaveApprovalPanel { get; set; }
    public bool DisableLeaveApprovalPanelPrimaryBtn { get; set; }
    public string LeaveApprovalPanelPrimaryBtnText { get; set; }
    /// <summary>
    /// Both bounds are Nepali-calendar date strings, so the first load covers the current Nepali
    /// month up to today.
    /// </summary>
    public string FromDate { get; set; } = StringHelper.FirstDateOfCurrentMonthInNepali().ToString();
    public string ToDate { get; set; } = NepaliDate.Now.ToString();
    public DtosForOrgnAuthResponse AuthResponse { get; set; }
    protected override async Task OnInitializedAsync()
    {
        // Allows exactly one retry: the first HttpRequestException that escapes the try sets the
        // flag and repeats the whole sequence, and a second one falls through to the handler
        // below.
        bool hasUnauthorizedRetry = false;
        bool retry;
        do
        {
            retry = false;
            try
            {
                ShowSpinner = true;
                SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
                // The staff id read from this stored response is used for the request query and
                // for the reviewer fields on submission.
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                await RefreshLeaveRequestsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException) when (!hasUnauthorizedRetry)
            {
                // The finally block still runs before continue jumps to the while check, so the
                // spinner is reset between attempts.
                retry = true;
                hasUnauthorizedRetry = true;
                continue;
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
        } while (retry);
    }
    private async Task RefreshLeaveRequestsAsync()
    {
        try
        {
            ShowSpinner = true;
            // The cast to int throws when the stored response, its employee info or its staff id
            // is null; the general catch then shows that message and leaves LeaveRequests
            // unchanged.
            LeaveRequests = await LeaveRequestClient.GetLeaveRequestsByDateRangeAndApproverAsync(FromDate, ToDate, (int)AuthResponse?.EmployeeInfo?.StaffId).ConfigureAwait(false);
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
            // Rendering is requested through InvokeAsync because ConfigureAwait(false) does not
            // guarantee a return to the renderer's context.
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }

    private async Task OnFromDateSelectAsync(string fromDate)
    {
        // Equal dates pass; a from date later than the stored to date is rejected with a toast,
        // and neither the date nor the list changes.
        if (NepaliDate.Parse(fromDate) > NepaliDate.Parse(LeaveRequest.ToDate))
        {
            ToastService.ShowError("From date should be less than or equal to To date.");
            return;
        }
        LeaveRequest.FromDate = fromDate;
        await RefreshLeaveRequestsAsync().ConfigureAwait(false);
    }
    private async Task OnToDateSelectAsync(string toDate)
    {
        if (NepaliDate.Parse(toDate) < NepaliDate.Parse(LeaveRequest.FromDate))
        {
            ToastService.ShowError("To date should be greater than or equal to From date.");
            return;
        }
        LeaveRequest.ToDate = toDate;
        await RefreshLeaveRequestsAsync().ConfigureAwait(false);
    }
    private void OpenLeaveApprovalPanel(DtoForLeaveRequest leaveRequest)
    {
        // The approval panel and both date handlers above read this field, so it is null until a
        // request has been opened.
        LeaveRequest = leaveRequest;
        ShowLeaveApprovalPanel = true;
        LeaveApprovalPanelPrimaryBtnText = "Submit";
        DisableLeaveApprovalPanelPrimaryBtn = false;
    }
    private async Task OnSubmitLeaveApprovalPanelAsync(bool status)
    {
        // A false status means the panel was dismissed, so it closes without stamping or sending
        // anything.
        if (status is false)
        {
            ShowLeaveApprovalPanel = false; return;
        }
        try
        {
            LeaveApprovalPanelPrimaryBtnText = "Submitting...";
            DisableLeaveApprovalPanelPrimaryBtn = true;
            // Before sending, the request is stamped with UTC times, the reviewer's staff id and
            // the configured office and year.
            LeaveRequest.ReviewedDateTime = DateTime.UtcNow;
            LeaveRequest.ReviewedBy = (int)AuthResponse?.EmployeeInfo?.StaffId;
            LeaveRequest.UpdatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId;
            LeaveRequest.UpdatedDateTime = DateTime.UtcNow;
            LeaveRequest.OfficeId = ScomsConfig.OfficeId;
            LeaveRequest.YearId = ScomsConfig.UserYear;
            Response response = await LeaveRequestClient.RequestStatusUpdateAsync(LeaveRequest).ConfigureAwait(false);
            // On a failed response, the panel stays open with the request still selected, so the
            // user can submit again once the finally block re-enables the button.
            if (response.IsSuccess is false)
            {
                ToastService.ShowError(response.Message);
                return;
            }
            ToastService.ShowSuccess("Leave response submitted successfully.");
            ShowLeaveApprovalPanel = false;
            await RefreshLeaveRequestsAsync().ConfigureAwait(false);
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
            // Runs on every outcome, so the button is never left disabled with the submitting
            // text.
            LeaveApprovalPanelPrimaryBtnText = "Submit";
            DisableLeaveApprovalPanelPrimaryBtn = false;
        }
    }
    private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
    {
        // Unlike the single-date handlers, the range is taken without an order check before
        // reloading.
        FromDate = dateRange.FromDate;
        ToDate = dateRange.ToDate;
        await RefreshLeaveRequestsAsync().ConfigureAwait(false);
    }
}
