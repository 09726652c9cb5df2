using Microsoft.AspNetCore.Components;

namespace CYRODEX.UI.Components.Components.ProgressBar
{
    public partial class CYRODEXTimeProgressBar
    {
        [Parameter]
        public string? Name { get; set; }

        [Parameter]
        public string BarColor { get; set; } = "green";

        [Parameter]
        public string Height { get; set; } = "20px";

        [Parameter]
        public string Width { get; set; } = "100%";

        [Parameter]
        public DateTime StartTime { get; set; }

        [Parameter]
        public DateTime EndTime { get; set; }

        [Parameter]
        public double LeftMargin { get; set; }

        private double ProgressValue { get; set; }

        private string BarFontColor { get; set; } = null!;

        protected override async Task OnInitializedAsync()
        {
            // Awaiting the loop keeps initialization pending for as long as the loop runs.
            await UpdateProgressEverySecond().ConfigureAwait(false);
        }

        private async Task UpdateProgressEverySecond()
        {
            // While StartTime is still ahead, the bar stays at 0 with black text and the start is
            // checked every second. From StartTime on, the text is white over the fill.
            BarFontColor = DateTime.Now > StartTime ? "white" : "black";
            while (DateTime.Now <= StartTime)
            {
                await Task.Delay(1000);
            }
            BarFontColor = "white";
            while (DateTime.Now > StartTime)
            {
                ProgressValue = WidthPercentage();
                InvokeAsync(StateHasChanged);

                // Wait for 1 seconds before updating again
                await Task.Delay(1000);
            }
        }

        private double WidthPercentage()
        {
            DateTime CurrentTime = DateTime.Now;
            TimeSpan duration = EndTime - StartTime;

            // Start 10:00, end 11:00 and now 10:15 give 15 / 60 * 100 = 25. This is not clamped,
            // so it exceeds 100 after EndTime.
            return (CurrentTime - StartTime).TotalMinutes / duration.TotalMinutes * 100;
        }
    }
}
