using Allevik.Scoms.Shared.Enums;


namespace Allevik.Scoms.Shared.Components.Alert
{
    /// <summary>
    /// Class Alert.
    /// </summary>
    public class Alert
    {
        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message { get; set; }
        /// <summary>
        /// Gets or sets the type of the alert.
        /// </summary>
        /// <value>The type of the alert.</value>
        public AlertType AlertType { get; set; }
        /// <summary>
        /// Gets or sets the date time.
        /// </summary>
        /// <value>The date time.</value>
        public DateTime DateTime { get; set; }
    }
}
