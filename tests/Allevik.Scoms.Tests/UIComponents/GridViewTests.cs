/*
 * Renders the grid over records and over dictionary rows, and drives it through its markup. Pager
 * buttons are found by their Font Awesome icons, sorting uses the header cells, filtering uses a
 * header input, and page size uses the footer's select. Rows are read back as the trimmed first
 * cell of each body row, and pager numbers as the non-empty text of the pagination buttons.
 * Further tests cover server paging through OnPageChanged, the totals row GetVisibleData adds,
 * footer aggregates, and the empty message shown once a grid with generated columns loses its
 * rows.
 */
using Bunit;
using CYRODEX.UI.Components.Components.Grid;
using CYRODEX.UI.Components.Enums;
using CYRODEX.UI.Components.Extensions;

namespace Allevik.Scoms.Tests;

public class GridViewTests : BunitContext
{
    public record Pupil(string Name, int Marks);

    /// <summary>
    /// Twelve pupils: an odd number keeps its own mark and an even one gets 100 minus it. So Pupil
    /// 01 has 1, Pupil 02 has 98, Pupil 11 has 11 and Pupil 12 has 88. Ascending by marks, the
    /// order is 01, 03, 05, 07, 09, 11, then 12 (88), 10, 08, 06, 04 and 02 (98).
    /// </summary>
    private static readonly List<Pupil> Pupils =
        Enumerable.Range(1, 12).Select(i => new Pupil($"Pupil {i:00}", i % 2 == 0 ? 100 - i : i)).ToList();

    public GridViewTests()
    {
        Services.AddNEAPESUI();
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    /// <summary>Ten pages of pupils, five a page: two sections of the pager.</summary>
    private static readonly List<Pupil> FiftyPupils = Enumerable.Range(1, 50).Select(i => new Pupil($"Pupil {i:00}", i)).ToList();

    /// <summary>
    /// Five rows a page, with paging and sorting on; only Name is filterable. Twelve pupils make
    /// three pages of 5, 5 and 2.
    /// </summary>
    private IRenderedComponent<CYRODEXGridView<Pupil>> RenderGrid(List<Pupil>? pupils = null) => Render<CYRODEXGridView<Pupil>>(p => p
        .Add(x => x.DataSource, pupils ?? Pupils)
        .Add(x => x.PageSize, 5)
        .Add(x => x.EnablePagination, true)
        .Add(x => x.EnableSorting, true)
        .Add(x => x.Columns, new List<GridColumn>
        {
            new() { Field = "Name", Heading = "Name", Filterable = true },
            new() { Field = "Marks", Heading = "Marks" },
        }));

    /// <summary>
    /// Reads the first cell, the name, of each body row on the current page.
    /// </summary>
    private static List<string> Names(IRenderedComponent<CYRODEXGridView<Pupil>> grid) =>
        grid.FindAll("tbody tr").Select(r => r.QuerySelector("td").TextContent.Trim()).ToList();

    [Fact]
    public void PagesFiveRowsAtATimeAndSortsOnHeaderClicks()
    {
        var grid = RenderGrid();
        Assert.Equal(new[] { "Pupil 01", "Pupil 02", "Pupil 03", "Pupil 04", "Pupil 05" }, Names(grid));
        Assert.Contains("1 of 3 pages", grid.Find("div.card-footer p").TextContent);

        // The single angle moves to the next page and the doubled one jumps to the last. Page 3
        // holds only the remaining two pupils.
        grid.Find("button:has(i.fa-angle-right)").Click();
        Assert.Equal("Pupil 06", Names(grid)[0]);
        grid.Find("button:has(i.fa-angles-right)").Click();
        Assert.Equal(new[] { "Pupil 11", "Pupil 12" }, Names(grid));

        var marks = grid.FindAll("thead th")[1];
        // One click on Marks sorts ascending from page 1, and a second click sorts descending. The
        // header is looked up again after each render.
        marks.Click();
        Assert.Equal(new[] { "Pupil 01", "Pupil 03", "Pupil 05", "Pupil 07", "Pupil 09" }, Names(grid));
        grid.FindAll("thead th")[1].Click();
        Assert.Equal(new[] { "Pupil 02", "Pupil 04", "Pupil 06", "Pupil 08", "Pupil 10" }, Names(grid));
        // Back to page 1 and then forward one. Page 2 of the descending order is 12 (88), followed
        // by the odd pupils from 11 down.
        grid.Find("button:has(i.fa-angles-left)").Click();
        grid.Find("button:has(i.fa-angle-right)").Click();
        Assert.Equal(new[] { "Pupil 12", "Pupil 11", "Pupil 09", "Pupil 07", "Pupil 05" }, Names(grid));
    }

    [Fact]
    public void ColumnFilterNarrowsRowsAndRecountsPages()
    {
        var grid = RenderGrid();

        // The filter ignores case and matches inside the name. "pupil 1" keeps 10, 11 and 12 but
        // not 01, so the footer recounts to three items on one page.
        grid.Find("thead input").Input("pupil 1");

        Assert.Equal(new[] { "Pupil 10", "Pupil 11", "Pupil 12" }, Names(grid));
        Assert.Contains("1 of 1 pages", grid.Find("div.card-footer p").TextContent);
        Assert.Contains("(3 Items)", grid.Find("div.card-footer p").TextContent);
    }

    [Fact]
    public void NextPagerSectionOfTenPagesShowsPagesSixToTen()
    {
        var grid = RenderGrid(FiftyPupils);

        // The ellipsis moves to the next section of five page numbers and opens its first page, 6,
        // which holds pupils 26 to 30.
        grid.Find("button:has(i.fa-ellipsis)").Click();

        Assert.Equal(new[] { "Pupil 26", "Pupil 27", "Pupil 28", "Pupil 29", "Pupil 30" }, Names(grid));
        // Dropping buttons with empty text removes the icon-only ones and leaves just the page
        // numbers.
        Assert.Equal(new[] { "6", "7", "8", "9", "10" },
            grid.FindAll("div.pagination-container button").Select(b => b.TextContent.Trim()).Where(t => t.Length > 0).ToArray());
    }

    [Fact]
    public void PagerListsEveryPageAfterTheDataShrinksFromPageSixToThreePages()
    {
        var grid = RenderGrid(FiftyPupils);
        grid.Find("button:has(i.fa-ellipsis)").Click();

        // Twelve pupils make three pages, so a pager still on the section starting at 6 would list
        // no real page. It must fall back to 1, 2 and 3.
        grid.Render(p => p.Add(x => x.DataSource, Pupils));

        Assert.Equal(new[] { "1", "2", "3" },
            grid.FindAll("div.pagination-container button").Select(b => b.TextContent.Trim()).Where(t => t.Length > 0).ToArray());
    }

    [Fact]
    public void LargerPageSizeChosenFromPageSixListsEveryPage()
    {
        var grid = RenderGrid(FiftyPupils);
        grid.Find("button:has(i.fa-ellipsis)").Click();

        // At 25 a page, the fifty pupils need only two pages, and the grid returns to page 1.
        grid.Find("div.card-footer select").Change("25");

        Assert.Equal(new[] { "1", "2" },
            grid.FindAll("div.pagination-container button").Select(b => b.TextContent.Trim()).Where(t => t.Length > 0).ToArray());
        Assert.Equal("Pupil 01", Names(grid)[0]);
    }

    [Fact]
    public void PagerSectionsOfServerPagedPupilsAskForTheirFirstPage()
    {
        var asked = new List<int>();
        // With dynamic pagination, the data source holds only the current page's five rows, and
        // TotalRows of 50 makes ten pages. Page moves are reported through OnPageChanged, and the
        // host records each page asked for.
        var grid = Render<CYRODEXGridView<Pupil>>(p => p
            .Add(x => x.DataSource, FiftyPupils.Take(5).ToList())
            .Add(x => x.PageSize, 5)
            .Add(x => x.EnablePagination, true)
            .Add(x => x.EnableDynamicPagination, true)
            .Add(x => x.TotalRows, 50)
            .Add(x => x.CurrentPage, 1)
            .Add(x => x.OnPageChanged, page => asked.Add(page))
            .Add(x => x.Columns, new List<GridColumn> { new() { Field = "Name", Heading = "Name" } }));

        grid.Find("button:has(i.fa-ellipsis)").Click();
        // On section 1, the only ellipsis asks for page 6. On section 2, the ellipsis at index 0
        // goes back and asks for page 1, the first page of that section.
        Assert.Equal(new[] { 6 }, asked);

        grid.FindAll("button:has(i.fa-ellipsis)")[0].Click();
        Assert.Equal(new[] { 6, 1 }, asked);
    }

    [Fact]
    public void SortingFromPageTwoStartsTheSortedRowsAtPageOne()
    {
        var grid = RenderGrid();
        grid.Find("button:has(i.fa-angle-right)").Click();

        // Sorting from page 2 returns the grid to page 1, so the next page shows page 2 of the
        // ascending order: 11 (11), 12 (88), 10 (90), 08 (92) and 06 (94).
        grid.FindAll("thead th")[1].Click();
        grid.Find("button:has(i.fa-angle-right)").Click();

        Assert.Equal(new[] { "Pupil 11", "Pupil 12", "Pupil 10", "Pupil 08", "Pupil 06" }, Names(grid));
    }

    /// <summary>Asha (80) and Bikash (65) as dictionary rows, under Name and a totalled Marks, then <paramref name="more"/>.</summary>
    private IRenderedComponent<CYRODEXGridView<IDictionary<string, object>>> RenderDictionaryGrid(params GridColumn[] more) =>
        Render<CYRODEXGridView<IDictionary<string, object>>>(p => p
            .Add(x => x.DataSource, new List<IDictionary<string, object>>
            {
                new Dictionary<string, object> { ["Name"] = "Asha", ["Marks"] = 80 },
                new Dictionary<string, object> { ["Name"] = "Bikash", ["Marks"] = 65 },
            })
            .Add(x => x.Columns, new List<GridColumn>
            {
                new() { Field = "Name", Heading = "Name" },
                new() { Field = "Marks", Heading = "Marks", ShowAggregate = true },
            }.Concat(more).ToList()));

    [Fact]
    public void ExportOfDictionaryRowsHoldsTheirCellsAndTotal()
    {
        var grid = RenderDictionaryGrid();

        // GetVisibleData appends a totals row. Its Name is null and its Marks holds 80 + 65 as the
        // decimal 145m, while the data rows keep their int cells.
        var rows = grid.Instance.GetVisibleData().Cast<IDictionary<string, object>>().ToList();

        Assert.Equal(new object[] { "Asha", "Bikash", null }, rows.Select(r => r["Name"]).ToArray());
        Assert.Equal(new object[] { 80, 65, 145m }, rows.Select(r => r["Marks"]).ToArray());
    }

    [Fact]
    public void FooterOfDictionaryRowsShowsTheirTotalAndAverage()
    {
        // The extra column reads Marks again but averages it. So after its first cell, the
        // footer's last row shows 145 and (80 + 65) / 2 = 72.5.
        var grid = RenderDictionaryGrid(new GridColumn { Field = "Marks", Heading = "Average", ShowAggregate = true, AggregateType = AggregateType.Average });

        Assert.Equal(new[] { "145", "72.5" },
            grid.FindAll("tbody tr:last-child td").Skip(1).Select(td => td.TextContent.Trim()).ToArray());
    }

    [Fact]
    public void AGridWithColumnsFromItsRowsShowsTheEmptyMessageWhenTheRowsBecomeNone()
    {
        // With no columns given, DynamicColumns builds them from the row type's properties, Name
        // then Marks.
        var grid = Render<CYRODEXGridView<Pupil>>(p => p
            .Add(x => x.DataSource, Pupils)
            .Add(x => x.DynamicColumns, true));
        Assert.Equal(new[] { "Name", "Marks" }, grid.Instance.Columns.Select(c => c.Heading));

        // Re-rendered with an empty list, the grid must still render a body row holding the empty
        // message, not an empty body.
        grid.Render(p => p.Add(x => x.DataSource, new List<Pupil>()));

        Assert.Equal("No records to display", grid.Find("tbody tr td").TextContent.Trim());
    }
}
