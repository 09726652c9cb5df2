/*
 * Shows a draggable dialog holding an iframe whose source and header come from an IPreviewer
 * service event rather than from parameters. On initialization it asks the browser whether the
 * device is mobile, then subscribes to the service. Each event copies the supplied values into
 * private state and re-renders. Closing the dialog hides it and then runs the close callback
 * carried by the last event.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using CYRODEX.UI.Components.Components.Dialog;
using CYRODEX.UI.Components.Interface;

namespace CYRODEX.UI.Components.Components.SourcePreviewer
{
    /// <summary>
    /// Represents a source code previewer component that can be used to display source code.
    /// </summary>
    public class CYRODEXSourcePreviewer : ComponentBase
    {
        [Inject] public IJSRuntime JsRuntime { get; set; }
        [Inject] public IPreviewer PreviewerService { get; set; }

        string Source { get; set; }

        string Title { get; set; }

        string ThemeColor { get; set; }
        
        bool ShowHeaderIcon { get; set; }

        string HeaderIconUrl { get; set; }

        bool ShowPreviewer { get; set; }

        public string FileName { get; set; }

        IPreviewer.OnCloseCallback OnCloseCallback { get; set; }

        bool IsMobile { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // The mobile check is awaited before subscribing, so events raised before it completes
            // are not received. On mobile devices the handler never sets ShowPreviewer, so the
            // dialog stays closed, its default, while the other fields still update.
            IsMobile = await JsRuntime.InvokeAsync<bool>("isMobileDevice").ConfigureAwait(false);
            // Suscribir al servicio
            PreviewerService.OnPreviewerStateChanged += HandlePreviewerStateChanged;
        }

        private void HandlePreviewerStateChanged(bool show, string source, string title, string themeColor,
            bool showHeaderIcon, string headerIconUrl, IPreviewer.OnCloseCallback onCloseCallback)
        {
            // Actualizar el estado del componente
            if (!IsMobile)
            {
                ShowPreviewer = show;
            }

            Title = title;
            Source = source;
            ThemeColor = themeColor;
            ShowHeaderIcon = showHeaderIcon;
            HeaderIconUrl = headerIconUrl;
            OnCloseCallback = onCloseCallback;
            // The event can be raised outside the renderer's synchronization context, so the
            // re-render goes through InvokeAsync instead of calling StateHasChanged directly.
            InvokeAsync(StateHasChanged);
        }

        private void ClosePreviewer()
        {
            ShowPreviewer = false;
            // The flag is cleared before the callback runs, so the callback sees the previewer
            // already closed; a null callback is skipped.
            OnCloseCallback?.Invoke();
            InvokeAsync(StateHasChanged);
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<CYRODEXDialog>(0);
            __builder.AddComponentParameter(1, "ShowDialog", ShowPreviewer);
            __builder.AddComponentParameter(2, "ShowFooter", false);
            // The bool the dialog passes is ignored, since ClosePreviewer takes no parameters.
            __builder.AddComponentParameter(3, "OnClose", EventCallback.Factory.Create<bool>(this, ClosePreviewer));
            __builder.AddComponentParameter(4, "ShowHeaderIcon", ShowHeaderIcon);
            __builder.AddComponentParameter(5, "HeaderIconUrl", HeaderIconUrl);
            __builder.AddComponentParameter(6, "ThemeColor", ThemeColor);
            __builder.AddComponentParameter(7, "Draggable", true);
            __builder.AddComponentParameter(8, "Width", "800px");
            __builder.AddAttribute(9, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(10, Title)));
            __builder.AddAttribute(11, "ChildContent", (RenderFragment)(bodyBuilder =>
            {
                bodyBuilder.OpenElement(12, "iframe");
                bodyBuilder.AddAttribute(13, "class", "welnozo_iframe");
                // When Source is null, Blazor omits the src attribute and the iframe stays empty.
                bodyBuilder.AddAttribute(14, "src", Source);
                bodyBuilder.AddAttribute(15, "style", "width: 100%; height: 70vh; border: none; zoom: 100%");
                bodyBuilder.CloseElement();
            }));
            __builder.CloseComponent();
        }
    }
}
