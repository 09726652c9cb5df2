using Microsoft.JSInterop;

namespace Allevik.Scoms.Shared.Services;

/// <summary>
/// Keyboard shortcuts such as "Ctrl+/" or "Ctrl+F12". The page's registerShortcuts script listens
/// for key presses and reports each combination, written the same way, to OnShortcutPressedAsync.
/// </summary>
public class ShortcutService(IJSRuntime jsRuntime) : IAsyncDisposable
{
    private readonly Dictionary<string, Func<Task>> shortcuts = new(StringComparer.OrdinalIgnoreCase);
    private DotNetObjectReference<ShortcutService>? reference;

    /// <summary>
    /// Registering the same keys again replaces the earlier action.
    /// </summary>
    public void RegisterShortcut(string keys, Func<Task> action)
    {
        shortcuts[keys] = action;
        if (reference is not null) return;
        reference = DotNetObjectReference.Create(this);
        _ = jsRuntime.InvokeVoidAsync("registerShortcuts", reference).AsTask();
    }

    [JSInvokable]
    public async Task OnShortcutPressedAsync(string keys)
    {
        if (shortcuts.TryGetValue(keys, out var action))
        {
            await action().ConfigureAwait(false);
        }
    }

    public async ValueTask DisposeAsync()
    {
        shortcuts.Clear();
        if (reference is null) return;
        await jsRuntime.InvokeVoidAsync("unregisterShortcuts").ConfigureAwait(false);
        reference.Dispose();
        reference = null;
    }
}
