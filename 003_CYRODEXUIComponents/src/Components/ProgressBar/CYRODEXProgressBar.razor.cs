/*
 * Holds the progress bar's settings, with defaults for width, height, radius and colors, and turns
 * the numeric progress into a percentage string.
 */
using Microsoft.AspNetCore.Components;

namespace CYRODEX.UI.Components.Components.ProgressBar
{
    public partial class CYRODEXProgressBar
    {
        [Parameter]
        public string Width { get; set; } = "100%";

        [Parameter]
        public string? Text { get; set; }

        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        [Parameter]
        public string? Title { get; set; }

        [Parameter]
        public string Radius { get; set; } = "20px";

        /// <summary>
        /// This value is used as given, with no clamping, so 120 yields "120%".
        /// </summary>
        [Parameter]
        public double ProgressValue { get; set; }

        [Parameter]
        public string? BarCss { get; set; }

        [Parameter]
        public string BarBackgroundColor { get; set; } = "lightgray";

        [Parameter]
        public string BarColor { get; set; } = "green";

        [Parameter]
        public string BarFontColor { get; set; } = "black";

        [Parameter]
        public string Height { get; set; } = "20px";

        /// <summary>
        /// Invariant culture keeps a dot as the decimal separator, so 42.5 gives "42.5%" even where
        /// the current culture writes 42,5.
        /// </summary>
        private string ProgressValueString => $"{ProgressValue.ToString(System.Globalization.CultureInfo.InvariantCulture)}%";
    }
}
