/*
 * Drives library screens under bunit as a signed-in admin over the in-process API, checking what
 * they render, the requests they send (read from Sent) and the toasts they raise. The constructor
 * registers the library clients and gives the config one application whose setup menu has a
 * submenu with Add and Excel actions. Open renders a screen with that submenu's id and URLs, so
 * the screen is opened under that entry. Each test signs in before rendering, since the login is
 * what local storage answers with.
 */
using System.Net.Http.Json;
using Allevik.Scoms.Library.Components.Overview;
using Allevik.Scoms.Library.Components.Reports;
using Allevik.Scoms.Library.Components.Setup;
using Allevik.Scoms.Shared.Services;
using CYRODEX.Shared.Scoms.Library;
using Allevik.Scoms.Shared.Services.Library;
using Allevik.Scoms.Shared;
using Bunit;
using CYRODEX.Shared.Dtos.Auth;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

public class LibraryScreenTests : SignedInScreenTest
{
    /// <summary>
    /// Static, so the permission entry and the parameters Open passes carry one id in every test of
    /// the class.
    /// </summary>
    private static readonly Guid SubMenuId = Guid.NewGuid();

    public LibraryScreenTests()
    {
        // Each class in the client's namespace goes in under every interface it has; the base
        // constructor ran first, so for a contract it also registered, this later AddScoped is
        // what a single resolve returns.
        foreach (var type in typeof(PublisherClient).Assembly.GetTypes().Where(t => t.Namespace == typeof(PublisherClient).Namespace && t.IsClass))
            foreach (var contract in type.GetInterfaces())
                Services.AddScoped(contract, type);
        // The base class snapshots ScomsConfig's writable statics before this runs and restores
        // them on Dispose, so this value ends with the test.
        ScomsConfig.OfficeApplicationsPermissions =
        [
            new OfficeApplicationsPermission
            {
                // The ButtonClass values are what the tests click by: btn-add opens the entry
                // panel, btn-excel starts the export.
                Application = new ApplicationDto { Url = "/library", Key = "library" },
                ApplicationMenus = [new DtoForMainMenus { Url = "/setup", Key = "setup", IsActive = true, ShowInNavMenu = true,
                    ApplicationSubMenus = [new DtoForSubMenus { SubMenuId = SubMenuId, IsActive = true,
                        Actions = [new DtoForActions { Title = "Add", Function = "OnAddBtnClicked", ButtonClass = "btn-add" },
                            new DtoForActions { Title = "Excel", Function = "ExportToExcelAsync", ButtonClass = "btn-excel" }] }] }]
            }
        ];
    }

    /// <summary>
    /// Blazor rejects a parameter the component does not declare, so each screen opened here must
    /// take SubMenuId, ApplicationUrl and MenuUrl.
    /// </summary>
    private IRenderedComponent<DynamicComponent> Open(Type screen) =>
        Render<DynamicComponent>(p => p.Add(x => x.Type, screen).Add(x => x.Parameters, new Dictionary<string, object>
            { ["SubMenuId"] = SubMenuId, ["ApplicationUrl"] = "library", ["MenuUrl"] = "setup" }));

    [Theory]
    [InlineData(typeof(AuthorsComponent), "Munamadan Prakashan")]
    [InlineData(typeof(PublishersComponent), "Ekta Books")]
    public async Task AddingFromTheSetupScreenSavesClosesThePanelAndListsTheNewName(Type screen, string name)
    {
        await SignInAsync("admin", "Admin@123");
        // Answers arrive off the renderer's thread, as on a device.
        AnswerLater = true;

        var cut = Open(screen);
        cut.WaitForAssertion(() => cut.Find("button.btn-add").Click());
        // Each screen names its box by a different placeholder; the comma selector matches either.
        const string nameBox = "input[placeholder='Author'], input[placeholder='Name']";
        cut.WaitForAssertion(() => cut.Find(nameBox).Input(name));
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Add").Click();

        // The panel closes and the list shows the new name, with no toast of an exception on the way.
        cut.WaitForAssertion(() =>
        {
            // One retry holds both checks, so they must pass on the same render; no box means the
            // panel closed.
            Assert.Empty(cut.FindAll(nameBox));
            Assert.Contains(cut.FindAll("td"), td => td.TextContent.Trim() == name);
        });
        // Errors also collects warnings.
        Assert.Empty(Toasts.Errors);
    }

    [Theory]
    [InlineData(typeof(TopMembersComponent), "gettopmembers")]
    [InlineData(typeof(TrendingSectorsComponent), "gettoptrendingsectors")]
    public async Task TheReportsGraphViewDrawsAChart(Type report, string request)
    {
        await SignInAsync("admin", "Admin@123");

        var cut = Open(report);
        // Sent holds method and unescaped path with query, so a substring of the path finds the
        // report's request.
        cut.WaitForAssertion(() => Assert.Contains(Sent, s => s.Contains(request)));
        cut.WaitForAssertion(() => cut.Find("input[placeholder='View Type']").Click());
        cut.WaitForAssertion(() => cut.FindAll("li.dropdown-li").First(li => li.TextContent.Contains("Graph")).Click());

        cut.WaitForAssertion(() => Assert.Single(cut.FindAll("canvas")));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task PublisherEntrySavesTheNewPublisher()
    {
        await SignInAsync("admin", "Admin@123");
        PublisherEntryComponent.PublisherDialogResult? closed = null;

        var screen = Render<PublisherEntryComponent>(p => p.Add(c => c.OnClose, r => closed = r));
        screen.WaitForAssertion(() => Assert.NotEmpty(screen.FindAll("input")));
        screen.FindAll("input")[0].Input("Ekta Books");
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Add").Click();

        // Assert.True fails on a null status, so this retries until OnClose has run with true.
        screen.WaitForAssertion(() => Assert.True(closed?.Status));
        screen.WaitForAssertion(() => Assert.Contains("New publisher added successfully", Toasts.Successes));
        // A plain factory client has no Recorder, so this read stays out of Sent.
        var saved = await Api.CreateClient().GetFromJsonAsync<List<DtoForPublisher>>("library/api/1/Publisher/getpublishers");
        Assert.Contains(saved!, x => x.Name == "Ekta Books");
    }

    [Fact]
    public async Task PublisherEntryOfAPublisherNoLongerThereOpensWithoutFields()
    {
        await SignInAsync("admin", "Admin@123");

        // 999 names a publisher that is not there; nothing here waits on OnClose.
        var screen = Render<PublisherEntryComponent>(p => p.Add(c => c.PublisherId, 999).Add(c => c.OnClose, _ => { }));

        // Waiting on the heading puts the next two checks after loading.
        screen.WaitForAssertion(() => Assert.Contains("Edit Publisher", screen.Markup));
        Assert.Empty(screen.FindAll("input"));
        Assert.True(screen.FindAll("button").Single(b => b.TextContent.Trim() == "Update").HasAttribute("disabled"));
    }

    [Fact]
    public async Task BookRequestsExportHoldsTheRequestsOfEveryPage()
    {
        AnswerLater = true;
        // Page size 2 over the three requests below gives two pages: two rows, then one.
        JSInterop.Setup<int>("calculatePageSize").SetResult(2);
        var export = RecordingStub.Add<Allevik.Scoms.Shared.Interface.IExportService>(Services);
        await SignInAsync("admin", "Admin@123");
        foreach (var memberId in new[] { 1, 2, 3 })
            await Api.CreateClient().PostAsJsonAsync("library/api/1/BookRequest/SubmitBookRequest", new DtoForBookRequest { DetailId = 1, MemberId = memberId });

        var screen = Open(typeof(Allevik.Scoms.Library.Requests.BookRequestsComponent));
        screen.WaitForAssertion(() => Assert.Equal(2, screen.FindAll("tbody tr").Count));
        var grid = screen.FindComponent<Allevik.Scoms.Shared.Components.Grid.ScomsGridView<DtoForBookRequest>>();
        // Raised on the renderer's dispatcher, as the pager's own callback would be.
        await grid.InvokeAsync(() => grid.Instance.OnPageChanged.InvokeAsync(2));
        screen.WaitForAssertion(() => Assert.Single(screen.FindAll("tbody tr")));
        screen.Find("button.btn-excel").Click();

        // Args[1] of the one export call holds the rows; three means every page's requests were
        // exported, not just the row on screen.
        screen.WaitForAssertion(() => Assert.Equal(3, ((IEnumerable<object>)export.Calls.Single(c => c.Name == "ExportToExcelAsync").Args[1]).Count()));
        // The grid shows the page it showed before the export.
        screen.WaitForAssertion(() => Assert.Single(screen.FindAll("tbody tr")));
    }

    [Fact]
    public async Task OverviewLoadsFromTheApi()
    {
        await SignInAsync("admin", "Admin@123");
        // One of the seeded book's two copies is lent out.
        await Api.CreateClient().PostAsJsonAsync("library/api/1/BookFlow/issuebook", new DtoForBookFlow { BookId = 1, MemberId = 1 });

        var screen = Render<LibraryOverviewComponent>();
        screen.WaitForAssertion(() => Assert.Contains("GET /library/api/1/LibraryOverview/getlibraryoverview", Sent));
        // Books, copies, issued, on loan, available, authors, publishers, languages, categories, sectors, sub sectors, editors.
        screen.WaitForAssertion(() => Assert.Equal(["1", "2", "1", "1", "1", "1", "1", "2", "1", "0", "0", "0"], screen.FindAll("h2").Select(h => h.TextContent.Trim())));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task TrendingBooksAsksForTheTopTenOfThisMonth()
    {
        await SignInAsync("admin", "Admin@123");

        var screen = Render<TrendingBooksComponent>();
        // StartsWith pins top=10 as the first query parameter.
        screen.WaitForAssertion(() => Assert.Contains(Sent, s => s.StartsWith("GET /library/api/1/LibraryOverview/gettoptrendingbooks?top=10&")));
        // Sent holds the query unescaped, so the date compares as NepaliDate.Now writes it.
        Assert.Contains($"toDate={NepDate.NepaliDate.Now}", Sent.Single(s => s.Contains("gettoptrendingbooks")));
        Assert.Empty(Toasts.Errors);

        // The graph view draws the same books.
        await screen.InvokeAsync(() => screen.Instance.ViewType = Allevik.Scoms.Shared.Enums.ViewType.Graph);
        // Setting ViewType above does not re-render, hence this Render before the chart is looked
        // up.
        screen.Render();
        Assert.NotNull(screen.FindComponent<Allevik.Scoms.Shared.Components.Chart.ScomsChart<DtoForTrendingBooks>>().Instance.DataSource);
    }
}
