using Microsoft.JSInterop;
using Allevik.Scoms.Shared.Components.Alert;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Interface;


namespace Allevik.Scoms.Shared.Services;


public class ToastService(AlertStateHandler alertStateHandler, IJSRuntime jsRuntime) : IToastService
{
    /// <summary>
    /// Shows a success toast notification with the specified title and optional timeout.
    /// </summary>
    /// <param name="title">The title of the toast notification.</param>
    /// <param name="timeout">The optional timeout in milliseconds before the toast notification is automatically dismissed.</param>
    public void ShowSuccess(string title, int? timeout = null)
    {
        // Fire and forget: the method returns before the toast shows, and a failing JS call is
        // never seen by the caller.
        _ = Task.Run(async () =>
        {
            // A null timeout becomes 5000 ms. The name must match a global JS function on the
            // page.
            await jsRuntime.InvokeVoidAsync("showSuccess", title, timeout ?? 5000)
                .ConfigureAwait(false);
        });
    }
    /// <summary>
    /// Shows a warning toast notification with the specified title and optional timeout.
    /// </summary>
    /// <param name="title">The title of the toast notification.</param>
    /// <param name="timeout">The optional timeout in milliseconds before the toast notification is automatically dismissed.</param>
    public void ShowWarning(string title, bool useAlertContainer = true, int? timeout = null)
    {
        // The default path goes through AlertStateHandler. There the timeout is not used, and the
        // alert closes after the handler's fixed five seconds.
        if (useAlertContainer)
        {
            alertStateHandler.AddAlert(new Components.Alert.Alert()
            {
                Message = title,
                AlertType = AlertType.Warning,
                DateTime = DateTime.Now
            });
            return;
        }

        // JS toast path is reached only when useAlertContainer is false.
        _ = Task.Run(async () =>
        {
            await jsRuntime.InvokeVoidAsync("showWarning", title, timeout ?? 5000)
                .ConfigureAwait(false);
        });
    }

    /// <summary>
    /// Shows an error toast notification with the specified title and optional timeout.
    /// </summary>
    /// <param name="title">The title of the toast notification.</param>
    /// <param name="timeout">The optional timeout in milliseconds before the toast notification is automatically dismissed.</param>
    public void ShowError(string title, bool useAlertContainer = true, int? timeout = null)
    {
        if (useAlertContainer)
        {
            alertStateHandler.AddAlert(new Components.Alert.Alert()
            {
                Message = title,
                AlertType = AlertType.Error,
                DateTime = DateTime.Now
            });

            return;
        }

        _ = Task.Run(async () =>
        {
            await jsRuntime.InvokeVoidAsync("showError", title, timeout ?? 5000)
                .ConfigureAwait(false);
        });
    }

    /// <summary>
    /// Shows an information toast notification with the specified title and optional timeout.
    /// </summary>
    /// <param name="title">The title of the toast notification.</param>
    /// <param name="timeout">The optional timeout in milliseconds before the toast notification is automatically dismissed.</param>
    public void ShowInfo(string title, int? timeout = null)
    {
        _ = Task.Run(async () =>
        {
            await jsRuntime.InvokeVoidAsync("showInfo", title, timeout ?? 5000)
                .ConfigureAwait(false);
        });
    }
}
