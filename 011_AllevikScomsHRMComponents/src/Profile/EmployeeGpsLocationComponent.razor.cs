/*
 * Runs a screen that records the staff member's position while a bus route is tracked and draws
 * the recorded points on a JavaScript map. On initialization it loads routes, sets up the map and
 * resumes tracking when local storage holds a route id that the server still reports as active.
 * Tracking is a loop that, every 15 seconds, reads the position and appends it to the
 * "BusLocations" list in local storage. It then sends the point to the server or queues it with
 * the location sync service, and redraws the map from the stored list. Stopping tells the server
 * first and only then clears both storage keys.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Dtos.BusTracker;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.BusTracker;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.HRM.Components.Profile
{
    public partial class EmployeeGpsLocationComponent : IAsyncDisposable
    {
        [Inject]
        public IEmployeeInfoClient  EmployeeInfoClient { get; set; } = null!;

        [Inject]
        public ILocationSyncService LocationSyncService { get; set; } = null!;

        [Inject]
        public ILocalStorageService LocalStorageService { get; set; } = null!;

        [Inject]
        public IJSRuntime JsRuntime { get; set; } = null!;

        [Inject]
        public IBusTrackerService BusTrackerService { get; set; } = null!;

        [Inject]
        public IBusRouteClient BusRouteClient { get; set; } = null!;

        [Inject]
        public IToastService ToastService { get; set; } = null!;

        [Parameter]
        public Guid SubMenuId { get; set; }

        [Parameter]
        public string ApplicationUrl { get; set; } = null!;

        [Parameter]
        public string MenuUrl { get; set; } = null!;

        [Parameter]
        public int StaffId { get; set; }

        /// <summary>
        /// Supplies the device position; when it is null, each loop cycle records nothing but still
        /// redraws the map from storage.
        /// </summary>
        [Parameter]
        public Func<Task<GeolocationPosition>> GetCurrentLocation { get; set; } = null!;

        /// <summary>
        /// When this is null, the connection is treated as available, so every location goes
        /// straight to the server.
        /// </summary>
        [Parameter]
        public Func<Task<bool>> CheckInternet { get; set; } = null!;

        [Parameter]
        public string MapHeight { get; set; } = "40vh";

        public DtoForSubMenus SubMenu { get; set; } = null!;

        public List<DtoForBusRoute> BusRoutes { get; set; } = default!;

        private bool                 _isTracking;
        // The screen whose loop records positions; a screen opened again takes the loop over.
        private static EmployeeGpsLocationComponent? _trackingScreen;
        public int                   RouteId           { get; set; }
        /// <summary>
        /// Server id of the active tracking session, stamped on each recorded location; it is set
        /// by a successful start or by resuming an existing session.
        /// </summary>
        public int                   BusTrackingId     { get; set; }
        private GeolocationPosition? _currentPosition;
        /// <summary>
        /// Guards "initMap" so the map is set up once per component instance; a newly opened screen
        /// starts false and initializes again.
        /// </summary>
        private bool                 _mapInitialized;
        public bool                  ShowSpinner { get; set; }


        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                SubMenu     = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

                // A positive StaffId loads only that staff member's routes; zero or a negative
                // value loads every route.
                if (StaffId > 0)
                    BusRoutes = await EmployeeInfoClient.GetStaffBusRoutesAsync(StaffId).ConfigureAwait(false);
                else
                    BusRoutes = await BusRouteClient.GetBusRoutesAsync().ConfigureAwait(false);

                if (!_mapInitialized)
                {
                    await JsRuntime.InvokeVoidAsync("initMap").ConfigureAwait(false);
                }
                _mapInitialized = true;

                // A stored route id means tracking was started on an earlier visit and not
                // stopped; a value of 0 or less skips resuming.
                var routeId = await LocalStorageService.GetItemAsync<int>("RouteIdForTracking").ConfigureAwait(false);

                if (routeId > 0)
                {
                    // The spinner is cleared here because resuming may enter the tracking loop,
                    // and the finally block is not reached until tracking stops.
                    ShowSpinner = false;
                    await RouteSelectedAsync(routeId).ConfigureAwait(false);
                }
            }
            catch (HttpRequestException exception)
            {
                HandleException.HttpRequestException(exception, ToastService);
            }
            catch (Exception exception)
            {
                ToastService.ShowError(exception.Message);
            }
            finally
            {
                ShowSpinner = false;
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Pushes locations queued while offline in earlier sessions once the screen has
                // rendered for the first time.
                await LocationSyncService.SyncStoredLocationsAsync().ConfigureAwait(false);
            }
        }

        private async Task StartTrackingBtnClickedAsync()
        {
            try
            {
                // The server must accept the start before anything changes locally; on failure its
                // message is shown and no state changes.
                var result = await BusTrackerService.StartTrackingAsync(new StartTrackingDto {RouteId = RouteId, StaffId = StaffId}).ConfigureAwait(false);

                if (!result.IsSuccess)
                {
                    ToastService.ShowError(result.Message);
                    return;
                }

                // Saving the route id lets a later visit resume this session through
                // OnInitializedAsync.
                await LocalStorageService.SetItemAsync("RouteIdForTracking", RouteId).ConfigureAwait(false);
                ToastService.ShowSuccess("Bus Tracking Started Successfully");
                BusTrackingId = result.Id;

                // Awaits the loop, so this handler does not complete until tracking stops.
                await StartTrackingAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException exception)
            {
                HandleException.HttpRequestException(exception, ToastService);
            }
            catch (Exception exception)
            {
                ToastService.ShowError(exception.Message);
            }
        }

        private async Task StartTrackingAsync()
        {
            _isTracking = true;
            // Claims the loop for this instance; a loop still running on an older instance fails
            // its condition on its next check and ends.
            _trackingScreen = this;

            if (!_mapInitialized)
            {
                await JsRuntime.InvokeVoidAsync("initMap").ConfigureAwait(false);
            }

            _mapInitialized = true;

            // InvokeAsync is used because ConfigureAwait(false) may resume away from the
            // renderer's context.
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);

            // Continuous tracking loop
            while (_isTracking && _trackingScreen == this)
            {
                var location = await GetCurrentLocationAsync().ConfigureAwait(false);
                if (location != null)
                {
                    await SubmitLocationAsync(location).ConfigureAwait(false);
                }

                // Get the track list from storage
                var busLocations = await LocalStorageService.GetItemAsync<List<BusLocationsTrackingDto>>("BusLocations").ConfigureAwait(false);

                // Track and update the map with the new location
                var busTracking = new BusTrackingDto {Locations = busLocations};

                // The map receives the whole stored history, not only the newest point; that list
                // keeps growing until stopping removes it.
                await JsRuntime.InvokeVoidAsync("showBusLocations", busTracking).ConfigureAwait(false);

                // The loop condition is checked only after this delay, so a stop takes effect up
                // to 15 seconds later.
                await Task.Delay(TimeSpan.FromSeconds(15)).ConfigureAwait(false);
            }
        }

        private async Task<BusLocationsTrackingDto?> GetCurrentLocationAsync()
        {
            // Without a position delegate, no location is produced and nothing is submitted this
            // cycle.
            if (GetCurrentLocation == null) return null;
            var curLocation = await GetCurrentLocation().ConfigureAwait(false);

            if (curLocation != null)
            {
                // Coordinates are stored as strings via ToString(), and the timestamp is taken in
                // UTC at the moment of reading.
                return new BusLocationsTrackingDto
                {
                    BusTrackingId = BusTrackingId,
                    Latitude      = curLocation.Coordinates.Latitude.ToString(),
                    Longitude     = curLocation.Coordinates.Longitude.ToString(),
                    RecordedAt    = DateTime.UtcNow
                };
            }

            return null;
        }

        private async Task SubmitLocationAsync(BusLocationsTrackingDto location)
        {
            // Get the list of bus location from local storage
            var locations = await LocalStorageService.GetItemAsync<List<BusLocationsTrackingDto>>("BusLocations").ConfigureAwait(false);

            // Add the new location to storage.
            if (locations != null)
            {
                // This list is the map's history; the sync service's queue is kept apart from it.
                locations.Add(location);
                await LocalStorageService.SetItemAsync("BusLocations", locations).ConfigureAwait(false);
            }
            else
            {
                await LocalStorageService.SetItemAsync("BusLocations", new List<BusLocationsTrackingDto> {location}).ConfigureAwait(false);
            }

            //If the user is connected to the internet send the location to the DB else store it locally to be transfer.
            if (await InternetAvailable().ConfigureAwait(false))
            {
                try
                {
                    // Any exception while sending, not only network errors, queues the point for
                    // later sync, so the loop keeps running.
                    await BusTrackerService.SubmitLocationAsync(location).ConfigureAwait(false);
                }
                catch (Exception)
                {
                    await LocationSyncService.SetLocalLocationAsync(location).ConfigureAwait(false);
                }
            }
            else
            {
                // When offline, the point is queued so the sync service can send it later, for
                // example on the next first render.
                await LocationSyncService.SetLocalLocationAsync(location).ConfigureAwait(false);
            }
        }

        private async Task<bool> InternetAvailable()
        {
            if (CheckInternet != null)
            {
                return await CheckInternet().ConfigureAwait(false);
            }

            return true;
        }

        private async Task StopTrackingBtnClickedAsync()
        {
            try
            {
                // Tracking is stopped by route id; local state is cleared only after the server
                // confirms.
                var result = await BusTrackerService.StopTrackingAsync(RouteId).ConfigureAwait(false);

                if (!result.IsSuccess)
                {
                    ToastService.ShowError(result.Message);
                    return;
                }

                //Clear the locally saved locations and route id
                await LocalStorageService.RemoveItemAsync("BusLocations").ConfigureAwait(false);
                // Removing the route id means the next visit does not try to resume.
                await LocalStorageService.RemoveItemAsync("RouteIdForTracking").ConfigureAwait(false);

                ToastService.ShowSuccess("Bus Tracking Stopped Successfully");
                // Ends the loop at its next condition check, not at once.
                _isTracking = false;
            }
            catch (HttpRequestException exception)
            {
                HandleException.HttpRequestException(exception, ToastService);
            }
            catch (Exception exception)
            {
                ToastService.ShowError(exception.Message);
            }
        }

        public async ValueTask DisposeAsync()
        {
            // Disposal does not change _isTracking, so the loop keeps recording after the screen
            // closes, until the screen is opened again and tracks.
            if (_isTracking)
            {
                // Tells the user that recording continues after the screen is left.
                ToastService.ShowInfo("Tracking is still ongoing in the background, even though the screen is no longer visible.");
            }

            // Nothing is released; the method only completes.
            await ValueTask.CompletedTask.ConfigureAwait(false);
        }

        private async Task RouteSelectedAsync(int routeId)
        {
            try
            {
                // RouteId is set before the lookup, so later start and stop clicks use this route
                // even when no active session exists.
                RouteId = routeId;

                // Check if the selected Route has an existing tracking.
                var busTracking = await BusTrackerService.GetBusTrackingAsync(RouteId, StaffId).ConfigureAwait(false);

                // Tracking resumes only when the server reports an active session; otherwise the
                // stored route id stays in storage and the user can start again.
                if (busTracking != null && busTracking.IsTracking)
                {
                    BusTrackingId = busTracking.BusTrackingId;
                    await StartTrackingAsync().ConfigureAwait(false);
                }
            }
            catch (HttpRequestException exception)
            {
                HandleException.HttpRequestException(exception, ToastService);
            }
            catch (Exception exception)
            {
                ToastService.ShowError(exception.Message);
            }
        }
    }
}
