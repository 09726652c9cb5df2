/*
 * Lists bus stops in a grid and edits them in a side panel. On start it resolves the sub-menu and
 * page size, then loads the stop list through the bus stop client and mirrors it into browser
 * local storage. Adding a stop or selecting a row opens the panel with a blank or freshly fetched
 * record. Submitting saves it, reloads the list and closes the panel. All steps share the spinner,
 * panel and button state below.
 */
using DtoForBusStop = CYRODEX.Shared.Scoms.DtoForBusStop;
using DtoForSubMenus = CYRODEX.Shared.Dtos.Auth.DtoForSubMenus;
using ScomsGridView = Allevik.Scoms.Shared.Components.Grid.ScomsGridView<CYRODEX.Shared.Scoms.DtoForBusStop>;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.General;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;
namespace Allevik.Scoms.Students.Components.Setup
{
    public partial class BusStopsComponent : ComponentBase
    {
        [Inject] public JsInteropService JsInteropService { get; set; } = default!;
        [Inject] public IBusStopClient BusStopClient { get; set; } = default!;
        [Inject] public ILocalStorageService LocalStorageService { get; set; } = default!;
        [Inject] public IToastService ToastService { get; set; } = default!;

        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string ApplicationUrl { get; set; }
        [Parameter] public string MenuUrl { get; set; }
        [Parameter] public string TenantId { get; set; }
        [Parameter] public bool ShowStaticActions { get; set; } = false;
        [Parameter] public int? PageSize { get; set; }
        /// <summary>
        /// The record the panel edits: a new instance for an add, or a server copy for an edit, so
        /// changes in the panel do not touch the row object held in BusStops.
        /// </summary>
        public DtoForBusStop BusStop { get; set; } = default!;
        public List<DtoForBusStop> BusStops { get; set; }
        private ScomsGridView BusStopGrid = default!;

        public bool ShowSpinner { get; set; } = false;
        public bool ShowPanel { get; set; }
        public string PanelTitle { get; set; }
        public string PrimaryButtonText { get; set; }
        public bool DisablePrimaryButton { get; set; }
        public string SearchText { get; set; }
        public DtoForSubMenus SubMenu { get; set; } = default!;
        public bool ShowDialogSpinner { get; set; } = false;
        /// <summary>
        /// Name captured when the panel opens, compared against the edited name by
        /// DisablePrimaryBtn.
        /// </summary>
        public string ExistingBusStopName { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Allows exactly one extra pass: the first HttpRequestException that reaches this
            // method reruns the whole block, and a second one shows a toast and stops.
            bool hasUnauthorizedRetry = false;
            bool retry;
            do
            {
                retry = false;
                try
                {
                    ShowSpinner = true;
                    SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
                    // Asks the page for a size only when the parent gave none, so a supplied
                    // PageSize always wins.
                    PageSize ??= await JsInteropService.GetDynamicPageSize().ConfigureAwait(false);
                    await RefreshBusStopsAsync().ConfigureAwait(false);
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
                    // Other exceptions leave retry false, so the loop ends after the toast.
                    ToastService.ShowError(ex.Message);
                }
                finally
                {
                    ShowSpinner = false;
                }
            }
            while (retry);
        }

        private async Task RefreshBusStopsAsync()
        {
            try
            {
                ShowSpinner = true;
                // Clears any search so the reloaded grid shows every stop.
                SearchText = string.Empty;
                BusStops = await BusStopClient.BusStopsAsync().ConfigureAwait(false);

                // Removes the old "busStops" entry before writing the fresh list under the same
                // key.
                await LocalStorageService.RemoveItemAsync("busStops").ConfigureAwait(false);
                await LocalStorageService.SetItemAsync("busStops", BusStops).ConfigureAwait(false);
                // Work after ConfigureAwait(false) may run off the renderer's context, so the
                // re-render is dispatched through InvokeAsync.
                InvokeAsync(StateHasChanged);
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
                InvokeAsync(StateHasChanged);
            }
        }
        private async Task OnBusStopAddBtnClickedAsync()
        {
            await ShowBusPanelAsync(new DtoForBusStop()).ConfigureAwait(false);
        }

        private async Task ShowBusPanelAsync(DtoForBusStop busstop)
        {
            try
            {
                ShowPanel = true;
                ShowDialogSpinner = true;
                // An ID of zero or less marks a new stop and picks the add labels; anything higher
                // picks the edit labels.
                PrimaryButtonText = busstop.BusStopID <= 0 ? "Add" : "Update";
                PanelTitle = busstop.BusStopID <= 0 ? "Add BusStop" : "Edit BusStop";
                // Edits reload the stop by ID rather than reuse the grid row, so the panel starts
                // from the server's current values.
                BusStop = busstop.BusStopID <= 0 ? new DtoForBusStop() :
                                                  await BusStopClient.BusStopAsync(busstop.BusStopID).ConfigureAwait(false);
                DisablePrimaryButton = false;
                ExistingBusStopName = BusStop.BusStopName;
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
                ShowDialogSpinner = false;
            }
        }

        /// <summary>
        /// Returns true when the button should be disabled. For a saved stop that means the trimmed
        /// name still matches the opening name, so " Main St " against "Main St" stays disabled.
        /// For a new stop it means the name is blank or whitespace.
        /// </summary>
        private bool DisablePrimaryBtn()
        {
            return BusStop?.BusStopID > 0 ?
                        string.Equals(BusStop?.BusStopName.Trim(), ExistingBusStopName.Trim()) : string.IsNullOrWhiteSpace(BusStop?.BusStopName);
        }

        private async Task HandleRowSelectAsync(DtoForBusStop busstop)
        {
            await ShowBusPanelAsync(busstop).ConfigureAwait(false);
        }

        private async Task HandlePanelSubmitAsync(bool status)
        {
            // A false status means the panel was dismissed, so it just closes without saving.
            if (!status)
            {
                ShowPanel = false;
                return;
            }
            try
            {
                DisablePrimaryButton = true;
                PrimaryButtonText = BusStop.BusStopID > 0 ? "Updating..." : "Adding...";
                var response = await BusStopClient.SubmitBusStopAsync(BusStop!).ConfigureAwait(false);

                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    // The finally block still closes the panel after this toast.
                    return;
                }

                // Reloading does not replace BusStop, so the ID check below still reflects the
                // record that was submitted.
                await RefreshBusStopsAsync().ConfigureAwait(false);

                if (BusStop?.BusStopID > 0)
                    ToastService.ShowSuccess("Bus Stop updated successfully");
                else
                    ToastService.ShowSuccess("Bus Stop created successfully!");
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
                // Runs on every path after the save attempt, whether it succeeded, was rejected or
                // threw.
                ShowPanel = false;
            }
        }
    }
}
