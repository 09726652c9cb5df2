/*
 * Lists leave requests filtered by a Nepali date range and a leave status. On initialization it
 * resolves the sub-menu, reads the stored organisation auth info from local storage, then loads
 * the requests. Each filter handler updates the shared FromDate, ToDate or LeaveStatus and then
 * calls RefreshLeaveRequestsAsync. That method queries the leave request client with the current
 * filters and re-renders. ShowSpinner is set before each load and cleared afterwards.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM.Leave;
using CYRODEX.UI.Components.Interface;
using NepDate;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;
using System.Net.Http;

namespace Allevik.Scoms.HRM.Components.LeaveRequestTracker
{
    public partial class LeaveRequestTrackerComponent
    {
        [Inject] public ILocalStorageService LocalStorageService { get; set; }
        [Inject] public ILeaveTypeClient LeaveTypeClient { get; set; }
        [Inject] public ILeaveRequestClient LeaveRequestClient { get; set; }
        [Inject] public IToastService ToastService { get; set; }
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string ApplicationUrl { get; set; }
        [Parameter] public string MenuUrl { get; set; }
        [Parameter] public bool ShowStaticActionsOnly { get; set; }

        public List<DtoForLeaveRequest> LeaveRequests { get; set; }
        public ScomsGridView<DtoForLeaveRequest> LeaveRequestsGridView { get; set; }
        /// <summary>
        /// The default range runs from the first day of the current Nepali month to today, both
        /// held as Nepali date strings.
        /// </summary>
        public string FromDate { get; set; } = StringHelper.FirstDateOfCurrentMonthInNepali().ToString();
        public string ToDate { get; set; } = NepaliDate.Now.ToString();
        public DtoForLeaveRequest LeaveRequest { get; set; }
        /// <summary>
        /// The first load shows only pending requests until the status filter changes.
        /// </summary>
        public LeaveStatus LeaveStatus { get; set; } = LeaveStatus.Pending;
        public bool ShowSpinner { get; set; }
        public DtoForSubMenus SubMenu { get; set; }
        public DtosForOrgnAuthResponse AuthResponse { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // An HTTP failure retries the whole initialization once: the first failure sets both
            // flags and loops, and a second one shows the error and breaks out.
            var hasUnauthorizedRetry = false;
            var retry = false;

            do
            {
                // Cleared on every pass so that a successful pass or a non-HTTP error ends the
                // loop.
                retry = false;

                try
                {
                    ShowSpinner = true;

                    SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
                    AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                    await RefreshLeaveRequestsAsync().ConfigureAwait(false);
                }
                catch (HttpRequestException ex)
                {
                    if (hasUnauthorizedRetry)
                    {
                        HandleException.HttpRequestException(ex, ToastService, null);
                        break;
                    }

                    retry = true;
                    hasUnauthorizedRetry = true;
                }
                catch (Exception ex)
                {
                    // Other exceptions are shown but never retried.
                    ToastService.ShowError(ex.Message);
                }
                finally
                {
                    // Runs on every pass, including the one that breaks out, so the spinner is
                    // always cleared.
                    ShowSpinner = false;
                }
            }
            while (retry);
        }

        private async Task RefreshLeaveRequestsAsync()
        {
            try
            {
                ShowSpinner = true;
                LeaveRequests = await LeaveRequestClient.GetLeaveRequestsByDateRangeAndStatusAsync(FromDate, ToDate, LeaveStatus).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService, null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowSpinner = false;
                // After ConfigureAwait(false) the code may resume off the renderer's context, so
                // StateHasChanged is dispatched through InvokeAsync. It runs even after a failure,
                // so the cleared spinner is rendered.
                await InvokeAsync(() => StateHasChanged()).ConfigureAwait(false);
            }
        }

        private async Task OnFromDateSelectAsync(string fromDate)
        {
            // Both strings are parsed so they compare as dates rather than text. A rejected
            // selection keeps the old FromDate and skips the reload.
            if (NepaliDate.Parse(fromDate) > NepaliDate.Parse(ToDate))
            {
                ToastService.ShowError("From date should be less than or equal to To date.");
                return;
            }

            FromDate = fromDate;
            await RefreshLeaveRequestsAsync().ConfigureAwait(false);
        }

        private async Task OnToDateSelectAsync(string toDate)
        {
            // Same check from the other side. A To date earlier than FromDate is rejected and the
            // previous ToDate is kept.
            if (NepaliDate.Parse(toDate) < NepaliDate.Parse(FromDate))
            {
                ToastService.ShowError("To date should be greater than or equal to From date.");
                return;
            }

            ToDate = toDate;
            await RefreshLeaveRequestsAsync().ConfigureAwait(false);
        }

        private async Task LeaveStatusChangedAsync(LeaveStatus leaveStatus)
        {
            // Each status change triggers a fresh fetch with the current date range.
            LeaveStatus = leaveStatus;
            await RefreshLeaveRequestsAsync().ConfigureAwait(false);
        }

        private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
        {
            // Both ends are assigned without the ordering check the single-date handlers apply.
            FromDate = dateRange.FromDate;
            ToDate = dateRange.ToDate;
            await RefreshLeaveRequestsAsync().ConfigureAwait(false);
        }
    }
}
