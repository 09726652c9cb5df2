/*
 * Drives a leave type setup screen: it loads the current leave types into a grid, opens a panel to
 * add or edit one, and saves it back through the leave type client. On start it resolves the
 * sub-menu, the page size and the stored organisation login info, then fetches the list. Opening
 * the panel loads leave categories and office employees in parallel, and for an existing record it
 * fetches a fresh copy by id. Submitting checks for a duplicate type against the loaded list,
 * stamps audit, office and year fields, posts the record and reloads the grid. The two approval
 * handlers keep the reviewer id and the manager flag consistent while the form is edited.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.HRM.Leave;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;
using System.Net.Http;

namespace Allevik.Scoms.HRM.Components.Setup
{
    public partial class LeaveTypeSetupComponent:ComponentBase
	{
		#region Injected Services
		[Inject]
		public JsInteropService JsInteropService { get; set; }

		[Inject]
		public IEmployeeInfoClient EmployeeInfoClient { get; set; }

		[Inject]
		public ILocalStorageService LocalStorageService { get; set; }
		[Inject]
		public IToastService ToastService { get; set; }
		[Inject]
		public ILeaveTypeClient LeaveTypeClient { get; set; }
		[Inject]
		public IJSRuntime JsRuntime { get; set; }

		#endregion
		#region Parameters

		[Parameter]
		public Guid SubMenuId { get; set; }

		[Parameter]
		public string ApplicationUrl { get; set; }

		[Parameter]
		public string MenuUrl { get; set; }

		[Parameter]
		public string TenantId { get; set; }

		[Parameter]
		public bool ShowStaticActions { get; set; }

		[Parameter]
		public int? PageSize { get; set; }

		#endregion


		#region Fields and Properties

		/// <summary>
		/// Grid source, and also the list the submit handler checks for duplicate types, so it must
		/// be loaded before a save.
		/// </summary>
		public List<DtoForLeaveType> LeaveTypes { get; set; }

		/// <summary>
		/// Record bound to the panel form; it is replaced each time the panel opens, either with a
		/// server copy or a new empty object.
		/// </summary>
		public DtoForLeaveType LeaveType { get; set; }

		public bool ShowSpinner { get; set; }

		public ScomsGridView<DtoForLeaveType> LeaveTypeGridView { get; set; }

		public bool ShowPanel { get; set; }
		public string PanelTitle { get; set; }
		public string PrimaryButtonText { get; set; }
		public bool DisablePrimaryButton { get; set; }
		public bool ShowPanelSpinner { get; set; }

		public DtoForSubMenus SubMenu { get; set; }
		public List<DtoForLeaveCategory> LeaveTypeCategories { get; set; }
		public DtosForOrgnAuthResponse AuthResponse { get; set; }

		/// <summary>
		/// Employees of the configured office, loaded when the panel opens; the first one becomes
		/// the default reviewer in the approval handlers.
		/// </summary>
		public List<DtoForEmployeeDashboard> Employees { get; set; }
		#endregion

		#region Methods

		/// <summary>
		/// On Initialized
		/// </summary>
		/// <returns></returns>
		protected override async Task OnInitializedAsync()
		{
			try
			{
				ShowSpinner = true;
				SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

				// An explicit PageSize parameter wins. Otherwise the size comes from the screen;
				// while it is unset, the grid keeps its own page size of 10.
				PageSize = PageSize ?? await JsInteropService.GetDynamicPageSize();

				// Read from local storage under "orgnInfo"; its staff id is later written into the
				// created-by and updated-by fields on save.
				AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo");


				// Refresh handles its own errors, so the catches below only see failures from the
				// steps above.
				await RefreshLeaveTypesAsync();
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
			}
		}

		/// <summary>
		/// Refresh the list of leave types
		/// </summary>
		/// <returns></returns>
		private async Task RefreshLeaveTypesAsync()
		{
			try
			{
				ShowSpinner = true;
				LeaveTypes = await LeaveTypeClient.GetLeaveTypesAsync();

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
				StateHasChanged();
			}
		}


		/// <summary>
		/// Show the leave type entry panel
		/// </summary>
		/// <param name="leaveType"></param>
		/// <returns></returns>
		private async Task ShowLeaveTypePanelAsync(DtoForLeaveType leaveType)
		{
			try
			{
				ShowPanel = true;
				// An id above zero marks an existing record, and zero or less a new one; the title
				// and button text follow that.
				PrimaryButtonText = leaveType.Id > 0 ? "Update" : "Add";
				PanelTitle = leaveType.Id > 0 ? "Edit Leave Type" : "Add Leave Type";
				DisablePrimaryButton = false;
				ShowPanelSpinner = true;

				var leaveTypeCategoriesTask = Task.Run(async () => await LeaveTypeClient.GateLeaveCategoryAsync());
				var employeeInfoTask = Task.Run(async () => await EmployeeInfoClient.EmployeeInfoesAsync((int)ScomsConfig.OfficeId));

				// Both lookups run at the same time, and waiting on both first means the Result
				// reads below return at once instead of blocking.
				await Task.WhenAll(leaveTypeCategoriesTask, employeeInfoTask);

				LeaveTypeCategories = leaveTypeCategoriesTask.Result;
				Employees = employeeInfoTask.Result;

				// An existing record is fetched again by id, so the form edits a fresh copy rather
				// than the row object shown in the grid.
				LeaveType = leaveType.Id > 0
					? await LeaveTypeClient.GetLeaveTypeAsync(leaveType.Id)
					: new DtoForLeaveType();
			}
			catch (HttpRequestException ex)
			{
				// A failure hides the panel again, so the form does not show with half-loaded
				// lists.
				ShowPanel = false;
				HandleException.HttpRequestException(ex, ToastService, null);
			}
			catch (Exception ex)
			{
				ShowPanel = false;
				ToastService.ShowError(ex.Message);
			}
			finally
			{
				ShowPanelSpinner = false;
				StateHasChanged();
			}
		}


        private async Task OpenEntryPanelAsync(DtoForLeaveType leaveType)
        {
            await ShowLeaveTypePanelAsync(leaveType);
        }
        #endregion

        #region Submit Handlers

        /// <summary>
        /// Submit the panel form
        /// </summary>
        /// 
        /// <param name="status"></param>
        /// <returns></returns>
        private async Task HandlePanelSubmitAsync(bool status)
		{
			// A false status means the panel was dismissed, so it closes without saving.
			if (!status)
			{
				ShowPanel = false;
				return;
			}
			try
			{
				DisablePrimaryButton = true;
				PrimaryButtonText = LeaveType.Id > 0 ? "Updating..." : "Adding...";

                // Example: editing id 3 named Annual passes, since id 3 is excluded from the
                // match, but if id 5 is also Annual the save stops here. A new record has id 0, so
                // it is checked against every row.
                var existingLeaveType = LeaveTypes.Any(x => x.Type == LeaveType.Type && x.Id != LeaveType.Id);

				if(existingLeaveType) 
				{
					ToastService.ShowError("Leave type already exists");
					// Returning here still runs the finally block, which re-enables the button and
					// restores its text; the panel stays open.
					return;
				}

                // Creation stamps are set only for new records, so an update keeps the original
                // ones.
                if (LeaveType.Id <= 0)
				{
					LeaveType.CreatedOn = DateTime.UtcNow;
					LeaveType.CreatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId;
				}

				LeaveType.DateTimeUpdated = DateTime.Now;
				LeaveType.LastUpdatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId;
				LeaveType.OfficeId = ScomsConfig.OfficeId;
				LeaveType.YearId =ScomsConfig.UserYear;

                Response response = await LeaveTypeClient.SubmitLeaveTypeAsync(LeaveType);
				if (!response.IsSuccess)
				{
					ToastService.ShowError(response.Message);
					return;
				}
				ToastService.ShowSuccess("Leave type saved successfully");
				ShowPanel = false;
				// Reload so the grid and the next duplicate check see the saved record.
				await RefreshLeaveTypesAsync();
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
				DisablePrimaryButton = false;
				PrimaryButtonText = LeaveType.Id > 0 ? "Update" : "Add";
			}
		}

		private async Task OnAddBtnClickedAsync()
		{
			await ShowLeaveTypePanelAsync(new DtoForLeaveType());
		}

		/// <summary>
		/// Handle approval required change event
		/// </summary>
		/// <param name="approvalRequired">approval required value</param>
		private void ApprovalRequiredChanged(bool approvalRequired)
		{
			LeaveType.ReviewRequired = approvalRequired;

			if (approvalRequired)
			{
				// Defaults to the first employee, or 0 when the employee list is empty.
				LeaveType.ReviewerId = Employees.FirstOrDefault()?.StaffId ?? 0;
			}
			else
			{
				LeaveType.ReviewerId = 0;
				LeaveType.ReviewerIsManager = false;
			}
		}

		/// <summary>
		/// Handle approval is manager change event
		/// </summary>
		/// <param name="approvalIsManager">approval is manager value</param>
		private void ApprovalIsManagerChanged(bool approvalIsManager)
		{
			LeaveType.ReviewerIsManager = approvalIsManager;

			if (approvalIsManager)
			{
				// A manager reviewer replaces a named one, so the reviewer id is cleared; turning
				// it off falls back to the first employee, or 0 if there is none.
				LeaveType.ReviewerId = 0;
			}
			else
				LeaveType.ReviewerId = Employees.FirstOrDefault()?.StaffId ?? 0;
		}
		#endregion
	}
}
