/*
 * Backs a Blazor button component whose parameters carry content, styling, tooltip, disabled and
 * size options. Clicks are forwarded to the bound OnClick callback, and the ButtonType enum is
 * turned into the HTML type string. Each instance also gets its own generated Id.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Components.Tooltip;

namespace Allevik.Scoms.Shared.Components.Button
{
    public partial class ScomsButton : ComponentBase
    {
        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        [Parameter]
        public string ButtonClass { get; set; } = "btn-primary";

        [Parameter]
        public string? ThemeColor { get; set; } = ScomsConfig.ColorPalette?.Primary;

        [Parameter]
        public bool EnableTooltip { get; set; } = true;

        [Parameter]
        public string? Title { get; set; }

        [Parameter]
        public bool IsDisabled { get; set; } = false;

        [Parameter]
        public bool IsSmall { get; set; }

        [Parameter]
        public bool PreventDefaultClick { get; set; } = false;

        [Parameter]
        public TooltipPosition TooltipPosition { get; set; } = TooltipPosition.Left;

        [Parameter]
        public ButtonType ButtonType { get; set; } = ButtonType.Button;

        [Parameter]
        public EventCallback<MouseEventArgs> OnClick { get; set; }

        /// <summary>
        /// A new GUID string is made per instance, so ids differ across buttons unless a caller
        /// assigns one.
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString();

        private async Task HandleClickAsync(MouseEventArgs args)
        {
            // With no handler bound, the click is ignored.
            if (OnClick.HasDelegate)
            {
                await OnClick.InvokeAsync(args).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Unlisted enum values fall back to "button".
        /// </summary>
        private string GetButtonType() => ButtonType switch
        {
            ButtonType.Button => "button",
            ButtonType.Submit => "submit",
            ButtonType.Reset => "reset",
            _ => "button"
        };
    }
}
