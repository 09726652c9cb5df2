namespace Allevik.Scoms.Shared.Interface;

/// <summary>
/// ShowWarning and ShowError default to the alert container, where the timeout is not used.
/// ShowSuccess and ShowInfo always use the JS toast, with 5000 ms when the timeout is null.
/// </summary>
public interface IToastService
{
    /// <summary>
    /// Shows a success toast notification with the specified title and optional timeout.
    /// </summary>
    /// <param name="title">The title of the toast notification.</param>
    /// <param name="timeout">The optional timeout in milliseconds before the toast notification is automatically dismissed.</param>
    void ShowSuccess(string title, int? timeout = null);

    /// <summary>
    /// Shows a warning toast notification with the specified title and optional timeout.
    /// </summary>
    /// <param name="title">The title of the toast notification.</param>
    /// <param name="timeout">The optional timeout in milliseconds before the toast notification is automatically dismissed.</param>
    void ShowWarning(string title, bool useAlertContainer = true, int? timeout = null);

    /// <summary>
    /// Shows an error toast notification with the specified title and optional timeout.
    /// </summary>
    /// <param name="title">The title of the toast notification.</param>
    /// <param name="timeout">The optional timeout in milliseconds before the toast notification is automatically dismissed.</param>
    void ShowError(string title, bool useAlertContainer = true, int? timeout = null);

    /// <summary>
    /// Shows an information toast notification with the specified title and optional timeout.
    /// </summary>
    /// <param name="title">The title of the toast notification.</param>
    /// <param name="timeout">The optional timeout in milliseconds before the toast notification is automatically dismissed.</param>
    void ShowInfo(string title, int? timeout = null);
}
