/*
 * A Blazor alert whose visibility comes from a private flag rather than directly from Enable. Each
 * parameter set copies Enable into the flag. After the first render, or after ShowAlertAsync, a
 * CollapseTime delay clears the flag and requests a re-render through the renderer's dispatcher.
 * Close hides the alert at once the same way.
 */
using Microsoft.AspNetCore.Components;

namespace Allevik.Scoms.Shared.Components.Alert
{
    public partial class ScomsAlertComponent
    {
        [Parameter] public string Icon { get; set; } = "fa fa-warning";
        [Parameter] public string Width { get; set; } = "100%";
        [Parameter] public string MaxWidth { get; set; } = "100%";
        [Parameter] public string MinWidth { get; set; } = "100%";
        [Parameter] public string MaxHeight { get; set; } = "100%";
        [Parameter] public string MinHeight { get; set; } = "auto";
        [Parameter] public string Height { get; set; } = "auto";
        [Parameter] public string Message { get; set; }
        /// <summary>
        /// Milliseconds passed to Task.Delay, so the default of 5000 hides the alert after five
        /// seconds.
        /// </summary>
        [Parameter] public int CollapseTime { get; set; } = 5000;
        [Parameter] public string Title { get; set; }
        [Parameter] public string TitleFontSize { get; set; } = "1.2rem";
        [Parameter] public string MessageFontSize { get; set; } = "1rem";
        [Parameter] public string BackgroundColor { get; set; } = "#f8d7da";
        [Parameter] public string TitleColor { get; set; } = "#721c24";
        [Parameter] public string MessageColor { get; set; } = "#721c24";
        [Parameter] public string IconColor { get; set; } = "#721c24";
        [Parameter] public bool Enable { get; set; } = true;

        /// <summary>
        /// Kept apart from Enable so the component can hide itself without writing to a parameter.
        /// </summary>
        private bool _show;

        protected override void OnParametersSet()
        {
            // Runs on every parent re-render, so a timed-out alert reappears whenever the parent
            // passes Enable as true again.
            _show = Enable;
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Close alert after collapse time
                if (_show)
                {
                    // With ConfigureAwait(false) the continuation may run off the render context,
                    // so the re-render is routed back through InvokeAsync.
                    await Task.Delay(CollapseTime).ContinueWith(_ =>
                    {
                        _show = false;
                        InvokeAsync(StateHasChanged);
                    }).ConfigureAwait(false);
                }

            }
        }

        private void Close()
        {
            _show = false;
            InvokeAsync(StateHasChanged);
        }

        public async Task ShowAlertAsync(string msg)
        {
            Enable = true;
            Message = msg;
            _show = true;
            InvokeAsync(StateHasChanged);

            // The returned task completes only once the alert has been hidden, CollapseTime
            // milliseconds after the call.
            await Task.Delay(CollapseTime).ContinueWith(_ =>
            {
                _show = false;
                InvokeAsync(StateHasChanged);
            }).ConfigureAwait(false);
        }
    }
}
