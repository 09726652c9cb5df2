/*
 * Shows a preview panel whose content is driven by the injected previewer service. Initialization
 * asks JavaScript whether the device is mobile and then subscribes to the service's state-changed
 * event. Each event copies its title, source, image flag and close callback into the component.
 * Closing the panel hides it and runs the stored callback.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Allevik.Scoms.Shared.Interface;

namespace Allevik.Scoms.Shared.Components.SourcePreviewer;

public partial class SourcePreviewer : ComponentBase
{
    [Inject] public IJSRuntime JsRuntime { get; set; } = null!;
    [Inject] public IPreviewer PreviewerService { get; set; } = null!;
    string? Source { get; set; }
    string? Title { get; set; }
    bool ShowPreviewer { get; set; }
    public string? FileName { get; set; }
    IPreviewer.OnCloseCallback? OnCloseCallback { get; set; } = null!;
    bool IsMobile { get; set; }
    bool IsImage { get; set; }

    protected override async Task OnInitializedAsync()
    {
        IsMobile = await JsRuntime.InvokeAsync<bool>("isMobileDevice").ConfigureAwait(false);
        PreviewerService.OnPreviewerStateChanged += HandlePreviewerStateChanged;
    }

    private void HandlePreviewerStateChanged(bool show, string source, string title, IPreviewer.OnCloseCallback onCloseCallback, bool isImage)
    {
        // On a mobile device the event never turns the panel on, but the content fields below are
        // still updated.
        if (IsMobile == false)
        {
            ShowPreviewer = show;
        }

        Title = title;
        Source = source;
        IsImage = isImage;
        OnCloseCallback = onCloseCallback;
        // The event may be raised outside the renderer's synchronization context, so the re-render
        // is dispatched through InvokeAsync.
        InvokeAsync(StateHasChanged);
    }

    private void ClosePreviewer()
    {
        ShowPreviewer = false;
        OnCloseCallback?.Invoke();
        InvokeAsync(StateHasChanged);
    }
}
