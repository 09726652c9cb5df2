/*
 * Code-behind for a Blazor page that lists, adds, edits and copies leave configurations. On start
 * it loads the sub-menu, a page size from JavaScript and the signed-in organisation info from
 * local storage, then fetches the list for the current user year. The add and edit paths share one
 * side panel and the LeaveConfiguration property; the single-row copy reuses that same property.
 * The bulk-import path copies every configuration of a chosen earlier year into the current year.
 * Each save path stamps the staff id from AuthResponse, so AuthResponse must be loaded first, and
 * each successful save reloads the list.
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
using CYRODEX.Shared.HRM.Leave;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System.Net.Http.Json;

namespace Allevik.Scoms.HRM.Components.Setup
{
    public partial class LeaveConfigurationComponent : ComponentBase
    {
        [Inject] public IMasterDataService MasterDataService { get; set; }
        [Inject] public ILeaveTypeClient LeaveTypeClient { get; set; }
        [Inject] public JsInteropService JsInteropService { get; set; }
        [Inject] public IEmployeeInfoClient EmployeeInfoClient { get; set; }
        [Inject] public ILocalStorageService LocalStorageService { get; set; }
        [Inject] public IToastService ToastService { get; set; }
        [Inject] public ILeaveConfigurationClient LeaveConfigurationClient { get; set; }
        [Inject] public IJSRuntime JsRuntime { get; set; }

        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string ApplicationUrl { get; set; }
        [Parameter] public string MenuUrl { get; set; }
        [Parameter] public string TenantId { get; set; }
        [Parameter] public bool ShowStaticActions { get; set; }
        [Parameter] public int PageSize { get; set; }


        /// <summary>
        /// Rows shown in the grid; always loaded for ScomsConfig.UserYear, never for the year
        /// chosen in the bulk import panel.
        /// </summary>
        public List<DtoForLeaveConfiguration> LeaveConfigurations { get; set; }
        /// <summary>
        /// The record being edited in the entry panel, or the row picked for a single-row copy;
        /// both flows read and replace this one property.
        /// </summary>
        public DtoForLeaveConfiguration LeaveConfiguration { get; set; }
        public List<DtoForLeaveType> LeaveTypes { get; set; }
        public List<DtoForStaffDepartment> Departments { get; set; }
        public List<DtoForStaffDesignation> Positions { get; set; }
        public List<DtoForYear> Years { get; set; }
        public bool ShowSpinner { get; set; } = false;
        public ScomsGridView<DtoForLeaveConfiguration> LeaveConfigurationGridView { get; set; }
        public bool ShowPanel { get; set; }
        public string PanelTitle { get; set; }
        public string PrimaryButtonText { get; set; }
        /// <summary>
        /// Set while a submit is in flight; DisablePrimaryBtn combines it with the spinner and
        /// field checks to decide whether the button is usable.
        /// </summary>
        public bool DisablePrimaryButton { get; set; }
        public bool ShowPanelSpinner { get; set; }
        public DtoForSubMenus SubMenu { get; set; }
        public DtosForOrgnAuthResponse AuthResponse { get; set; }
        public bool ShowBulkImportPanel { get; set; }
        public bool DisableBulkImportPrimaryBtn { get; set; }
        public string BulkImportPrimaryBtnText { get; set; }
        public bool ShowSingleRowImportPanel { get; set; }
        public bool DisableSingleRowImportPrimaryBtn { get; set; }
        public string SingleRowImportPrimaryBtnText { get; set; }
        /// <summary>
        /// Source year picked in the bulk import panel; it is reset to 0 each time that panel
        /// opens, so no year starts out selected.
        /// </summary>
        public Int16 YearId { get; set; }

        protected async override Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;

                // Initialize
                SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
                // Replaces any PageSize passed in as a parameter with a value computed on the
                // JavaScript side.
                PageSize = await JsInteropService.GetDynamicPageSize();
                // The staff id used for CreatedBy and LastUpdatedBy on every save comes from this
                // stored object, so it must load before any submit.
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo");

                // Refresh
                await RefreshLeaveConfigurationsAsync();

            }
            catch (HttpRequestException ex)
            {
                // Both catch branches only show a toast; the page stays up with whatever state
                // loaded before the failure.
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                ShowSpinner = false;
            }
        }


        // Refresh leave configuration list
        private async Task RefreshLeaveConfigurationsAsync()
        {
            try
            {
                // Turning the spinner on here covers both calls: during start-up and after each
                // successful save.
                ShowSpinner = true;

                // Get leave configurations
                LeaveConfigurations = await LeaveConfigurationClient.GetLeaveConfigurationsAsync((int)ScomsConfig.UserYear);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                ShowSpinner = false;
                // Re-renders explicitly because this method also runs in the middle of other
                // handlers, and the grid and spinner should update before they return.
                StateHasChanged();
            }
        }


        // Show leave configuration panel
        private async Task ShowLeaveConfigurationPanelAsync(DtoForLeaveConfiguration leaveConfiguration)
        {
            try
            {
                // Show the panel
                ShowPanel = true;
                // An Id above 0 marks an existing record; for example, the empty DTO from
                // OnAddBtnClickedAsync has Id 0 and gets "Add" and the add title.
                PrimaryButtonText = leaveConfiguration.Id > 0 ? "Update" : "Add";
                PanelTitle = leaveConfiguration.Id > 0 ? "Edit Leave Configuration" : "Add Leave Configuration";
                DisablePrimaryButton = false;
                // The panel opens at once with its spinner, and the spinner blocks the primary
                // button until the lookups below finish.
                ShowPanelSpinner = true;

                // Get data
                var leaveTypesTask = Task.Run(async () => await LeaveTypeClient.GetLeaveTypesAsync());
                var departmentsTask = Task.Run(async () => await MasterDataService.GetDepartmentsAsync());
                var positionsTask = Task.Run(async () => await MasterDataService.GetDesignationsAsync());
                await Task.WhenAll(leaveTypesTask, departmentsTask, positionsTask);
                LeaveTypes = leaveTypesTask.Result;
                Departments = departmentsTask.Result;
                Positions = positionsTask.Result;

                // Set leave configuration
                LeaveConfiguration = leaveConfiguration.Id > 0 ? await LeaveConfigurationClient.GetLeaveConfigurationAsync(leaveConfiguration.Id) : new DtoForLeaveConfiguration { Year = (int)ScomsConfig.UserYear, IsActive = true }; ;

            }
            catch (HttpRequestException ex)
            {
                // The panel is closed on failure so the user is not left with a form that has no
                // lookups or no record.
                ShowPanel = false;
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception e)
            {
                ShowPanel = false;
                ToastService.ShowError(e.Message);
            }
            finally
            {
                // Runs on success and on failure, so the button is never left blocked by the
                // spinner.
                ShowPanelSpinner = false;
                StateHasChanged();
            }
        }



        // Open entry panel
        private async Task OpenEntryPanelAsync(DtoForLeaveConfiguration leaveConfiguration)
        {
            // Uses the same path as the add button; the Id of the row passed in decides edit or
            // add.
            await ShowLeaveConfigurationPanelAsync(leaveConfiguration);
        }


        // Handle panel submission
        private async Task HandlePanelSubmitAsync(bool status)
        {
            // Close panel if not started
            if (!status)
            {
                // A false status means the user cancelled; nothing is sent and the panel just
                // closes.
                ShowPanel = false;
                return;
            }

            try
            {
                // Alter UI
                DisablePrimaryButton = true;
                PrimaryButtonText = (LeaveConfiguration.Id > 0 ? "Updating" : "Adding") + "...";

                // Set created by
                if (LeaveConfiguration.Id <= 0) { LeaveConfiguration.CreatedOn = DateTime.UtcNow; LeaveConfiguration.CreatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId; }
                LeaveConfiguration.UpdatedOn = DateTime.Now; LeaveConfiguration.LastUpdatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId;
                // Office and year are overwritten with the current session values on every save,
                // including edits.
                LeaveConfiguration.OfficeId = ScomsConfig.OfficeId; LeaveConfiguration.YearId = ScomsConfig.UserYear;


                // Send post request
                Response response = await LeaveConfigurationClient.SubmitAsync(LeaveConfiguration);
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    // Returning here still runs the finally block, so the button is re-enabled and
                    // the panel stays open for correction.
                    return;
                }

                // Close panel
                ToastService.ShowSuccess("Leave configuration saved successfully");
                ShowPanel = false;

                // Refresh data
                await RefreshLeaveConfigurationsAsync();

            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                DisablePrimaryButton = false;
                // Restores the label with a null-safe check; if LeaveConfiguration is null, the
                // comparison is false and the label reads "Add".
                PrimaryButtonText = LeaveConfiguration?.Id > 0 ? "Update" : "Add";
            }
        }


        // Handle add button click
        private async Task OnAddBtnClickedAsync()
        {
            await ShowLeaveConfigurationPanelAsync(new DtoForLeaveConfiguration());
        }


        // Disable primary button
        private bool DisablePrimaryBtn()
        {
            // The button is disabled while loading, while saving, or when the type or the day
            // count is 0 or less. For example, TypeId 3 with LeaveDays 0 gives true. When
            // LeaveConfiguration is null, both lifted comparisons are false, so only the two flags
            // count.
            return ShowPanelSpinner || DisablePrimaryButton || LeaveConfiguration?.TypeId <= 0 || LeaveConfiguration?.LeaveDays <= 0;
        }

        // On bulk import button clicked
        private async Task OnBulkImportBtnClickedAsync()
        {
            try
            {
                // Show panel
                YearId = 0;
                ShowBulkImportPanel = true;
                ShowPanelSpinner = true;
                BulkImportPrimaryBtnText = "Import";

                // Get years
                Years = await MasterDataService.GetYearsAsync();
                // Only years up to the current user year are offered. For example, with UserYear
                // 5, year ids 1 to 5 remain and 6 is dropped.
                Years = Years?.Where(x => x.AyearId <= ScomsConfig.UserYear).ToList();

            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message, false);
            }
            finally
            {
                ShowPanelSpinner = false;
            }
        }


        // On import leave configuration
        private async Task OnImportLeaveConfigsAsync(bool status)
        {
            // Close panel if not started
            if (!status)
            {
                ShowBulkImportPanel = false;
                return;
            }

            try
            {
                // Alter UI
                BulkImportPrimaryBtnText = "Importing...";
                DisableBulkImportPrimaryBtn = true;

                // Get leave configurations by year
                List<DtoForLeaveConfiguration> leaveConfigurations = await LeaveConfigurationClient.GetLeaveConfigurationsAsync((Int32)YearId);
                // A null or empty result stops the import with an error before anything is sent.
                if (leaveConfigurations == null || !leaveConfigurations.Any())
                {
                    ToastService.ShowError("No leave configurations found for the selected year");
                    return;
                }

                // Alter leave configurations
                leaveConfigurations.ForEach(x =>
                {
                    // Each copied row is moved into the current office and year, and its Id is set
                    // to 0, the value this component uses to mark a new record. The creation and
                    // update stamps are redone for the current user.
                    x.OfficeId = ScomsConfig.OfficeId; x.YearId = ScomsConfig.UserYear;
                    x.Id = 0; x.CreatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId; x.LastUpdatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId;
                    x.CreatedOn = DateTime.UtcNow; x.UpdatedOn = DateTime.UtcNow;
                });


                // Send post request
                Response response = await LeaveConfigurationClient.BatchCreateAsync(leaveConfigurations);
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }

                // Close panel
                ToastService.ShowSuccess("Leave configurations imported successfully");
                ShowBulkImportPanel = false;

                // Refresh data
                await RefreshLeaveConfigurationsAsync();

            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message, false);
            }
            finally
            {
                // The finally block resets the button for success, for failure and for the early
                // returns above.
                BulkImportPrimaryBtnText = "Import";
                DisableBulkImportPrimaryBtn = false;
            }
        }


        // On single row copy button clicked
        private void OnSingleRowCopyBtnClicked(DtoForLeaveConfiguration leaveConfiguration)
        {
            // Set leave configuration
            LeaveConfiguration = leaveConfiguration;
            SingleRowImportPrimaryBtnText = "Copy";
            DisableSingleRowImportPrimaryBtn = false;

            // Show panel
            ShowSingleRowImportPanel = true;
        }


        // On single row copy
        private async Task OnSingleRowCopyAsync(bool status)
        {
            // Close panel if not started
            if (!status)
            {
                ShowSingleRowImportPanel = false;
                return;
            }

            try
            {
                // Alter UI
                SingleRowImportPrimaryBtnText = "Importing...";
                DisableSingleRowImportPrimaryBtn = true;

                // Get leave configuration by id
                DtoForLeaveConfiguration leaveConfiguration = await LeaveConfigurationClient.GetLeaveConfigurationAsync(LeaveConfiguration.Id);
                if (leaveConfiguration == null)
                {
                    ToastService.ShowError("No leave configuration found");
                    return;
                }

                // Alter leave configuration
                leaveConfiguration.Id = 0; leaveConfiguration.CreatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId; leaveConfiguration.LastUpdatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId;
                leaveConfiguration.CreatedOn = DateTime.UtcNow; leaveConfiguration.UpdatedOn = DateTime.UtcNow;


                // Send post request
                Response response = await LeaveConfigurationClient.SubmitAsync(leaveConfiguration);
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }

                // Close panel
                ToastService.ShowSuccess("Leave configuration copied successfully");
                ShowSingleRowImportPanel = false;

                // Refresh data
                await RefreshLeaveConfigurationsAsync();

            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message, false);
            }
            finally
            {
                // Resets the copy button in every outcome, including when no record was found or
                // the submit failed.
                SingleRowImportPrimaryBtnText = "Copy";
                DisableSingleRowImportPrimaryBtn = false;
            }
        }



    }
}
