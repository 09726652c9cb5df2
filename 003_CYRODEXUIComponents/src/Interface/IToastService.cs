namespace CYRODEX.UI.Components.Interface
{
    /// <summary>
    /// Defines a contract for a toast service that provides various toast notifications for different scenarios.
    /// </summary>
    public interface IToastService
    {
        /// <summary>
        /// Shows a success toast notification with the provided title and optional timeout.
        /// </summary>
        /// <param name="title">The title of the success toast notification.</param>
        /// <param name="timeout">Optional. The duration in milliseconds for which the toast notification will be displayed.</param>
        void ShowSuccess(string title, int? timeout = default);

        /// <summary>
        /// Shows a warning toast notification with the provided title and optional timeout.
        /// </summary>
        /// <param name="title">The title of the warning toast notification.</param>
        /// <param name="useAlertContainer">
        /// Whether the warning toast notification should be displayed in an alert container.
        /// If set to <c>true</c>, the notification will be displayed as an alert component; otherwise, it will be displayed as a regular toast notification.
        /// </param>
        /// <param name="timeout">Optional. The duration in milliseconds for which the toast notification will be displayed.</param>
        void ShowWarning(string title, bool useAlertContainer = true, int? timeout = default);

        /// <summary>
        /// Shows an error toast notification with the provided message.
        /// </summary>
        /// <param name="title">The message for the error toast notification.</param>
        /// <param name="useAlertContainer">
        /// Whether the error toast notification should be displayed in an alert container.
        /// If set to <c>true</c>, the notification will be displayed as an alert component; otherwise, it will be displayed as a regular toast notification.
        /// </param>
        /// <param name="timeout">Optional. The duration in milliseconds for which the toast notification will be displayed.</param>
        void ShowError(string title, bool useAlertContainer = true, int? timeout = default);

        /// <summary>
        /// Shows an information toast notification with the provided title and optional timeout.
        /// </summary>
        /// <param name="title">The title of the information toast notification.</param>
        /// <param name="timeout">Optional. The duration in milliseconds for which the toast notification will be displayed.</param>
        void ShowInfo(string title, int? timeout = default);

    }
}
