/*
 * Shows live GPS positions of tracker devices on a JavaScript map and can switch one device to
 * history playback. Initialization centres the map on the office, then selects devices. Outside a
 * student profile it loads every device and selects all of them; for a student profile it selects
 * only the route's device. A background loop then polls the latest fix of each selected device
 * every five seconds. That loop shares one CancellationTokenSource with history loading, device
 * selection and disposal: loading history stops it, and cancelling history or checking a device
 * starts it again.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.GPS;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using CYRODEX.UI.Components.Services;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface.BusTracker;
using Allevik.Scoms.Shared.Interface.Map;

namespace Allevik.Scoms.Utilities.Components.GPS;

public partial class GpsTrackerComponent : ComponentBase, IAsyncDisposable
{
    [Inject] public IOfficeClient OfficeClient { get; set; }
    [Inject] public ILocalStorageService LocalStorageService { get; set; }
    [Inject] public MenuStateHandler MenuStateHandler { get; set; }
    [Inject] public IBusRouteClient BusRouteClient { get; set; }
    [Inject] public IMapInteropService MapInteropService { get; set; }
    [Inject] public IBusTrackerService BusTrackerService { get; set; }
    [Inject] public IGpsDeviceClient GpsDeviceClient { get; set; }
    [Inject] public IToastService ToastService { get; set; }
    
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; }
    [Parameter] public string MenuUrl { get; set; }
    [Parameter] public int RouteId { get; set; }
    [Parameter] public string MapHeight { get; set; } = "70vh";
    [Parameter] public bool ForStudentProfile { get; set; } = false;
    [Parameter] public StudentInfoDto PdfStudentInfo { get; set; }
    [Parameter] public int OfficeId { get; set; }
    
    private bool ShowSpinner { get; set; } = false;
    private bool ShowHistoryEntryPanel { get; set; } = false;
    private bool DisableHistoryEntryPrimaryBtn { get; set; } = false;
    private string HistoryEntryPrimaryBtnText { get; set; } = "Load History";
    /// <summary>
    /// FromTime and ToTime are UTC. Only their time of day is sent to the service, as HHmmss; the
    /// calendar days travel separately in FromDate and ToDate.
    /// </summary>
    private DateTime FromTime { get; set; } = DateTime.UtcNow;
    private DateTime ToTime { get; set; } = DateTime.UtcNow;
    private DtoForBusRoute BusRoute { get; set; }
    private List<GpsDataDto> HistoryPoints { get; set; } = [];
    private IEnumerable<GpsDeviceDto> GpsDevices { get; set; } = [];
    private List<string> SelectedGpsDeviceIds { get; set; } = [];
    /// <summary>
    /// Holds the running polling loop so DisposeAsync can await it. Each restart of the loop gets a
    /// new token source, because a cancelled one cannot be reused.
    /// </summary>
    private Task _fetchingTask;
    private CancellationTokenSource _fetchingCts = new();
    private DotNetObjectReference<GpsTrackerComponent> _componentReference;
    private GpsHistoryRequestDto GpsHistoryRequest { get; set; } = new();
    private HistoryPlaybackState HistoryState { get; set; } = HistoryPlaybackState.Idle;
    private readonly Dictionary<string, GpsDataDto> _lastPlottedPoints = new();
    
    public DtosForOrgnAuthResponse AuthResponse { get; set; }
    public double InitialLatitude { get; set; }
    public double InitialLongitude { get; set; }
    public int LastHour { get; set; } = 1;
    public string FollowDeviceId { get; set; } = null;
    /// <summary>
    /// Filled with the look-back choices 1 to 24 hours that LastHourChanged receives.
    /// </summary>
    public List<int> LastHours = [];
    public DtoForOfficeDetail OfficeDetail { get; set; }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo");
            // A non-positive OfficeId means the office details cached in local storage under
            // "officeDetails" are used. Otherwise they are fetched by id through the office
            // client.
            OfficeDetail = OfficeId <= 0
                ? await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails")
                : await OfficeClient.GetOfficeDetailAsync((short)OfficeId);
            
            // An office stored at (0, 0) counts as having no position and falls back to the
            // configured default centre. A null OfficeDetail uses the same default centre.
            if (OfficeDetail == null || (OfficeDetail.Latitude == 0 && OfficeDetail.Longitude == 0))
            {
                InitialLatitude = ScomsConfig.DefaultLat;
                InitialLongitude = ScomsConfig.DefaultLng;
            }
            else
            {
                // OfficeDetail is non-null in this branch, so the casts read real coordinates.
                InitialLatitude = (double)OfficeDetail?.Latitude;
                InitialLongitude = (double)OfficeDetail?.Longitude;
            }
    
            // Filled before the early return below, so the hour choices exist even when a student
            // profile has no route.
            for (var i = 1; i <= 24; i++)
            {
                LastHours.Add(i);
            }
    
            // A student profile without a route stops here. No map is created and no polling
            // starts.
            if(ForStudentProfile && RouteId <= 0)
            {
                return;
            }

            if (!ForStudentProfile)
            {
                MenuStateHandler.CollapseMenu();
                await LoadDevicesAsync();
                // Every loaded device starts selected, so all of them are polled and drawn.
                SelectedGpsDeviceIds = GpsDevices.Select(x => x.DeviceId).ToList();
            }
            else
            {
                BusRoute = await BusRouteClient.GetBusRouteAsync((short)RouteId);
                if (BusRoute != null && !string.IsNullOrWhiteSpace(BusRoute.GpsDeviceId))
                {
                    SelectedGpsDeviceIds = [BusRoute.GpsDeviceId];
                }
            }

            await Task.Delay(1000);
            _componentReference = DotNetObjectReference.Create(this);
            // The map is created on the element with id "map" at zoom 15. It receives the .NET
            // reference that JavaScript later uses to call OnHistoryPlaybackEndedAsync.
            await MapInteropService.InitializeMapAsync(_componentReference, "map", InitialLatitude,
                InitialLongitude, 15);

            // With nothing selected, polling never starts and the map just shows the initial
            // centre.
            if (SelectedGpsDeviceIds.Count <= 0)
            {
                ToastService.ShowInfo("No GPS devices found.");
                return;
            }
    
            // Not awaited: the loop runs in the background for the life of the component.
            _fetchingTask = StartFetchingAsync(_fetchingCts.Token);
            if (ForStudentProfile)
            {
                // A selected id in student mode can only have come from BusRoute, so BusRoute is
                // non-null here.
                await MapInteropService.FollowDeviceAsync(BusRoute.GpsDeviceId);
            }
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
        }
    }

    private async Task StartFetchingAsync(CancellationToken token)
    {
        try
        {
            // With no devices selected, the loop checks again every second. Otherwise it makes one
            // request per round and then waits five seconds.
            while (!token.IsCancellationRequested)
            {
                if (SelectedGpsDeviceIds.Count == 0)
                {
                    await Task.Delay(1000, token);
                    continue;
                }

                Dictionary<string, IEnumerable<GpsDataDto>>? data = null;
                try
                {
                    // ToList sends a copy of the selection, so checkbox changes during the request
                    // do not alter the list being sent. Count = 1 asks for one fix per device.
                    data = await BusTrackerService.GetRealTimeGpsDataAsync(new RealTimeGpsRequest
                    {
                        DeviceIds = SelectedGpsDeviceIds.ToList(),
                        Count = 1
                    });
                }
                catch (HttpRequestException ex)
                {
                    // A failed request is reported, but the loop keeps running; data stays null
                    // and the round is retried after the normal wait.
                    HandleException.HttpRequestException(ex, ToastService);
                }

                // A null reply or a failed request means no data this round; wait the normal 5 s
                // poll interval and try again.
                if (data is null)
                {
                    await Task.Delay(5000, token);
                    continue;
                }

                foreach (var (deviceId, gpsData) in data)
                {
                    // The marker label comes from the route in student mode and otherwise from the
                    // device list. It may be null if the device is not found.
                    var vehicleNo = ForStudentProfile
                        ? BusRoute?.LicenceNo
                        : GpsDevices.FirstOrDefault(x => x.DeviceId == deviceId)?.LicenceNo;

                    var points = gpsData.OrderByDescending(x => x.Date).ToList();

                    // Each device's points are drawn in their own task, so the 2.5 s steps between
                    // points never delay other devices or the next poll. The same token stops
                    // pending delays.
                    _ = Task.Run(async () =>
                    {
                        for (var i = 0; i < points.Count; i++)
                        {
                            var point = points[i];
                            // Timestamp holds only a time of day. ParseExact puts it on today's
                            // date with Kind Unspecified, which ToLocalTime treats as UTC. For
                            // example, "083015" becomes 08:30:15 UTC, then shown in local time as
                            // "h:mm:ss tt".
                            var time = DateTime.ParseExact(point.Timestamp, "HHmmss", null);
                            var localTime = time.ToLocalTime().ToString("h:mm:ss tt");
                            // Speeds arrive in knots and are shown in km/h; a zero or negative
                            // speed is shown as "N/A".
                            var speed = point.Speed > 0 ? $"{UnitHelper.KnotToKmH(point.Speed)} km/h" : "N/A";
                            
                            // If the device or its MaxSpeedLimit is missing, the lifted comparison
                            // with null is false and no over-speed tag is added.
                            if (!ForStudentProfile && point.Speed > (double?)GpsDevices?.FirstOrDefault(x => x.DeviceId == deviceId)?.MaxSpeedLimit)
                            {
                                speed = $"{UnitHelper.KnotToKmH(point.Speed)} km/h (Over Speed)";
                            }
                            
                            await MapInteropService.UpdateMarkerAsync(deviceId, point.Latitude, point.Longitude, vehicleNo, localTime, speed);
                            // No pause after the last point, so a single-point reply is drawn at
                            // once.
                            if (i < points.Count - 1)
                            {
                                await Task.Delay(2500, token);
                            }
                        }
                    }, token);
                }

                await Task.Delay(5000, token);
            }
        }
        catch (OperationCanceledException) { }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
    }

    private async Task LoadHistoryAsync(bool status)
    {
        // A false status only closes the entry panel without loading anything.
        if (!status)
        {
            ShowHistoryEntryPanel = false;
            return;
        }
        
        try
        {
            DisableHistoryEntryPrimaryBtn = true;
            HistoryEntryPrimaryBtnText = "Loading...";
            // Example: a one-hour window opened at 00:30 UTC gives FromDate of the previous day
            // with FromTime "233000", and ToDate of today with ToTime "003000".
            GpsHistoryRequest.FromTime = FromTime.ToString("HHmmss");
            GpsHistoryRequest.ToTime = ToTime.ToString("HHmmss");
            
            var data = await BusTrackerService.GetGpsDataHistoryAsync(GpsHistoryRequest);
            HistoryPoints = data.OrderBy(x => x.Date).ToList();
            // History speeds are converted to km/h in place before plotting, unlike live points,
            // which keep knots and convert only for display.
            HistoryPoints.ForEach(x => x.Speed = UnitHelper.KnotToKmH(x.Speed));
            if (HistoryPoints.Count > 0)
            {
                // Live polling is stopped only when there are points to play, so live updates do
                // not move markers during playback. CancelHistoryAsync starts polling again.
                if (_fetchingCts is not null)
                {
                    await _fetchingCts.CancelAsync();
                }
                
                var vehicleNo = ForStudentProfile ? BusRoute?.LicenceNo : GpsDevices.FirstOrDefault(x => x.DeviceId == GpsHistoryRequest.DeviceId)?.LicenceNo;
                await MapInteropService.PlotHistoryAsync(GpsHistoryRequest.DeviceId, vehicleNo, HistoryPoints);
            }
            else
            {
                ToastService.ShowInfo("No data found for the selected range.");
            }
            // The panel closes both after a plot and after an empty result, but stays open when
            // the request throws.
            ShowHistoryEntryPanel = false;
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError("Failed to load history: " + ex.Message);
        }
        finally
        {
            DisableHistoryEntryPrimaryBtn = false;
            HistoryEntryPrimaryBtnText = "Load History";
        }
    }

    private async Task CancelHistoryAsync()
    {
        // Clears the history device and points, then starts a new polling loop on a fresh token
        // source.
        GpsHistoryRequest.DeviceId = string.Empty;
        HistoryPoints.Clear();
        await MapInteropService.ClearHistoryAsync();

        if (_fetchingCts is not null)
        {
            _fetchingCts = new CancellationTokenSource();
            _fetchingTask = StartFetchingAsync(_fetchingCts.Token);
        }
    }

    private async Task PlayHistoryAsync()
    {
        // HistoryState only tracks playback for the UI; the map service does the actual animation.
        HistoryState = HistoryPlaybackState.Playing;
        await MapInteropService.PlayHistoryAsync();
    }
    
    private async Task PauseHistoryAsync()
    {
        HistoryState = HistoryPlaybackState.Paused;
        await MapInteropService.PauseHistoryAsync();
    }
    
    private async Task RestartHistoryAsync()
    {
        HistoryState = HistoryPlaybackState.Playing;
        await MapInteropService.RestartHistory();
    }

    private async Task LoadDevicesAsync()
    {
        try
        {
            ShowSpinner = true;
            // If this fails, GpsDevices stays empty, so initialization selects nothing and reports
            // that no devices were found.
            GpsDevices = await GpsDeviceClient.GetGpsDevicesAsync();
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
        }
    }

    /// <summary>
    /// Checking a device adds it only once. Its marker is placed at the initial map centre until
    /// the next poll moves it.
    /// </summary>
    private async Task SelectedGpsDevicesChangedAsync(bool isChecked, string deviceId)
    {
        if (isChecked)
        {
            if (!SelectedGpsDeviceIds.Contains(deviceId))
            {
                SelectedGpsDeviceIds.Add(deviceId);
                var vehicleNo = ForStudentProfile ? BusRoute?.LicenceNo : GpsDevices.FirstOrDefault(x => x.DeviceId == deviceId)?.LicenceNo;
                await MapInteropService.UpdateMarkerAsync(deviceId, InitialLatitude, InitialLongitude, vehicleNo);
            }
            
            // Polling restarts when no loop exists, the loop has ended, or its token was
            // cancelled, for example after every device was unchecked or history was loaded.
            if (_fetchingTask is null || _fetchingTask.IsCompleted || _fetchingCts.IsCancellationRequested)
            {
                _fetchingCts = new CancellationTokenSource();
                _fetchingTask = StartFetchingAsync(_fetchingCts.Token);
            }
        }
        else
        {
            SelectedGpsDeviceIds.Remove(deviceId);
            await MapInteropService.RemoveMarkerAsync(deviceId);
            
            // Unchecking the last device stops polling instead of leaving the loop idling.
            if (SelectedGpsDeviceIds.Count == 0 && _fetchingCts is not null)
            {
                await _fetchingCts.CancelAsync();
            }
        }
    }

    private async Task FollowDeviceAsync(string deviceId)
    {
        FollowDeviceId = deviceId;
        await MapInteropService.FollowDeviceAsync(deviceId);
    }

    /// <summary>
    /// Cancels the loop, then awaits it so it has stopped before its token source is disposed. The
    /// map is disposed before the .NET reference it was given is released.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        if (_fetchingCts is not null)
        {
            await _fetchingCts.CancelAsync();
            try
            {
                if (_fetchingTask is not null)
                    await _fetchingTask;
            }
            catch (OperationCanceledException)
            {
                // ignored
            }

            _fetchingCts.Dispose();
        }

        await MapInteropService.DisposeMapAsync();
        _componentReference?.Dispose();
    }

    /// <summary>
    /// Opens the entry panel for the given device with a default window of the last hour up to now.
    /// The request dates are taken from those UTC times.
    /// </summary>
    private void ShowHistoryPanel(string deviceId)
    {
        GpsHistoryRequest.DeviceId = deviceId;
        ShowHistoryEntryPanel = true;
        HistoryEntryPrimaryBtnText = "Load History";
        DisableHistoryEntryPrimaryBtn = false;
        LastHour = 1;
        FromTime = DateTime.UtcNow.AddHours(-LastHour);
        ToTime = DateTime.UtcNow;
        GpsHistoryRequest.FromDate = FromTime.Date;
        GpsHistoryRequest.ToDate = ToTime.Date;
    }
    
    /// <summary>
    /// Same as ShowHistoryPanel, but for the route's device; the id is null when there is no route.
    /// </summary>
    private void ShowHistoryPanelForStudent()
    {
        GpsHistoryRequest.DeviceId = BusRoute?.GpsDeviceId;
        ShowHistoryEntryPanel = true;
        HistoryEntryPrimaryBtnText = "Load History";
        DisableHistoryEntryPrimaryBtn = false;
        LastHour = 1;
        FromTime = DateTime.UtcNow.AddHours(-LastHour);
        ToTime = DateTime.UtcNow;
        GpsHistoryRequest.FromDate = FromTime.Date;
        GpsHistoryRequest.ToDate = ToTime.Date;
    }
    
    /// <summary>
    /// Called from JavaScript when playback finishes. InvokeAsync runs StateHasChanged on the
    /// component's dispatcher so the completed state is rendered.
    /// </summary>
    [JSInvokable]
    public async Task OnHistoryPlaybackEndedAsync()
    {
        HistoryState = HistoryPlaybackState.Completed;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Example: choosing 3 at 10:00 UTC gives FromTime 07:00 and ToTime 10:00, both on the same
    /// date, so FromDate equals ToDate.
    /// </summary>
    private void LastHourChanged(int lastHour)
    {
        LastHour = lastHour;
        var fromTime = DateTime.UtcNow.AddHours(-lastHour);
        var toTime = DateTime.UtcNow;
        FromTime = fromTime;
        ToTime = toTime;
        GpsHistoryRequest.FromDate = fromTime.Date;
        GpsHistoryRequest.ToDate = toTime.Date;
    }

    private async Task ClearFollowingAsync()
    {
        // Uses an empty string to clear the follow target; FollowDeviceId starts as null.
        FollowDeviceId = string.Empty; 
        await MapInteropService.ClearFollowDeviceAsync();
    }
}
