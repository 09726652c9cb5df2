/*
 * Loads a GPS overview and a list of over-speed logs from the bus tracker service when the
 * component initializes, running both requests at the same time. Each request has its own busy
 * flag and clears it in a finally block, whether the call succeeds or fails. Failures are shown
 * through the toast service: HTTP errors go to a shared helper, and other errors show their
 * message.
 */
namespace Allevik.Scoms.Utilities.Components.GPS
{
    using System.Net.Http;

    using global::Microsoft.AspNetCore.Components;

    using global::CYRODEX.Client.Interface.Auth;
    using global::CYRODEX.Shared.GPS;
    using CYRODEX.UI.Components.Interface;
    using Allevik.Scoms.Shared.Components.Grid;
    using Allevik.Scoms.Shared.Helper;
    using Allevik.Scoms.Shared.Interface.BusTracker;

    public partial class GpsOverviewComponent : ComponentBase
    {
        [Inject]
        public IBusTrackerService BusTrackerService { get; set; }

        [Inject]
        public IToastService ToastService { get; set; }

        [Parameter]
        public Guid SubMenuId { get; set; }

        [Parameter]
        public string ApplicationUrl { get; set; }

        [Parameter]
        public string MenuUrl { get; set; }

        public bool ShowSpinner { get; set; }

        public bool ShowLogsSpinner { get; set; }
        public GpsOverviewDto GpsOverview { get; set; }

        public IEnumerable<OverSpeedLogDto> OverSpeedLogs { get; set; }

        public ScomsGridView<OverSpeedLogDto> OverSpeedLogsGridView { get; set; }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Set before either task starts so the spinner shows at once. LoadOverviewAsync
                // clears it when the overview call ends, even if the log call is still running.
                this.ShowSpinner = true;
                var tasks = new List<Task>
                {
                    this.LoadOverviewAsync(),
                    this.RefreshOverSpeedLogsAsync()
                };
                // Both loaders catch their own exceptions, so WhenAll normally completes without
                // throwing. The catches below handle anything that escapes them.
                await Task.WhenAll(tasks).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, this.ToastService);
            }
            catch (Exception ex)
            {
                this.ToastService.ShowError(ex.Message);
            }
        }

        private async Task LoadOverviewAsync()
        {
            try
            {
                this.ShowSpinner = true;
                this.GpsOverview = await this.BusTrackerService.GetGpsOverviewAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, this.ToastService);
            }
            catch (Exception ex)
            {
                this.ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Cleared in finally so a failed request does not leave the spinner on. After an
                // error, GpsOverview keeps its previous value, which is null on the first load.
                this.ShowSpinner = false;
            }
        }
        private async Task RefreshOverSpeedLogsAsync()
        {
            try
            {
                this.ShowLogsSpinner = true;
                this.OverSpeedLogs = await this.BusTrackerService.GetOverSpeedLogAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, this.ToastService);
            }
            catch (Exception ex)
            {
                this.ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Cleared in finally for the same reason. OverSpeedLogs keeps its previous value
                // if the request fails.
                this.ShowLogsSpinner = false;
            }
        }
    }
}
