/*
 * Re-renders the alert container whenever the shared alert handler raises its change event,
 * subscribing on initialization and unsubscribing on disposal.
 */
using Microsoft.AspNetCore.Components;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Shared.Components.Alert;

public partial class AlertContainer : ComponentBase, IAsyncDisposable
{
    [Parameter] public string Id { get; set; } = Guid.NewGuid().ToString();

    [Inject] public AlertStateHandler AlertStateHandler { get; set; }

    private Action? _onChange;

    protected override void OnInitialized()
    {
        // InvokeAsync moves the re-render onto the renderer's context, because the event can fire
        // from a background continuation.
        _onChange = async () => await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        AlertStateHandler.OnChange += _onChange;
    }

    public ValueTask DisposeAsync()
    {
        AlertStateHandler.OnChange -= _onChange;

        return ValueTask.CompletedTask;
    }
}
