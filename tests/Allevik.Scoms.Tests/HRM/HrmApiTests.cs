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

    [Fact]
    public async Task StaffListsCarryTheirColumnsAndBirthdaysTheDesignation()
    {
        var staff = new EmployeeInfoClient(Http);
        await staff.SubmitEmployeeInfoAsync(new StaffMainDto { FirstName = "Hari", LastName = "Shah", OfficeId = 1, StatusId = 1, PositionId = 1, JoinDate = "2080/01/01",
            PanNo = "600123", Gender = GenderTypes.Male, EnrollNo = 7, Dob = "2050" + NepDate.NepaliDate.Now.ToString()[4..] });

        var hari = (await staff.EmployeeInfoesAsync((short)1, (short)1)).Single(s => s.FirstName == "Hari");
        Assert.Equal(("2080/01/01", "600123", GenderTypes.Male, 7), (hari.JoinDate, hari.PanNo, hari.Gender, hari.EnrollNo));
        var today = NepDate.NepaliDate.Now.ToString();
        Assert.Equal("Teacher", (await staff.EmployeesBirthdayAsync(today, today))!.Single(s => s.FirstName == "Hari").PositionName);
    }
}
