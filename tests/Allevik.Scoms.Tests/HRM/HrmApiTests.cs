using System.Net.Http.Json;
using CYRODEX.Client.Services.HRM;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM;
using Microsoft.AspNetCore.Mvc.Testing;

namespace Allevik.Scoms.Tests;

/// <summary>What the API stand-in keeps and composes for the HRM screens, through the app's clients.</summary>
public class HrmApiTests : IDisposable
{
    private readonly WebApplicationFactory<Program> factory = new();
    private HttpClient Http => factory.CreateClient();

    public void Dispose() => factory.Dispose();

    [Fact]
    public async Task LeaveRequestsOfADateRangeAreThoseRequestedInIt()
    {
        var leaves = new CYRODEX.Client.Services.General.LeaveRequestClient(Http);
        // Requested today, as the leave screens send it, for next week.
        var (today, from, to) = (NepDate.NepaliDate.Now, NepDate.NepaliDate.Now.AddDays(7).ToString(), NepDate.NepaliDate.Now.AddDays(10).ToString());
        await leaves.SubmitLeaveRequestAsync(new CYRODEX.Shared.HRM.Leave.DtoForLeaveRequest { RequesterId = 1, FromDate = from, ToDate = to, RequestedDate = DateTime.UtcNow });

        var monthStart = new NepDate.NepaliDate(today.Year, today.Month, 1).ToString();
        Assert.Single(await leaves.GetLeaveRequestsByDateRangeAndApproverAsync(monthStart, today.ToString(), 2), l => l.FromDate == from);
        Assert.DoesNotContain(await leaves.GetLeaveRequestsByDateRangeAsync(from, to), l => l.FromDate == from);
    }
}
