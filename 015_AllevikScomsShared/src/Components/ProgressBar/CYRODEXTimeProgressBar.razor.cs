/*
 * Shows how far the current time has moved from StartTime toward EndTime as a filled bar with Name
 * on top. When the component initializes, a loop recomputes the fill percentage from the clock
 * once a second and asks for a re-render. BuildRenderTree then draws that stored percentage. If
 * the clock is not yet past StartTime, the loop body never runs and the bar stays at 0.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Allevik.Scoms.Shared.Components.ProgressBar
{
    public class CYRODEXTimeProgressBar : ComponentBase
    {
        /// <summary>
        /// Bar progress color
        /// </summary>
        [Parameter] public string BarColor { get; set; } = "green";
        /// <summary>
        /// Percentage of the StartTime–EndTime span that has elapsed, set only by the update loop.
        /// The default 0 shows an empty bar.
        /// </summary>
        private double ProgressValue { get; set; } = 0;

        /// <summary>
        /// Bar text
        /// </summary>
        [Parameter] public string Name { get; set; }

        /// <summary>
        /// Progress bar start time
        /// </summary>
        [Parameter] public DateTime StartTime { get; set; }

        /// <summary>
        /// Progress bar end time
        /// </summary>
        [Parameter] public DateTime EndTime { get; set; }

        /// <summary>
        /// ProgressBar Height
        /// </summary>
        [Parameter] public string Height { get; set; }

        /// <summary>
        /// ProgressBar with size
        /// </summary>
        [Parameter] public double WidthSize { get; set; }

        /// <summary>
        /// Bar left margin
        /// </summary>
        [Parameter] public double LeftMargin { get; set; }
        /// <summary>
        /// Set once, when the update loop starts, and not changed afterwards.
        /// </summary>
        private string BarFontColor { get; set; }

        /// <summary>
        /// On component initialized
        /// </summary>
        /// <returns></returns>
        protected override async Task OnInitializedAsync() => await UpdateProgressEverySecond().ConfigureAwait(false);

        /// <summary>
        /// Update progress every second
        /// </summary>
        /// <returns></returns>
        private async Task UpdateProgressEverySecond()
        {
            // Text is white once the fill has begun and black against the unfilled track before
            // the start time.
            BarFontColor = DateTime.Now > StartTime ? "white" : "black";

            // The condition reads the clock on each pass. Each pass ends with a one-second delay,
            // so the bar moves in one-second steps.
            while (DateTime.Now > StartTime)
            {
                double percentage = WidthPercentage();
                ProgressValue = percentage;
                // Schedules a re-render through the component's dispatcher so the new width is
                // drawn.
                InvokeAsync(StateHasChanged);
                await Task.Delay(1000);
            }
        }

        /// <summary>
        /// Calculate the width percentage
        /// </summary>
        /// <returns></returns>
        private double WidthPercentage()
        {
            // Example: StartTime 10:00, EndTime 11:00 and now 10:15 gives 15 / 60 * 100 = 25.
            DateTime currentTime = DateTime.Now;         
            TimeSpan timeSpan = EndTime - StartTime;            
            double totalMinutes = (currentTime - StartTime).TotalMinutes;            
            // The result is not clamped, so after EndTime it goes above 100.
            double widthPercentage = (totalMinutes / timeSpan.TotalMinutes) * 100;
            return widthPercentage;
        }

        /// <summary>
        /// Renders the track, the elapsed part and the name on top
        /// </summary>
        /// <param name="builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // WidthSize and LeftMargin are numbers that get a "px" suffix appended. The track
            // color comes from the shared palette.
            builder.AddAttribute(1, "style", "overflow: hidden; position: relative; height: " + Height
                + "; border-radius: 40px; width: " + WidthSize.ToString()
                + "px; left: " + LeftMargin.ToString()
                + "px; background-color: " + ScomsConfig.ColorPalette.Secondary + "; text-align: center;");

            builder.OpenElement(2, "div");
            // Invariant culture keeps a dot as the decimal separator, so 25.5 becomes "25.5%". The
            // 0.3s transition smooths each one-second jump.
            builder.AddAttribute(3, "style", "width: " + ProgressValue.ToString(System.Globalization.CultureInfo.InvariantCulture)
                + "%; height: 100%; top: 0px; left: 0px; position: absolute; transition: width 0.3s ease-in-out; background-color: "
                + BarColor + ";");
            builder.CloseElement();
            builder.AddMarkupContent(4, "\n    ");

            builder.OpenElement(5, "p");
            builder.AddAttribute(6, "style", "position: absolute; width: 100%; padding-top: 8px; padding-left: 10px; padding-right: 10px; color: "
                + BarFontColor
                + "; white-space: nowrap; overflow: hidden; text-overflow: ellipsis; margin: 0 auto; left: 0; right: 0; text-align: center;");
            builder.OpenElement(7, "span");
            // The tooltip repeats the full name, because long names are cut off with an ellipsis.
            builder.AddAttribute(8, "title", Name);
            builder.AddAttribute(9, "style", "display: inline-block; max-width: 100%; overflow: hidden; text-overflow: ellipsis;");
            builder.AddContent(10, Name);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
