using Allevik.Scoms.Shared.Interface.IssueReport;
using Allevik.Scoms.Shared.Services.IssueReport;
using Allevik.Scoms.Ticket.Components;
using Bunit;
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
        Assert.Contains($"GET /communication/api/1/IssueReports/userissues?userId={Login["UserId"]}", Sent);
        Assert.DoesNotContain(Sent, s => s.Contains("IssueReports/getissues"));
    }
}
