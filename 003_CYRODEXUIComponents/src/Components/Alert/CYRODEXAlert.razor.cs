/*
 * Shows a styled alert whose visibility is held in _show. Each parameter update copies Enable into
 * _show, so a later update from the parent shows a hidden alert again when Enable is true. It is
 * hidden either by a timer started on the first render or by Close, and each path then asks for a
 * re-render.
 */
using Microsoft.AspNetCore.Components;

namespace CYRODEX.UI.Components.Components.Alert
{
    public partial class CYRODEXAlert
    {
        private bool _show;

        [Parameter] public string Message { get; set; }
        [Parameter] public string Title { get; set; }
        
        [Parameter] public string Icon { get; set; } = "fa fa-warning";
        [Parameter] public string BackgroundColor { get; set; } = "#f8d7da";
        [Parameter] public string TitleColor { get; set; } = "#721c24";
        [Parameter] public string MessageColor { get; set; } = "#721c24";
        [Parameter] public string IconColor { get; set; } = "#721c24";
        [Parameter] public string Width { get; set; } = "100%";
        [Parameter] public string MaxWidth { get; set; } = "100%";
        [Parameter] public string MinWidth { get; set; } = "100%";
        [Parameter] public string MaxHeight { get; set; } = "100%";
        [Parameter] public string MinHeight { get; set; } = "100%";
        [Parameter] public string Height { get; set; } = "100%";
        [Parameter] public int CollapseTime { get; set; } = 5000;
        [Parameter] public string TitleFontSize { get; set; } = "1.2rem";
        [Parameter] public string MessageFontSize { get; set; } = "1rem";
        [Parameter] public bool Enable { get; set; } = true;

        protected override void OnParametersSet()
        {
            _show = Enable;
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Only the first render starts the timer. With the default CollapseTime of 5000, the
            // alert hides about five seconds after it first appears. An alert shown again by a
            // later parameter update is not timed again.
            if (firstRender && _show)
            {
                await Task.Delay(CollapseTime)
                    .ContinueWith(_ =>
                    {
                        _show = false;
                        // The continuation runs off the renderer's context, so InvokeAsync is
                        // needed to schedule the re-render there.
                        InvokeAsync(StateHasChanged);
                    }).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Hides the alert at once, without waiting for the timer.
        /// </summary>
        private void Close()
        {
            _show = false;
            InvokeAsync(StateHasChanged);
        }
    }
}
