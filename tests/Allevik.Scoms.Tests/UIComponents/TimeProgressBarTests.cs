/*
 * Renders a time progress bar whose start lies one second ahead, and waits for its fill to move
 * off zero once that start has passed, with no further render from the test.
 */
using Bunit;
using CYRODEX.UI.Components.Components.ProgressBar;

namespace Allevik.Scoms.Tests;

public class TimeProgressBarTests : BunitContext
{
    [Fact]
    public void BarRenderedBeforeItsStartFillsOnceTheStartArrives()
    {
        var bar = Render<CYRODEXTimeProgressBar>(p => p
            .Add(x => x.StartTime, DateTime.Now.AddSeconds(1))
            .Add(x => x.EndTime, DateTime.Now.AddHours(1)));

        // The second div is the fill. WaitForAssertion retries on each render for up to five
        // seconds, so the bar has to re-render by itself after its start time.
        bar.WaitForAssertion(() => Assert.DoesNotContain("width: 0%", bar.FindAll("div")[1].GetAttribute("style")),
            TimeSpan.FromSeconds(5));
    }
}
