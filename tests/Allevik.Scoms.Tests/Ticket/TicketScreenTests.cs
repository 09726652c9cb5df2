/*
 * Opens the ticket screen as a signed-in teacher and checks three things: which issue-report
 * requests it sends, that refresh keeps the chosen filter, and that raising a ticket saves it,
 * closes the form and reloads the list. Each test registers IssueReportService and signs in before
 * rendering TicketComponent. The last test lets answers arrive off the renderer's thread, to show
 * that the screen hands its updates back to that thread.
 */
using Allevik.Scoms.Shared.Interface.IssueReport;
using Allevik.Scoms.Shared.Services.IssueReport;
using Allevik.Scoms.Ticket.Components;
using System.Text.Json;
using Bunit;
using CYRODEX.Shared.Dtos.Auth;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

public class TicketScreenTests : SignedInScreenTest
{
    [Fact]
    public async Task StaffWithoutAdminRoleListOnlyTheirOwnTickets()
    {
        Services.AddScoped<IIssueReportService, IssueReportService>();
        await SignInAsync("teacher", "Teacher@123");

        var screen = Render<TicketComponent>();
        screen.WaitForAssertion(() => Assert.Contains("No records to display", screen.Markup));
        // Without an admin role, only userissues is requested, with the signed-in user's id from
        // Login, and the request for all issues must never be sent.
        Assert.Contains($"GET /communication/api/1/IssueReports/userissues?userId={Login["UserId"]}", Sent);
        Assert.DoesNotContain(Sent, s => s.Contains("IssueReports/getissues"));
    }

    [Fact]
    public async Task RefreshKeepsTheChosenFilter()
    {
        Services.AddScoped<IIssueReportService, IssueReportService>();
        await SignInAsync("teacher", "Teacher@123");

        var screen = Render<TicketComponent>();
        screen.WaitForAssertion(() => screen.Find("input[placeholder='Filter']").Click());
        screen.FindAll("li.dropdown-li").Single(li => li.TextContent.Trim() == "Mentioned").Click();
        screen.WaitForAssertion(() => Assert.Contains(Sent, s => s.Contains("IssueReports/mentioneduserissues")));
        screen.FindAll("button").First(b => b.InnerHtml.Contains("fa-refresh")).Click();

        // Two mentioned requests (one from choosing the filter, one from refresh) alongside a
        // single userissues request (from the first load) show that refresh kept Mentioned.
        screen.WaitForAssertion(() => Assert.Equal(2, Sent.Count(s => s.Contains("IssueReports/mentioneduserissues"))));
        Assert.Single(Sent, s => s.Contains("IssueReports/userissues"));
    }

    [Fact]
    public async Task RaisingATicketSavesItClosesTheFormAndReloadsTheTickets()
    {
        Services.AddScoped<IIssueReportService, IssueReportService>();
        await SignInAsync("teacher", "Teacher@123");
        // The editor's HTML is read through JS interop, so the Quill call is answered with a fixed
        // body.
        JSInterop.Setup<string>("QuillFunctions.getQuillHTML", _ => true).SetResult("<p>The printer in room 4 jams.</p>");
        // Answers arrive off the renderer's thread, as on a device.
        AnswerLater = true;

        // The application is given, as a module's Support screen gives it.
        var screen = Render<TicketComponent>(p => p.Add(c => c.TenantIssueType, Guid.NewGuid()).Add(c => c.DisableIssueDropdown, true));
        screen.WaitForAssertion(() => Assert.Contains("No records to display", screen.Markup));
        // The form's read of the sign-in is answered later too, off the renderer's thread, as a device's web view answers it.
        var signIn = JSInterop.Setup<string>("localStorage.getItem", "orgnInfo");
        screen.FindAll("button").First(b => b.InnerHtml.Contains("fa-plus")).Click();
        // SetResult runs on a thread-pool thread, so the form resumes off the renderer's thread
        // after reading the sign-in. Login is turned into DtosForOrgnAuthResponse and back into
        // JSON with web options.
        await Task.Run(() => signIn.SetResult(JsonSerializer.Serialize(Login.Deserialize<DtosForOrgnAuthResponse>(JsonSerializerOptions.Web))));
        screen.WaitForAssertion(() => screen.Find("textarea[placeholder='Title']").Input("Printer jams"));
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Create").Click();

        // The form hands its close to the list on the renderer's thread: it closes and the list is read again.
        screen.WaitForAssertion(() =>
        {
            Assert.Empty(screen.FindAll("textarea[placeholder='Title']"));
            // Two userissues requests, the first load and the reload after saving, show that the
            // list was read again.
            Assert.Equal(2, Sent.Count(s => s.Contains("IssueReports/userissues")));
        });
        Assert.Contains("POST /communication/api/1/IssueReports/createissue", Sent);
        Assert.Contains("Ticket created successfully", Toasts.Successes);
        // Changing render state off the renderer's thread makes Blazor raise an error naming the
        // Dispatcher, so the absence of such a toast shows the form switched back first.
        Assert.DoesNotContain(Toasts.Errors, e => e.Contains("Dispatcher"));
    }
}
