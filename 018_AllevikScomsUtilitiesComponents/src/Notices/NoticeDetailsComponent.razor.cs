/*
 * Shows one notice or one notification in a dialog. On start it fetches the notice by id only in
 * notice mode with a positive id, showing a spinner meanwhile. Any failure ends as an error toast
 * instead of propagating. Opening a PDF is left to the parent's callback.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.Notification;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Helper;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Utilities.Components.Notices;

/// <summary>
/// Dialog with one notice (loaded by NoticeId) or, when IsNotice is false, the given notification.
/// </summary>
public partial class NoticeDetailsComponent : ComponentBase
{
    [Inject] public INoticeService NoticeService { get; set; } = null!;
    [Inject] public IToastService ToastService { get; set; } = null!;

    [Parameter] public int NoticeId { get; set; }
    [Parameter] public bool IsNotice { get; set; } = true;
    [Parameter] public DtoForNotifications? Notification { get; set; }
    /// <summary>
    /// Read once when the component is created; it is null when no palette is configured.
    /// </summary>
    [Parameter] public string? ThemeColor { get; set; } = ScomsConfig.ColorPalette?.Primary;
    [Parameter] public Func<string, Task>? OnPdfExport { get; set; }
    [Parameter] public EventCallback<bool> OnClose { get; set; }

    private DtoForNotice? Notice { get; set; }
    private bool ShowSpinner { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // In notification mode, or with no id, nothing is fetched and Notice stays null.
        if (!IsNotice || NoticeId <= 0)
        {
            return;
        }

        try
        {
            ShowSpinner = true;
            Notice = await NoticeService.NoticeAsync(NoticeId).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            // HTTP failures go to the shared handler; anything else shows its raw message.
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // The spinner is cleared after success and after either failure.
            ShowSpinner = false;
        }
    }

    private async Task OpenPdfAsync(string url)
    {
        // Without a callback from the parent, asking for the PDF does nothing.
        if (OnPdfExport != null)
        {
            await OnPdfExport(url).ConfigureAwait(false);
        }
    }
}
