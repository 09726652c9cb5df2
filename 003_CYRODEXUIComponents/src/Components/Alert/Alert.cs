/*
 * Holds one alert's message, its AlertType kind and a DateTime value.
 */
using CYRODEX.UI.Components.Enums;

namespace CYRODEX.UI.Components.Components.Alert
{
    public class Alert
    {
        public string Message { get; set; }
        public AlertType AlertType { get; set; }
        public DateTime DateTime { get; set; }

    }
}
