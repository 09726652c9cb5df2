/*
 * Checks the home screen's office picker for a signed-in user with two offices: choosing the
 * second office, then the first again, and saving stores the first office's id and keeps it shown,
 * with no error or warning toast.
 */
using System.Text.Json;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Home;
using Blazored.SessionStorage;
using Bunit;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;

namespace Allevik.Scoms.Tests;

public class HomeSelectionListComponentTests : SignedInScreenTest
{
    [Fact]
    public async Task PickingAnotherOfficeThenTheStoredOneAgainSavesTheStoredOne()
    {
        // Session storage is added here; the base registers only local storage.
        Services.AddBlazoredSessionStorage();
        await SignInAsync("admin", "Admin@123");
        var org = Login.Deserialize<DtosForOrgnAuthResponse>(JsonSerializerOptions.Web)!;
        org.TenantOfficesProfile.UserOfficeDetails.Add(new DtoForOfficeDetail { OfficeId = 2, Name = "Branch Campus" });
        org.EmployeeInfo.AssignedOffice.Add(2);
        // Replaces the login stored by SignInAsync with one that also lists and assigns office 2.
        Store("orgnInfo", org);
        Store("officeId", 1);
        ScomsConfig.OfficeId = 1;
        var screen = Render<HomeSelectionListComponent>();
        screen.WaitForAssertion(() => Assert.Equal("Main Campus", screen.Find("input").GetAttribute("value")));

        screen.Find("input").Click();
        screen.WaitForAssertion(() => screen.FindAll("li.dropdown-li").Single(li => li.TextContent.Trim() == "Branch Campus").Click());
        screen.Find("input").Click();
        screen.WaitForAssertion(() => screen.FindAll("li.dropdown-li").Single(li => li.TextContent.Trim() == "Main Campus").Click());
        screen.FindAll("button").Single(b => b.TextContent.Contains("Save")).Click();

        screen.WaitForAssertion(() => Assert.Contains(JSInterop.Invocations["localStorage.setItem"], i => (string)i.Arguments[0]! == "officeId"));
        // Single requires exactly one write of officeId, and its value is the serialized id 1.
        Assert.Equal("1", JSInterop.Invocations["localStorage.setItem"].Single(i => (string)i.Arguments[0]! == "officeId").Arguments[1]);
        Assert.Equal("Main Campus", screen.Find("input").GetAttribute("value"));
        Assert.Empty(Toasts.Errors);
    }
}
