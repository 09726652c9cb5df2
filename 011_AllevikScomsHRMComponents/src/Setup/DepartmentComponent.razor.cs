/*
 * Lists staff departments in a grid and adds or edits them in a panel. On initialization it
 * resolves the sub-menu, fills PageSize from the browser when the parent left it null, and loads
 * the departments, storing a copy in local storage under "departments". A row selection or the add
 * button goes through ShowDepartmentPanelAsync, which fetches the full record for an existing ID.
 * Submitting trims the code and name, sends the record and reloads the list on success. The
 * spinner, panel and button properties are shared state that these methods set around each call.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Shared.Components.Grid;

namespace Allevik.Scoms.HRM.Components.Setup
{
    public partial class DepartmentComponent : ComponentBase
    {
        private ScomsGridView<DtoForStaffDepartment> DepartmentGrid;

        [Inject] public JsInteropService JsInteropService { get; set; }

        [Inject] public IToastService ToastService { get; set; }

        [Inject] public IDepartmentClient DepartmentClient { get; set; }

        [Inject]
        public ILocalStorageService LocalStorageService { get; set; }

        #region Parameters
        [Parameter] public Guid SubMenuId { get; set; }

        [Parameter] public string ApplicationUrl { get; set; }

        [Parameter] public string MenuUrl { get; set; }

        [Parameter] public string TenantId { get; set; }

        [Parameter] public bool ShowStaticActions { get; set; }
        /// <summary>
        /// When the parent leaves this null, it is filled from the browser during initialization.
        /// While it is null, the grid keeps its own page size of 10.
        /// </summary>
        [Parameter] public int? PageSize { get; set; } // Allow dynamic page size override

        #endregion

        #region Properties
        /// <summary>
        /// Holds the list from the last successful load; it stays null until the first load
        /// succeeds.
        /// </summary>
        public List<DtoForStaffDepartment> Departments { get; set; }

        public DtoForStaffDepartment Department { get; set; }

        public bool ShowPanel { get; set; } = false;

        public string PanelTitle { get; set; }

        public string PrimaryButtonText { get; set; }

        public bool DisablePrimaryButton { get; set; }

        public bool ShowSpinner { get; set; } = false;

        public bool ShowPanelSpinner { get; set; }

        public DtoForSubMenus SubMenu { get; set; }

        /// <summary>
        /// Holds the name as it was when the panel opened, so DisablePrimaryBtn can tell whether
        /// the user changed it.
        /// </summary>
        public string ExistingDepartmentName { get; set; }
        #endregion

        #region On Initialized
        protected override async Task OnInitializedAsync()
        {
            // An HttpRequestException on the first pass sets retry and runs the whole block
            // exactly once more; a second one is reported through HandleException and ends the
            // loop. Any other exception shows a toast, and the loop ends because retry stays
            // false.
            var hasUnauthorizedRetry = false;
            bool retry;
            do
            {
                retry = false;
                try
                {
                    ShowSpinner = true;
                    SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
                    // Set dynamic page size
                    PageSize ??= await JsInteropService.GetDynamicPageSize().ConfigureAwait(false);
                    await RefreshDepartmentsAsync().ConfigureAwait(false);
                    // Leaves the loop on success; the finally block below still runs first.
                    break;
                }
                catch (HttpRequestException ex)
                {
                    if (hasUnauthorizedRetry)
                    {
                        HandleException.HttpRequestException(ex, ToastService);
                        break;
                    }
                    retry = true;
                    hasUnauthorizedRetry = true;
                }
                catch (Exception ex)
                {
                    ToastService.ShowError(ex.Message);
                }
                finally
                {
                    // Runs before the while check, so between attempts the spinner goes off and is
                    // switched back on at the top of the next pass.
                    ShowSpinner = false;
                }
            }
            while (retry);
        }
        #endregion

        #region Refresh Departments
        private async Task RefreshDepartmentsAsync()
        {
            try
            {
                ShowSpinner = true;
                Departments = await DepartmentClient.DepartmentsAsync().ConfigureAwait(false);
                // The old entry is removed and then rewritten with the fresh list. When the fetch
                // throws, storage keeps its previous value.
                await LocalStorageService.RemoveItemAsync("departments").ConfigureAwait(false);
                await LocalStorageService.SetItemAsync("departments", Departments).ConfigureAwait(false);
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
                // Not awaited. InvokeAsync routes the re-render through the renderer's dispatcher,
                // because code after ConfigureAwait(false) may resume off that context.
                InvokeAsync(StateHasChanged);
            }
        }
        #endregion

        #region Show Department Panel
        private async Task ShowDepartmentPanelAsync(DtoForStaffDepartment department)
        {
            try
            {
                ShowPanel = true;
                // Only an ID above zero counts as an existing record. For example, ID 5 gives
                // "Update" and "Edit Department" and loads the record from the server. ID 0 gives
                // "Add" and a new empty DTO, and the passed object itself is not used.
                PrimaryButtonText = department.DepartmentID > 0 ? "Update" : "Add";
                PanelTitle = department.DepartmentID > 0 ? "Edit Department" : "Add Department";
                DisablePrimaryButton = false;
                ShowPanelSpinner = true;
                Department = department.DepartmentID > 0 ? await DepartmentClient.DepartmentAsync(department.DepartmentID).ConfigureAwait(false) : new DtoForStaffDepartment();
                ExistingDepartmentName = Department?.DepartmentName;
            }
            catch (HttpRequestException ex)
            {
                // Closes the panel again when loading fails, so it is not left open over an empty
                // form.
                ShowPanel = false;
                HandleException.HttpRequestException(ex, ToastService);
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
        #endregion

        #region Disable Button
        private bool DisablePrimaryBtn()
        {
            // Compares the trimmed names: " Sales " against "Sales" gives true. For a new
            // department both are null, so this also gives true until a name is typed.
            return Department?.DepartmentName?.Trim() == ExistingDepartmentName?.Trim();
        }
        #endregion

        #region Grid Row Selection
        private async Task HandleRowSelectAsync(DtoForStaffDepartment department)
        {
            await ShowDepartmentPanelAsync(department).ConfigureAwait(false);
        }
        #endregion

        #region Handle Panel Submission
        private async Task HandlePanelSubmitAsync(bool status)
        {
            // False means the panel was cancelled, so it closes without saving.
            if (!status)
            {
                ShowPanel = false;
                return;
            }

            try
            {
                DisablePrimaryButton = true;
                PrimaryButtonText = Department.DepartmentID > 0 ? "Updating..." : "Adding...";

                Department.DepartmentCode = Department?.DepartmentCode?.Trim();
                Department.DepartmentName = Department?.DepartmentName?.Trim();
                Response response = await DepartmentClient.SubmitDepartmentAsync(Department).ConfigureAwait(false);
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    // On a rejected save the panel stays open with the user's input, and the
                    // finally block re-enables the button.
                    return;
                }

                ToastService.ShowSuccess("Department saved successfully");
                ShowPanel = false;
                // The reload runs only after a confirmed success, so the grid and the local
                // storage copy pick up the saved record.
                await RefreshDepartmentsAsync().ConfigureAwait(false);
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
                DisablePrimaryButton = false;
                // Restores the idle label for the same add or update case that was set when the
                // save began.
                PrimaryButtonText = Department.DepartmentID > 0 ? "Update" : "Add";
            }
        }
        #endregion

        #region Add Button Handler
        private async Task OnAddBtnClickedAsync()
        {
            // A new DTO has the default DepartmentID of zero, so the panel always opens in add
            // mode.
            await ShowDepartmentPanelAsync(new DtoForStaffDepartment()).ConfigureAwait(false);
        }
        #endregion
    }
}
