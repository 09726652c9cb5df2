/*
 * Holds the spinner's parameters, each with a default: an optional label, a colour, the loader
 * width and size as CSS strings, and a centring flag.
 */
using Microsoft.AspNetCore.Components;

namespace Allevik.Scoms.Shared.Components.Spinner
{
    public partial class ScomsSpinner : ComponentBase
    {
        [Parameter]
        public string? Label { get; set; }

        [Parameter]
        public string Color { get; set; } = "#002a5c";

        [Parameter]
        public string LoaderWidth { get; set; } = "6px";

        [Parameter]
        public string Size { get; set; } = "50px";

        [Parameter]
        public bool Centered { get; set; } = false;
    }
}
