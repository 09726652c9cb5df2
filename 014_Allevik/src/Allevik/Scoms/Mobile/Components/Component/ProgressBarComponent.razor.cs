/*
 * Draws a rounded track whose fill width follows how much of the span from StartTime to EndTime
 * has elapsed, with Name centred on top. OnInitialized starts a loop that ticks once a second and
 * is not awaited. Each tick after StartTime recomputes ProgressValue and re-renders, and Dispose
 * cancels the shared token source to end the loop.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Allevik.Scoms.Mobile.Config;

namespace Allevik.Scoms.Mobile.Components.Component
{
    public class ProgressBarComponent : ComponentBase, IDisposable
    {
        [Parameter]
        public string Name { get; set; }

        [Parameter]
        public DateTime StartTime { get; set; }

        [Parameter]
        public DateTime EndTime { get; set; }

        [Parameter]
        public string Height { get; set; }

        [Parameter]
        public string BarColor { get; set; } = "green";

        [Parameter]
        public double WidthSize { get; set; }

        [Parameter]
        public double LeftMargin { get; set; }

        /// <summary>
        /// The percentage of the span that has elapsed, used directly as the fill's CSS width; it
        /// stays 0 until StartTime passes.
        /// </summary>
        public double ProgressValue { get; set; } 
        public string BarFontColor { get; set; }

        private readonly CancellationTokenSource _cts = new CancellationTokenSource();

        public void Dispose()
        {
            // Cancelling wakes the pending Task.Delay with a TaskCanceledException, which the loop
            // treats as its signal to stop.
            _cts.Cancel();
        }

        protected override void OnInitialized()
        {
            // Not awaited, so initialization finishes at once while the loop keeps running until
            // it breaks or is cancelled.
            UpdateProgressEverySecond();
        }

        private async Task UpdateProgressEverySecond()
        {
            // Text is black over the empty track and white once the fill has started.
            BarFontColor = DateTime.Now > StartTime ? "white" : "black";

            // Before StartTime the loop waits with the bar at zero; it stops once EndTime has passed
            // or the component is disposed.
            while (!_cts.IsCancellationRequested)
            {
                if (DateTime.Now > StartTime)
                {
                    BarFontColor = "white";
                    ProgressValue = WidthPercentage();
                    StateHasChanged();
                    // The check comes after the update, so the final frame is drawn at or just
                    // past 100 percent; the outer div's overflow: hidden clips any excess.
                    if (DateTime.Now > EndTime) break;
                }
                try { await Task.Delay(1000, _cts.Token); }
                catch (TaskCanceledException) { break; }
            }
        }

        /// <summary>
        /// Divides elapsed minutes by the span's minutes: with StartTime 10:00, EndTime 11:00 and
        /// now 10:15 it returns 15 / 60 * 100 = 25.
        /// </summary>
        private double WidthPercentage()
        {
            var currentTime = DateTime.Now;

            TimeSpan totalDuration = EndTime - StartTime;

            return ((currentTime - StartTime).TotalMinutes / totalDuration.TotalMinutes) * 100;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", $"overflow: hidden; position: relative; height: {Height}; border-radius: 40px; width: {WidthSize}px; left: {LeftMargin}px; background-color: {ScomsMobileConfig.AppColors?.Tertiary}; text-align: center;");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "style", $"width: {ProgressValue}%; height: 100%; top: 0px; left: 0px; position: absolute; transition: width 0.3s ease-in-out; background-color: {BarColor};");
            builder.CloseElement();

            builder.AddMarkupContent(4, "\n    ");

            builder.OpenElement(5, "p");
            builder.AddAttribute(6, "style", $"position: absolute; width: 100%; padding-top: 8px; padding-left: 10px; padding-right: 10px; color: {BarFontColor}; white-space: nowrap; overflow: hidden; text-overflow: ellipsis; margin: 0 auto; left: 0; right: 0; text-align: center;");
            builder.OpenElement(7, "span");
            builder.AddAttribute(8, "style", "display: inline-block; max-width: 100%; overflow: hidden; text-overflow: ellipsis;");
            builder.AddContent(9, Name);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
