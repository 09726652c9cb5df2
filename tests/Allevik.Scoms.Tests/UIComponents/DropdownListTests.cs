/*
 * Renders the filterable dropdown list with integer items and drives it with the keyboard. One
 * test checks that Enter's OnKeyDown callback reaches the host on the renderer's thread even when
 * the value handler resumes elsewhere. The other checks that ArrowDown over a list whose items
 * have not loaded renders nothing.
 */
using Bunit;
using CYRODEX.UI.Components.Components.DropDownList;
using Microsoft.AspNetCore.Components.Web;

namespace Allevik.Scoms.Tests;

/// <summary>The dropdown that the Nepali calendar of Daily Lesson Plans' date range picks its year and month with.</summary>
public class DropdownListTests : BunitContext
{
    public DropdownListTests() => JSInterop.Mode = JSRuntimeMode.Loose;

    [Fact]
    public async Task EnterReachesTheHostOnTheRenderersThreadWhenTheValueHandlerAnsweredElsewhere()
    {
        // Stays incomplete until the test completes it, so the value handler is still waiting when
        // Enter is pressed.
        var answer = new TaskCompletionSource();
        bool? onRendererThread = null;
        // ConfigureAwait(false) lets the value handler resume on whichever thread completes
        // answer, and OnKeyDown records whether it then runs with dispatcher access.
        var dropdown = Render<CYRODEXDropdownList<int, int>>(p => p
            .Add(x => x.DataSource, [2080, 2081])
            .Add(x => x.GetItemValue, y => y)
            .Add(x => x.GetItemText, y => y.ToString())
            .Add(x => x.EnableFilter, true)
            .Add(x => x.MoveNextOnEnter, false)
            .Add(x => x.SelectedValueChanged, async (int _) => await answer.Task.ConfigureAwait(false))
            .Add(x => x.OnKeyDown, (KeyboardEventArgs _) => onRendererThread = Renderer.Dispatcher.CheckAccess()));
        await dropdown.Find("input").ClickAsync(new MouseEventArgs());

        // KeyUpAsync is not awaited yet, so the answer can be completed while the key press is
        // still in progress.
        var pressed = dropdown.Find("input[placeholder='Search...']").KeyUpAsync(new KeyboardEventArgs { Key = "Enter" });
        // The value handler's own await (an answer, as over the network) completes on another thread.
        await Task.Run(answer.SetResult);
        await pressed;

        Assert.True(onRendererThread);
    }

    [Fact]
    public async Task ArrowDownInAnOpenedListWhoseItemsHaveNotLoadedYetDoesNothing()
    {
        // A null DataSource is the list before its items arrive.
        var dropdown = Render<CYRODEXDropdownList<int, int>>(p => p
            .Add(x => x.DataSource, null)
            .Add(x => x.GetItemValue, y => y)
            .Add(x => x.GetItemText, y => y.ToString())
            .Add(x => x.EnableFilter, true));
        await dropdown.Find("input").ClickAsync(new MouseEventArgs());

        await dropdown.Find("input[placeholder='Search...']").KeyUpAsync(new KeyboardEventArgs { Key = "ArrowDown" });

        // No list items render, and the key press completes without throwing.
        Assert.Empty(dropdown.FindAll("li"));
    }
}
