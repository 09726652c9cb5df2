/*
 * Keeps the list of alerts that subscribed components display, raising OnChange when alerts are
 * added, cleared or expire. Each added alert is removed by itself about five seconds after it was
 * added.
 */
using CYRODEX.UI.Components.Components.Alert;
using CYRODEX.UI.Components.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CYRODEX.UI.Components.Services
{
    public class AlertStateHandler
    {
        private List<Alert> _alerts = new List<Alert>();

        public List<Alert> Alerts
        { private set { _alerts = value; NotifyStateChanged(); } get { return _alerts; } }

        public event Action? OnChange;

        private void NotifyStateChanged() => OnChange?.Invoke();

        /// <summary>
        /// Removes without raising OnChange; StartAutoCollapse notifies right after calling it.
        /// </summary>
        public void CollapseAlert(Alert alert) => _alerts.Remove(alert);

        public void AddAlert(Alert alert)
        {
            _alerts.Add(alert);
            NotifyStateChanged();
            // Not awaited, so AddAlert returns at once and the removal runs after the delay.
            StartAutoCollapse(alert);
        }

        private async Task StartAutoCollapse(Alert alert)
        {
            await Task.Delay(5000);  // 5 seconds
            CollapseAlert(alert);
            NotifyStateChanged();
        }

        public void ClearErrors()
        {
            _alerts.Clear();
            NotifyStateChanged();
        }
    }
}
