/*
 * Renders the list view with search and paging over twelve items, and checks that See More keeps
 * the search filter.
 */
using Bunit;
using CYRODEX.UI.Components.Components.ListView;
using Microsoft.AspNetCore.Components;

namespace Allevik.Scoms.Tests;

public class ListViewTests : BunitContext
{
    public record Item(string Name);

    [Fact]
    public void SeeMoreWhileSearchingKeepsTheSearchResults()
    {
        var list = Render<CYRODEXListView<Item>>(p => p
            .Add(x => x.DataSource, Enumerable.Range(1, 12).Select(i => new Item($"Item {i:00}")).ToList())
            .Add(x => x.PageSize, 5)
            .Add(x => x.EnablePagination, true)
            .Add(x => x.EnableSearch, true)
            .Add(x => x.Template, (RenderFragment<Item>)(item => b => b.AddContent(0, item.Name))));
        // Matching ignores case, so "item 1" keeps Item 10, 11 and 12, which fit on one page of
        // five.
        list.Find("input[type=search]").Input("item 1");

        // See More must page through the search results, so the list still holds only those three
        // items.
        list.Find("div.see_more button").Click();

        Assert.Equal(new[] { "Item 10", "Item 11", "Item 12" },
            list.FindAll("li").Select(li => li.TextContent.Trim()).ToArray());
    }
}
