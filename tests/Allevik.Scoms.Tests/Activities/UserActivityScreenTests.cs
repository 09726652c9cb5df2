/*
 * Renders the user activity screen after signing in and checks the queries it sends for the
 * organisation's activity as the date filter changes. Requests reads the sent URLs under their
 * lock and parses each user-activity query. Span turns a query's fromDate and toDate into the
 * width of the range. Each test checks that width and the number of requests after driving the
 * filter's inputs and Apply button.
 */
using System.Web;
using Allevik.Scoms.Activities.Components;
using Allevik.Scoms.Shared.Components.Calendar;
using Bunit;
using NepDate;

namespace Allevik.Scoms.Tests;

public class UserActivityScreenTests : SignedInScreenTest
{
    [Fact]
    public async Task DateFilterReloadsTheOrganisationsActivityForTheChosenRange()
    {
        await SignInAsync("admin", "Admin@123");
        var screen = Render<UserActivityComponent>();
        // The first render loads once by itself, for about an hour; the minute either side absorbs
        // the clock moving during the load.
        screen.WaitForAssertion(() => Assert.Single(Requests()));
        Assert.Equal((string)Login["OrgnId"]!, Requests()[0]["tenantId"]);
        Assert.InRange(Span(Requests()[0]), TimeSpan.FromMinutes(59), TimeSpan.FromMinutes(61));

        screen.Find("button.date-filter-btn").Click();
        screen.FindAll("label").Single(l => l.TextContent == "Last 7 Days").ParentElement!.QuerySelector("input")!.Change("Last7Days");
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Apply").Click();

        screen.WaitForAssertion(() => Assert.Equal(2, Requests().Count));
        Assert.InRange(Span(Requests()[1]), TimeSpan.FromDays(7) - TimeSpan.FromMinutes(1), TimeSpan.FromDays(7) + TimeSpan.FromMinutes(1));
        Assert.Contains("Last 7 Days", screen.Markup);
    }

    [Fact]
    public async Task ACustomRangeTakesItsToDayWholeAndAPresetAfterItEndsNow()
    {
        await SignInAsync("admin", "Admin@123");
        var screen = Render<UserActivityComponent>();
        screen.WaitForAssertion(() => Assert.Single(Requests()));

        screen.Find("button.date-filter-btn").Click();
        screen.FindAll("label").Single(l => l.TextContent == "Custom").ParentElement!.QuerySelector("input")!.Change("Custom");
        foreach (var picker in screen.FindComponents<DatePickerComponent>())
            await picker.InvokeAsync(() => picker.Instance.OnSelect.InvokeAsync(NepaliDate.Now.ToString()));
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Apply").Click();
        screen.WaitForAssertion(() => Assert.Equal(2, Requests().Count));
        Assert.Equal(TimeSpan.FromDays(1) - TimeSpan.FromSeconds(1), Span(Requests()[1]));
        // The sign-in of today is listed.
        screen.WaitForAssertion(() => Assert.Contains("Login successful", screen.Markup));

        screen.Find("button.date-filter-btn").Click();
        screen.FindAll("label").Single(l => l.TextContent == "Last 24 Hours").ParentElement!.QuerySelector("input")!.Change("Last24Hours");
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Apply").Click();
        screen.WaitForAssertion(() => Assert.Equal(3, Requests().Count));
        // A preset chosen after a custom range again ends now, so today's sign-in still falls
        // inside it.
        Assert.InRange(Span(Requests()[2]), TimeSpan.FromHours(24) - TimeSpan.FromMinutes(1), TimeSpan.FromHours(24) + TimeSpan.FromMinutes(1));
        screen.WaitForAssertion(() => Assert.Contains("Login successful", screen.Markup));
    }

    private List<System.Collections.Specialized.NameValueCollection> Requests()
    {
        // A URL without '?' is parsed whole, since IndexOf gives −1 and the slice starts at 0.
        lock (Sent) return Sent.Where(s => s.Contains("AuditTrial/useractivity")).Select(s => HttpUtility.ParseQueryString(s[(s.IndexOf('?') + 1)..])).ToList();
    }

    private static TimeSpan Span(System.Collections.Specialized.NameValueCollection query) =>
        DateTime.Parse(query["toDate"]!) - DateTime.Parse(query["fromDate"]!);
}
