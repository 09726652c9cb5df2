/*
 * Lets an employee view and submit their own leave requests. On start it resolves the sub-menu and
 * an API client, builds the leave request and leave type clients from it, and loads this
 * employee's requests. The add button opens an entry panel with a new request and loads the leave
 * types. Submitting stamps the request with the requester, status, date, year and office, sends
 * it, and reloads the list on success. The date handlers keep the from date no later than the to
 * date. Every network step reports failures through toasts instead of throwing.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Services.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM.Leave;
using NepDate;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;

namespace Allevik.Scoms.HRM.Components.Profile
{
    public partial class EmployeeLeaveRequestComponent : ComponentBase
    {
        #region Dependency Injection

        [Inject]
        public ILeaveTypeClient LeaveTypeClient { get; set; }

        [Inject]
        public IHttpClientHelper HttpClientHelper { get; set; }

        [Inject]
        public ILeaveRequestClient LeaveRequestClient { get; set; }

        [Inject]
        public IToastService ToastService { get; set; }

        #endregion

        [Parameter]
        public int EmployeeId { get; set; }
        [Parameter]
        public Guid SubMenuId { get; set; }
        [Parameter]
        public string ApplicationUrl { get; set; }
        [Parameter]
        public string MenuUrl { get; set; }
        [Parameter]
        public bool ShowStaticActionsOnly { get; set; }

        public List<DtoForLeaveRequest> LeaveRequests { get; set; }
        public Shared.Components.Grid.ScomsGridView<DtoForLeaveRequest> LeaveRequestsGridView { get; set; }
        public DtoForLeaveRequest LeaveRequest { get; set; }
        public bool ShowSpinner { get; set; } = false;
        public CYRODEX.Shared.Dtos.Auth.DtoForSubMenus SubMenu { get; set; }
        public bool ShowLeaveRequestEntryPanel { get; set; } = false;
        public bool ShowEntryPanelSpinner { get; set; } = false;
        public bool DisableEntryPanelPrimaryBtn { get; set; } = false;
        public string EntryPanelPrimaryBtnText { get; set; }
        public List<DtoForLeaveType> LeaveTypes { get; set; }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;

                // The application and menu URLs are passed with a leading slash added, so the
                // parameters are expected without one.
                SubMenu = Shared.Services.MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

                // Uses the base-URL API when the config flag is on, otherwise the general API.
                var generalApi = await HttpClientHelper.GetHttpClient(Allevik.Scoms.Shared.ScomsConfig.EnableBaseUrl ? Allevik.Scoms.Shared.Enums.Apis.BaseUrl : Allevik.Scoms.Shared.Enums.Apis.General).ConfigureAwait(false);
                // Replaces the injected clients with ones built on this API client, so all later
                // calls in the component go to the endpoint chosen above.
                LeaveRequestClient = new LeaveRequestClient(generalApi);
                LeaveTypeClient = new LeaveTypeClient(generalApi);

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
                ShowSpinner = false;
            }
        }

        private async Task RefreshLeaveRequestsAsync()
        {
            try
            {
                ShowSpinner = true;
                // Loads only the requests whose requester is this employee with requester type
                // Employee.
                LeaveRequests = await LeaveRequestClient.GetLeaveRequestsByRequesterAsync(EmployeeId, RequesterType.Employee).ConfigureAwait(false);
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
                // Rerenders after the load. The render request goes through InvokeAsync because
                // ConfigureAwait(false) lets the method continue outside the component's render
                // context.
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
        }

        private async Task OnAddBtnClickedAsync()
        {
            try
            {
                ShowEntryPanelSpinner = true;
                // Opens the panel and shows its spinner before the leave types arrive, so the user
                // sees loading instead of an empty type list.
                ShowLeaveRequestEntryPanel = true;
                DisableEntryPanelPrimaryBtn = false;
                EntryPanelPrimaryBtnText = "Submit";
                // Both dates default to today's Nepali date, so the starting range is one day and
                // passes the from/to checks in the date handlers.
                LeaveRequest = new DtoForLeaveRequest()
                {
                    FromDate = NepaliDate.Now.ToString(),
                    ToDate = NepaliDate.Now.ToString(),
                };

                LeaveTypes = await LeaveTypeClient.GetLeaveTypesAsync().ConfigureAwait(false);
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
                InvokeAsync(StateHasChanged);
            }
        }

        private async Task OnSubmitLeaveRequestEntryPanelAsync(bool status)
        {
            // A false status closes the panel without sending anything and leaves the request as
            // it was.
            if (!status)
            {
                ShowLeaveRequestEntryPanel = false;
                return;
            }

            try
            {
                // Disables the primary button during the call so the same request cannot be sent
                // twice while waiting.
                DisableEntryPanelPrimaryBtn = true;
                EntryPanelPrimaryBtnText = "Submitting...";

                // The server gets the requester, a Pending status, the UTC request time, and the
                // configured year and office on every submit. Any values set in the panel for
                // these fields are overwritten.
                LeaveRequest.RequesterId = EmployeeId;
                LeaveRequest.Requester = RequesterType.Employee;
                LeaveRequest.RequestStatus = LeaveStatus.Pending;
                LeaveRequest.RequestedDate = DateTime.UtcNow;

                LeaveRequest.YearId = Shared.ScomsConfig.UserYear;
                LeaveRequest.OfficeId = Shared.ScomsConfig.OfficeId;

                Response response = await LeaveRequestClient.SubmitLeaveRequestAsync(LeaveRequest).ConfigureAwait(false);

                // On a failed response the panel stays open with the user's input, so the request
                // can be corrected and sent again.
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response?.Message);
                    return;
                }

                ToastService.ShowSuccess("Leave request submitted successfully.");
                ShowLeaveRequestEntryPanel = false;
                // Reloads the list only after a successful submit, so the new request appears in
                // the grid.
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
                // Runs on success, failure and exception, so the button always goes back to its
                // enabled "Submit" state.
                ShowEntryPanelSpinner = false;
                DisableEntryPanelPrimaryBtn = false;
                EntryPanelPrimaryBtnText = "Submit";
            }
        }

        private void OnFromDateSelect(string fromDate)
        {
            // Compares the parsed Nepali dates. If the chosen from date is later than the current
            // to date, the choice is rejected and FromDate keeps its old value.
            if (NepaliDate.Parse(fromDate) > NepaliDate.Parse(LeaveRequest.ToDate))
            {
                ToastService.ShowError("From date should be less than or equal to To date.");
                return;
            }

            LeaveRequest.FromDate = fromDate;
        }

        private void OnToDateSelect(string toDate)
        {
            // The mirror check for the to date: a to date earlier than the current from date is
            // rejected and ToDate is left unchanged.
            if (NepaliDate.Parse(toDate) < NepaliDate.Parse(LeaveRequest.FromDate))
            {
                ToastService.ShowError("To date should be greater than or equal to From date.");
                return;
            }

            LeaveRequest.ToDate = toDate;
        }
    }
}
