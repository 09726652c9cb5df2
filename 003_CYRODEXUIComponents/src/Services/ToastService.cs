/*
 * Shows user notifications in one of two ways: by calling browser JavaScript functions through
 * IJSRuntime, or, by default for warnings and errors, by adding an Alert to the shared
 * AlertStateHandler. The JavaScript calls run on a background task that is never awaited, so every
 * Show method returns at once and a failed call doesn't reach the caller. A missing timeout
 * becomes 5000 ms before it is passed to the script.
 */
using Microsoft.JSInterop;
using CYRODEX.UI.Components.Components.Alert;
using CYRODEX.UI.Components.Enums;
using System;
using System.Threading.Tasks;

namespace CYRODEX.UI.Components.Services
{
    public class ToastService: Interface.IToastService
    {
        private readonly AlertStateHandler _alert;
        private readonly IJSRuntime _jsRuntime;

        public ToastService(AlertStateHandler alertStateHandler,IJSRuntime jsRuntime)
        {
            _alert = alertStateHandler;
            _jsRuntime = jsRuntime;
        }

        public void ShowSuccess(string title, int ?timeout = null)
        {
            // A null timeout becomes 5000, so ShowSuccess("Saved") calls showSuccess with "Saved"
            // and 5000.
            Task.Run(async () => await _jsRuntime.InvokeVoidAsync("showSuccess", title, timeout ?? 5000).ConfigureAwait(false));
        }

        public void ShowWarning(string title, bool useAlertContainer = true, int? timeout = null)
        {
            // On the alert route the timeout is ignored; the alert leaves after
            // AlertStateHandler's fixed five-second delay.
            if (useAlertContainer)
            {
                _alert.AddAlert(new Alert
                {
                    Message = title,
                    AlertType = AlertType.Warning,
                    DateTime = DateTime.Now
                });
            }
            else
            {
                Task.Run(async () => await _jsRuntime.InvokeVoidAsync("showWarning", title, timeout ?? 5000).ConfigureAwait(false));
            }
        }

        public void ShowError(string title, bool useAlertContainer = true, int? timeout = null)
        {
            // Same routing as ShowWarning, but the alert is marked as an error.
            if (useAlertContainer)
            {
                _alert.AddAlert(new Alert
                {
                    Message = title,
                    AlertType = AlertType.Error,
                    DateTime = DateTime.Now,
                });
            }
            else
            {
                Task.Run(async () => await _jsRuntime.InvokeVoidAsync("showError", title, timeout ?? 5000).ConfigureAwait(false));
            }
        }
        /// <summary>
        /// Unlike warnings and errors, info messages have no alert-container route and always go
        /// through JavaScript.
        /// </summary>
        public void ShowInfo(string title, int? timeout = null)
        {
            Task.Run(async () => await _jsRuntime.InvokeVoidAsync("showInfo", title, timeout ?? 5000).ConfigureAwait(false));
        }
    }
}
