using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Allevik.Scoms.Shared.Components.ProgressBar
{
    /// <summary>
    /// The inner fill's width is ProgressValue percent of the track. An overlay sized like the
    /// track shows either ChildContent or Text.
    /// </summary>
    public class CYRODEXProgressBar : ComponentBase
    {
        /// <summary>
        /// Progress bar text
        /// </summary>
        [Parameter] public string Text { get; set; }

        /// <summary>
        /// Progress bar child content
        /// </summary>
        [Parameter] public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Bar Width
        /// </summary>
        [Parameter] public string Width { get; set; } = "100%";

        /// <summary>
        /// The title of the progress bar text
        /// </summary>
        [Parameter] public string Title { get; set; }

        /// <summary>
        /// The border radius of the bar
        /// </summary>
        [Parameter] public string Radius { get; set; } = "20px";

        /// <summary>
        /// The background color of the bar
        /// </summary>
        [Parameter] public string BarBackgroundColor { get; set; } = "lightgray";

        /// <summary>
        /// The color of the bar
        /// </summary>
        [Parameter] public string BarColor { get; set; } = "green";

        /// <summary>
        /// The color of the text inside the bar
        /// </summary>
        [Parameter] public string BarFontColor { get; set; } = "black";

        /// <summary>
        /// The height of the bar
        /// </summary>
        [Parameter] public string Height { get; set; } = "20px";

        /// <summary>
        /// The progress value
        /// </summary>
        [Parameter] public double ProgressValue { get; set; }

        /// <summary>
        /// CSS class for the bar
        /// </summary>
        [Parameter] public string BarCss { get; set; }

        /// <summary>
        /// The Progressbar string for display
        /// </summary>
        private string ProgressValueString => $"{ProgressValue.ToString(System.Globalization.CultureInfo.InvariantCulture)}%";

        /// <summary>
        /// Renders the bar with the child content or the text laid over it
        /// </summary>
        /// <param name="builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // This div is position-relative so that the absolute overlay below is placed over the
            // track rather than the page.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "position-relative");
            // Radius and overflow are set on both the wrapper and the track, so the fill's square
            // corners are clipped to the rounded shape.
            builder.AddAttribute(2, "style", $"width: {Width}; border-radius: {Radius}!important; overflow: hidden!important;");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "style", $"background-color: {BarBackgroundColor}; height: {Height}; border-radius: {Radius}!important; overflow: hidden!important;");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", BarCss);
            // ProgressValue is used as given: 42.5 becomes "width: 42.5%". Anything past 100% is
            // cut off by the track's overflow: hidden.
            builder.AddAttribute(7, "style", $"background-color: {BarColor}; width: {ProgressValueString}; height: 100%;");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(8, "\n    ");

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "position-absolute top-0 start-0 d-flex align-items-center justify-content-center");
            // The overlay repeats Height and Width so its content centres over the whole track.
            // Width is the same string used on the wrapper, e.g. "100%".
            builder.AddAttribute(11, "style", $"height: {Height}; width: {Width}; border-radius: {Radius}!important;");
            // ChildContent takes precedence. Text, Title and BarFontColor are used only when
            // ChildContent is null.
            if (ChildContent != null)
            {
                builder.AddContent(12, ChildContent);
            }
            else
            {
                builder.OpenElement(13, "span");
                builder.AddAttribute(14, "style", "color: " + BarFontColor);
                builder.AddAttribute(15, "title", Title);
                builder.AddContent(16, Text);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
