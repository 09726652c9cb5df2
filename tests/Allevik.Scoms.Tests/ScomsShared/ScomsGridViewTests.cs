/*
 * Tests ScomsGridView's paging, sorting, filtering, pager sections, empty message and export data,
 * and ScomsGrid keeping its page in range when rows shrink, all over in-memory records. Columns
 * come as GridColumn child content, or from the row type's properties when DynamicColumns is set.
 * The constructor registers the UI services and column-state handler the grids inject.
 */
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Services;
using Bunit;
using CYRODEX.UI.Components.Extensions;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

public class ScomsGridViewTests : BunitContext
{
    public record Pupil(string Name, int Marks);
    public record Applicant(string Name, int? Rank);

    /// <summary>
    /// Seven pupils; even i gets 100 - i marks, odd i gets i, so marks run 1, 98, 3, 96, 5, 94, 7
    /// and sort apart from name order.
    /// </summary>
    private static readonly List<Pupil> Pupils =
        Enumerable.Range(1, 7).Select(i => new Pupil($"Pupil {i}", i % 2 == 0 ? 100 - i : i)).ToList();

    public ScomsGridViewTests()
    {
        Services.AddNEAPESUI();
        Services.AddScoped<GridColumnsStateHandler>();
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    /// <summary>
    /// Page size 3 over seven rows gives pages of 3, 3 and 1; Name is marked filterable and Marks
    /// sortable.
    /// </summary>
    private IRenderedComponent<ScomsGridView<Pupil>> RenderGrid() => Render<ScomsGridView<Pupil>>(p => p
        .Add(x => x.DataSource, Pupils)
        .Add(x => x.PageSize, 3)
        .Add(x => x.EnablePagination, true)
        .Add(x => x.EnableSorting, true)
        .AddChildContent<GridColumn>(c => c.Add(x => x.Field, "Name").Add(x => x.Heading, "Name").Add(x => x.Filterable, true))
        .AddChildContent<GridColumn>(c => c.Add(x => x.Field, "Marks").Add(x => x.Heading, "Marks").Add(x => x.Sortable, true)));

    /// <summary>
    /// The first cell of each body row, which is the name.
    /// </summary>
    private static List<string> Names(IRenderedComponent<ScomsGridView<Pupil>> grid) =>
        grid.FindAll("tbody tr").Select(r => r.QuerySelector("td")!.TextContent.Trim()).ToList();

    [Fact]
    public void ColumnsDeclaredInMarkupPageSortAndFilterTheRows()
    {
        var grid = RenderGrid();
        Assert.Equal(new[] { "Name", "Marks" }, grid.Instance.Columns.Select(c => c.Heading));
        Assert.Equal(new[] { "Pupil 1", "Pupil 2", "Pupil 3" }, Names(grid));

        grid.Find("button:has(i.fa-angle-right)").Click();
        Assert.Equal(new[] { "Pupil 4", "Pupil 5", "Pupil 6" }, Names(grid));

        // Marks ascending is 1, 3, 5, 7, 94, 96, 98, and the first three show although page 2 was
        // open: sorting returns to page 1.
        grid.FindAll("thead th")[1].Click();
        Assert.Equal(new[] { "Pupil 1", "Pupil 3", "Pupil 5" }, Names(grid));
        // Second click sorts descending: 98, 96, 94 are pupils 2, 4, 6.
        grid.FindAll("thead th")[1].Click();
        Assert.Equal(new[] { "Pupil 2", "Pupil 4", "Pupil 6" }, Names(grid));
        grid.Find("button:has(i.fa-angle-left)").Click();
        grid.Find("button:has(i.fa-angle-right)").Click();
        // Page 2 of the descending order: marks 7, 5, 3.
        Assert.Equal(new[] { "Pupil 7", "Pupil 5", "Pupil 3" }, Names(grid));

        // The filter ignores case; only Pupil 7 matches.
        grid.Find("thead input").Input("pupil 7");
        Assert.Equal(new[] { "Pupil 7" }, Names(grid));
    }

    [Fact]
    public void ANumberColumnWithEmptyCellsSortsThemFirst()
    {
        var grid = Render<ScomsGridView<Applicant>>(p => p
            .Add(x => x.DataSource, new List<Applicant> { new("Asha", 2), new("Bimal", null), new("Chandra", 1) })
            .Add(x => x.EnableSorting, true)
            .AddChildContent<GridColumn>(c => c.Add(x => x.Field, "Name").Add(x => x.Heading, "Name"))
            .AddChildContent<GridColumn>(c => c.Add(x => x.Field, "Rank").Add(x => x.Heading, "Rank").Add(x => x.Sortable, true)));

        // One click sorts ascending, and the empty rank comes before 1 and 2.
        grid.FindAll("thead th")[1].Click();

        Assert.Equal(new[] { "Bimal", "Chandra", "Asha" }, grid.FindAll("tbody tr").Select(r => r.QuerySelector("td")!.TextContent.Trim()));
    }

    [Fact]
    public void NextPagerSectionOfTenPagesShowsPagesSixToTen()
    {
        var grid = Render<ScomsGridView<Pupil>>(p => p
            .Add(x => x.DataSource, Enumerable.Range(1, 30).Select(i => new Pupil($"Pupil {i:00}", i)).ToList())
            .Add(x => x.PageSize, 3)
            .Add(x => x.EnablePagination, true)
            .AddChildContent<GridColumn>(c => c.Add(x => x.Field, "Name").Add(x => x.Heading, "Name")));

        // The ellipsis opens the next section of pages, starting at page 6: rows (6 - 1) * 3 + 1 =
        // 16 to 18.
        grid.Find("button:has(i.fa-ellipsis)").Click();

        Assert.Equal(new[] { "Pupil 16", "Pupil 17", "Pupil 18" }, Names(grid));
    }

    [Fact]
    public void PagerListsEveryPageWhenAFilterFromPageSixLeavesThreePages()
    {
        var grid = Render<ScomsGridView<Pupil>>(p => p
            .Add(x => x.DataSource, Enumerable.Range(1, 30).Select(i => new Pupil($"Pupil {i:00}", i)).ToList())
            .Add(x => x.PageSize, 3)
            .Add(x => x.EnablePagination, true)
            .AddChildContent<GridColumn>(c => c.Add(x => x.Field, "Name").Add(x => x.Heading, "Name").Add(x => x.Filterable, true)));
        grid.Find("button:has(i.fa-ellipsis)").Click();

        // Pupil 01 to Pupil 09 match: nine rows at three a page is three pages, and the grid falls
        // back to page 1 from page 6.
        grid.Find("thead input").Input("pupil 0");

        // Icon-only buttons, with empty text, are dropped before comparing.
        Assert.Equal(new[] { "1", "2", "3" },
            grid.FindAll("div.pagination-container button").Select(b => b.TextContent.Trim()).Where(t => t.Length > 0).ToArray());
        Assert.Equal(new[] { "Pupil 01", "Pupil 02", "Pupil 03" }, Names(grid));
    }

    [Fact]
    public void AGridOnALaterPageShowsItsLastPageWhenTheRowsShrink()
    {
        ScomsConfig.ColorPalette ??= new ColorPalette();
        var grid = Render<ScomsGrid<Pupil>>(p => p
            .Add(x => x.DataSource, Pupils)
            .Add(x => x.PageSize, 1)
            .Add(x => x.ShowPagination, true)
            .Add(x => x.GridRow, pupil => b => { b.OpenElement(0, "td"); b.AddContent(1, pupil.Name); b.CloseElement(); }));
        // Page size 1 makes seven pages; five Next clicks from page 1 land on page 6.
        for (var i = 0; i < 5; i++)
            grid.FindAll("button").Single(b => b.TextContent == "Next").Click();
        Assert.Contains("Page 6 of 7", grid.Markup);

        // Three rows leave three pages, so page 6 is pulled back to the last, page 3, showing the
        // third pupil.
        grid.Render(p => p.Add(x => x.DataSource, Pupils.Take(3).ToList()));

        Assert.Contains("Page 3 of 3", grid.Markup);
        Assert.Equal("Pupil 3", grid.Find("tbody tr td").TextContent);
    }

    [Fact]
    public void AGridWithColumnsFromItsRowsShowsTheEmptyMessageWhenTheRowsBecomeNone()
    {
        // No GridColumn children: the headings come from the record's properties.
        var grid = Render<ScomsGridView<Pupil>>(p => p
            .Add(x => x.DataSource, Pupils)
            .Add(x => x.DynamicColumns, true));
        Assert.Equal(new[] { "Name", "Marks" }, grid.FindAll("thead th").Select(th => th.TextContent.Trim()));

        grid.Render(p => p.Add(x => x.DataSource, new List<Pupil>()));

        Assert.Equal("No records to display", grid.Find("tbody tr td").TextContent.Trim());
    }

    [Fact]
    public void ExportOfDictionaryRowsHoldsTheirCellsAndTotal()
    {
        var rows = Pupils.Take(2).Select(p =>
        {
            // Set through IDictionary so each row holds Name and Marks as keys matching the
            // columns' Field names.
            IDictionary<string, object?> row = new System.Dynamic.ExpandoObject();
            row["Name"] = p.Name;
            row["Marks"] = p.Marks;
            return (System.Dynamic.ExpandoObject)row;
        }).ToList();
        var grid = Render<ScomsGridView<System.Dynamic.ExpandoObject>>(p => p
            .Add(x => x.DataSource, rows)
            .AddChildContent<GridColumn>(c => c.Add(x => x.Field, "Name").Add(x => x.Heading, "Name"))
            .AddChildContent<GridColumn>(c => c.Add(x => x.Field, "Marks").Add(x => x.Heading, "Marks").Add(x => x.ShowAggregate, true)));

        // GetVisibleData adds a total row after the two data rows: Name null, and Marks summed as
        // a decimal, 1 + 98 = 99.
        var exported = grid.Instance.GetVisibleData().Cast<IDictionary<string, object?>>().ToList();

        Assert.Equal(new object?[] { "Pupil 1", "Pupil 2", null }, exported.Select(r => r["Name"]));
        Assert.Equal(99m, exported[2]["Marks"]);
    }
}
