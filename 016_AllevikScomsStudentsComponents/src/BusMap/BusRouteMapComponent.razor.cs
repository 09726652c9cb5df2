/*
 * Shows a bus route on a map and keeps the bus position up to date while the bus is moving. On
 * start, a student who has a route gets that route tracked at once. With no student, the component
 * loads every route and waits for one to be picked from the dropdown. Every fetch goes through
 * GetBusTrackingAsync, which stores the result, redraws the view and hands bus locations to
 * JavaScript. While the bus is moving, its first call polls every five seconds by calling itself
 * again. Two flags and one cancellation source are shared by that loop, route changes, the refresh
 * button and disposal.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Dtos.BusTracker;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface.BusTracker;
using Allevik.Scoms.Shared.Services;
using System.Net;

namespace Allevik.Scoms.Students.Components.BusMap
{
    public class BusRouteMapComponent : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Holds whether the latest fetched result says the bus is moving; the polling loop keeps
        /// running only while this stays true.
        /// </summary>
        private bool _isTracking;
        /// <summary>
        /// True while a polling loop is running, so a later fetch updates the data without starting
        /// a second loop.
        /// </summary>
        private bool _isPolling;
        /// <summary>
        /// Created when the component starts and cancelled on disposal; every fetch and poll uses
        /// its token.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        [Inject] public IStudentInfoesClient StudentInfoesClient { get; set; }
        [Inject] public IJSRuntime JsRuntime { get; set; }
        [Inject] public IBusTrackerService BusTrackerService { get; set; }
        [Inject] public IBusRouteClient BusRouteClient { get; set; }
        [Inject] public IToastService ToastService { get; set; }

        [Parameter] public int StudentId { get; set; }
        [Parameter] public int StudentBusRouteId { get; set; }
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string ApplicationUrl { get; set; }
        [Parameter] public string MenuUrl { get; set; }
        /// <summary>
        /// Any CSS height; it is placed as-is into the map container's style.
        /// </summary>
        [Parameter] public string MapHeight { get; set; } = "70vh";

        public DtoForSubMenus SubMenu { get; set; }
        public List<DtoForBusRoute> BusRoutes { get; set; }
        /// <summary>
        /// For a student this is copied from StudentBusRouteId; otherwise the dropdown sets it. A
        /// value of zero or less means no route.
        /// </summary>
        public int RouteId { get; set; }
        public BusTrackingDto BusTracking { get; set; }
        public bool ShowSpinner { get; set; }

        /// <summary>
        /// When the bus is moving, the awaited tracking call keeps polling, so this method does not
        /// finish until polling stops. That is why the spinner is hidden and a render is requested
        /// before that call.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                _cancellationTokenSource = new();
                ShowSpinner = true;

                // Get submenu
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

                // Check if student is logged in or not
                if (StudentId > 0)
                {
                    // Get route id
                    RouteId = StudentBusRouteId;

                    // A student with no route stops here, and the render shows the "not assigned"
                    // message.
                    if (RouteId > 0)
                    {
                        // A short pause before the map script runs.
                        await Task.Delay(100).ConfigureAwait(false);

                        // Initialize map
                        await JsRuntime.InvokeVoidAsync("initMap").ConfigureAwait(false);
                        ShowSpinner = false;

                        await InvokeAsync(StateHasChanged).ConfigureAwait(false);

                        // Get bus tracking details
                        await GetBusTrackingAsync(_cancellationTokenSource.Token).ConfigureAwait(false);
                    }
                }
                else
                {
                    // Without a student, all routes are loaded for the dropdown, and no tracking
                    // happens until a route is chosen.
                    BusRoutes = await BusRouteClient.GetBusRoutesAsync().ConfigureAwait(false);

                    // Initialize map
                    await JsRuntime.InvokeVoidAsync("initMap").ConfigureAwait(false);
                }
            }
            catch (HttpRequestException ex)
            {
                // A 204 NoContent reply means there is no data, so no error toast is shown for it.
                if (ex.StatusCode != HttpStatusCode.NoContent)
                {
                    HandleException.HttpRequestException(ex, ToastService);
                }
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Runs even on failure, so the spinner never stays on screen after an error.
                ShowSpinner = false;
            }
        }

        /// <summary>
        /// Calls the script only when at least one location exists; a null result or null list
        /// skips the call.
        /// </summary>
        private async Task DisplayBusLocationsAsync()
        {
            // Check if there are bus locations
            if (BusTracking?.Locations?.Any() == true)
            {
                // Display bus locations
                await JsRuntime.InvokeVoidAsync("showBusLocations", BusTracking).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Called by the dropdown. If polling is already running, the running loop picks up the new
        /// RouteId on its next pass.
        /// </summary>
        private async Task OnRouteChangedAsync(int routeId)
        {
            RouteId = routeId;

            // Get bus tracking details
            await GetBusTrackingAsync(_cancellationTokenSource.Token).ConfigureAwait(false);
        }

        /// <summary>
        /// Each pass refetches for the current RouteId. If an inner call fails with an HTTP error,
        /// its catch handles it and leaves _isTracking true, so the outer loop retries five seconds
        /// later.
        /// </summary>
        private async Task GetBusTrackingAsync(CancellationToken cancellationToken)
        {
            try
            {
                BusTracking = await BusTrackerService.GetBusTrackingDetailsAsync(RouteId).ConfigureAwait(false);

                // A null result clears the flag, so a running loop exits after this pass.
                if (BusTracking is null)
                {
                    _isTracking = false;
                    ToastService.ShowError("No bus is moved yet through this route. So, no tracking available.");
                }
                else
                {
                    // Renders the route and driver details before the locations are sent to the
                    // map.
                    await InvokeAsync(StateHasChanged).ConfigureAwait(false);

                    // Check if bus is moving or not
                    if (BusTracking.IsTracking)
                    {
                        _isTracking = true;

                        await DisplayBusLocationsAsync().ConfigureAwait(false);

                        // Each pass calls this method again, and that call sets _isTracking from
                        // the fresh result. A stopped bus or a null result ends this loop, and
                        // disposal ends it through the flag or the token. Only the first call runs the
                        // loop, so a route change or refresh while polling does not start a second one.
                        if (!_isPolling)
                        {
                        _isPolling = true;
                        try
                        {
                        // Example: bus moving at the first call, loop starts; five seconds later
                        // an inner call gets IsTracking false and clears the flag; the while test
                        // fails and _isPolling resets.
                        while (_isTracking && !cancellationToken.IsCancellationRequested)
                        {
                            // Passing the token lets disposal cut the five-second wait short. The
                            // cancelled wait then throws instead of reaching the check below.
                            await Task.Delay(TimeSpan.FromSeconds(5), cancellationToken).ConfigureAwait(false);

                            if (cancellationToken.IsCancellationRequested)
                                break;

                            // Get bus tracking details
                            await GetBusTrackingAsync(cancellationToken).ConfigureAwait(false);
                        }
                        }
                        finally
                        {
                            // Reset in finally so a later fetch can start polling again even after
                            // an exception.
                            _isPolling = false;
                        }
                        }
                    }
                    else
                    {
                        // A stopped bus shows its details with the "not moving" note, but no loop
                        // runs.
                        _isTracking = false;
                    }
                }
            }
            catch (HttpRequestException ex)
            {
                if (ex.StatusCode != HttpStatusCode.NoContent)
                {
                    HandleException.HttpRequestException(ex, ToastService);
                }
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
                // Disposal cut the wait short, so there is nothing to report.
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Clearing the flag and cancelling the token together stop the loop, whether it is waiting
        /// or between passes.
        /// </summary>
        public ValueTask DisposeAsync()
        {
            _isTracking = false;
            _cancellationTokenSource?.CancelAsync();
            _cancellationTokenSource?.Dispose();

            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// The sequence numbers are fixed constants, one per call, which Blazor uses to match
        /// elements between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "card");

            // Three states: the spinner while loading, a message for a student without a route, or
            // the header with controls and details.
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(3);
                builder.CloseComponent();
            }
            else if (StudentId > 0 && RouteId <= 0)
            {
                builder.AddMarkupContent(4, "<div class=\"card-body\"><p class=\"text-danger py-2\">This student is not assigned to any bus route. Please contact the school administrator for more information.</p></div>");
            }
            else
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "card-header p-1");
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "d-flex gap-2 justify-content-md-center flex-column");
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "d-flex gap-2 flex-grow-1 align-items-md-center");

                // Route selection is only shown when no student is given
                if (StudentId <= 0)
                {
                    builder.OpenElement(11, "div");
                    builder.AddAttribute(12, "class", "flex-grow-1");
                    builder.OpenComponent<ScomsDropdownList<int, DtoForBusRoute>>(13);
                    builder.AddComponentParameter(14, "Label", "Routes");
                    builder.AddComponentParameter(15, "FloatingLabel", true);
                    builder.AddComponentParameter(16, "EnableFilter", true);
                    builder.AddComponentParameter(17, "GetItemValue", new Func<DtoForBusRoute, int>(route => route.RouteId));
                    builder.AddComponentParameter(18, "GetItemText", new Func<DtoForBusRoute, string>(route => $"{route.RouteName} ({route.DriverName} - {route.OfficeName})"));
                    builder.AddComponentParameter(19, "SelectedValue", RouteId);
                    builder.AddComponentParameter(20, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnRouteChangedAsync));
                    builder.AddComponentParameter(21, "Placeholder", "Routes");
                    builder.AddComponentParameter(22, "DataSource", (IEnumerable<DtoForBusRoute>)BusRoutes);
                    builder.CloseComponent();
                    builder.CloseElement();
                }

                builder.OpenElement(23, "div");
                builder.OpenComponent<ScomsButton>(24);
                builder.AddComponentParameter(25, "Title", "Refresh Map");
                // Refresh fetches for the current RouteId; if polling is already running, it does
                // not start a second loop.
                builder.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GetBusTrackingAsync(_cancellationTokenSource.Token)));
                // The button's content is only a refresh icon.
                builder.AddComponentParameter(27, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(28, "<i class=\"fas fa-refresh\"></i>")));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();

                // Details appear only after a fetch returns data; a null result leaves the header
                // without them.
                if (BusTracking is not null)
                {
                    builder.OpenElement(29, "div");

                    builder.OpenElement(30, "p");
                    builder.AddMarkupContent(31, "<strong>Route: </strong>");
                    builder.AddContent(32, BusTracking.RouteName);
                    builder.CloseElement();

                    // Markup whitespace between the two paragraphs.
                    builder.AddMarkupContent(33, "\n                                ");

                    builder.OpenElement(34, "p");
                    builder.AddMarkupContent(35, "<strong>Driver: </strong>");
                    builder.AddContent(36, BusTracking.StaffName);
                    builder.AddContent(37, " (");
                    builder.AddContent(38, BusTracking.MobileNo);
                    builder.AddContent(39, ")");
                    builder.CloseElement();

                    if (!BusTracking.IsTracking)
                    {
                        builder.AddMarkupContent(40, "<p class=\"text-danger\">Bus is not moving at the moment.</p>");
                    }

                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();
            }

            // The map container is outside the branches, so the "map" element exists in every
            // state for the map script.
            builder.OpenElement(41, "div");
            // Example: StudentId 7 with RouteId 0 gives "d-none", which hides the map; every other
            // case gives "d-block".
            builder.AddAttribute(42, "class", "card-body position-relative p-1 " + (StudentId > 0 && RouteId <= 0 ? "d-none" : "d-block"));
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "id", "map");
            builder.AddAttribute(45, "style", $"height: {MapHeight}; width: 100%; position: relative!important;");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
