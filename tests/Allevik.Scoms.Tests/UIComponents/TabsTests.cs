/*
 * Renders the tab container around CYRODEXTab children built in code, and reads the tab headers
 * back as the text of its buttons.
 */
using Bunit;
using CYRODEX.UI.Components.Components.Tabs;
using Microsoft.AspNetCore.Components;

namespace Allevik.Scoms.Tests;

public class TabsTests : BunitContext
{
    /// <summary>
    /// Builds a First tab and, when keepSecond is set, a Second tab whose Show parameter is
    /// showSecond. Fixed sequence numbers let Blazor's diff treat the Second tab as the same
    /// element in every render that has it.
    /// </summary>
    private static RenderFragment Pages(bool showSecond, bool keepSecond = true) => b =>
    {
        b.OpenComponent<CYRODEXTab>(0);
        b.AddAttribute(1, "Text", "First");
        b.CloseComponent();
        if (keepSecond)
        {
            b.OpenComponent<CYRODEXTab>(2);
            b.AddAttribute(3, "Text", "Second");
            b.AddAttribute(4, "Show", showSecond);
            b.CloseComponent();
        }
    };

    private static string[] Buttons(IRenderedComponent<CYRODEXTabs> tabs) =>
        tabs.FindAll("button").Select(b => b.TextContent.Trim()).ToArray();

    [Fact]
    public void HorizontalTabsLeaveOutAPageNotShown()
    {
        var tabs = Render<CYRODEXTabs>(p => p.Add(x => x.ChildContent, Pages(showSecond: false)));

        // A tab whose Show is false gets no header button.
        Assert.Equal(new[] { "First" }, Buttons(tabs));
    }

    [Fact]
    public void APageRemovedAndRenderedAgainHasOneButton()
    {
        var tabs = Render<CYRODEXTabs>(p => p.Add(x => x.ChildContent, Pages(showSecond: true)));

        // The Second tab is removed and then added back. The header row must show it once, not
        // twice.
        tabs.Render(p => p.Add(x => x.ChildContent, Pages(showSecond: true, keepSecond: false)));
        tabs.Render(p => p.Add(x => x.ChildContent, Pages(showSecond: true)));

        Assert.Equal(new[] { "First", "Second" }, Buttons(tabs));
    }
}
