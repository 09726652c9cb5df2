using Allevik.Scoms.Shared.Components.Alert;

namespace Allevik.Scoms.Shared.Services
{
    /// <summary>
    /// Class AlertStateHandler.
    /// </summary>
    public class AlertStateHandler
    {
        /// <summary>
        /// The alerts
        /// </summary>
        private List<Allevik.Scoms.Shared.Components.Alert.Alert> _alerts = new List<Allevik.Scoms.Shared.Components.Alert.Alert>();

        /// <summary>
        /// Gets the alerts.
        /// </summary>
        /// <value>The alerts.</value>
        public List<Alert> Alerts
        {
            get => _alerts;
            private set
            {
                _alerts = value;
                NotifyStateChanged();
            }
        }

        /// <summary>
        /// Occurs when [on change].
        /// </summary>
        public event Action? OnChange;

        /// <summary>
        /// Notifies the state changed.
        /// </summary>
        private void NotifyStateChanged() => OnChange?.Invoke();

        /// <summary>
        /// Dismisses the alert.
        /// </summary>
        /// <param name="alert">The alert.</param>
        public void CollapseAlert(Alert alert)
        {
            // Removes by reference, so an alert that was already removed is left alone. This
            // raises no OnChange by itself; the close button re-renders through its own event
            // callback.
            _alerts.Remove(alert);
        }

        /// <summary>
        /// Adds the alert.
        /// </summary>
        /// <param name="alert">The alert.</param>
        public void AddAlert(Alert alert)
        {
            _alerts.Add(alert);
            NotifyStateChanged();
            // Not awaited, so AddAlert returns at once and the alert stays in the list for about
            // five seconds.
            StartAutoCollapse(alert);

        }
        /// <summary>
        /// Starts the automatic collapse.
        /// </summary>
        /// <param name="alert">The alert.</param>
        /// <returns>Task.</returns>
        private async Task StartAutoCollapse(Alert alert)
        {
            // Fixed 5000 ms life per alert. The notify after removal lets every subscribed
            // container re-render without it.
            await Task.Delay(5000);
            CollapseAlert(alert);
            NotifyStateChanged();
        }

        /// <summary>
        /// To clear errors.
        /// </summary>
        public void ClearErrors()
        {
            _alerts.Clear();
            NotifyStateChanged();
        }
    }
}
