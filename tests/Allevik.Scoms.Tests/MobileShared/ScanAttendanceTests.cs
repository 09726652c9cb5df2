using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Allevik.Mobile.Shared.XamlPages.Scanner;
using Allevik.Scoms.Mobile.Components.Component;
using Allevik.Scoms.Mobile.Config;
using Allevik.Scoms.Mobile.Enum;
using Allevik.Scoms.Mobile.State;
using Allevik.Scoms.Shared;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using ZXing.Net.Maui;
using ZXing.Net.Maui.Controls;

namespace Allevik.Scoms.Tests;

/// <summary>Scan Bar Code on the staff profile, on the stand-ins: the app's own Application as the host stand-in
/// creates it, the scanner page the profile pushes onto its window, a code shown to the camera stand-in.</summary>
public class ScanAttendanceTests : SignedInScreenTest
{
    public ScanAttendanceTests()
    {
        Services.AddScoped<SetTitleState>();
        Services.AddScoped<MenuSearchState>();
        // ScomsConfig is static and shared across tests, so ??= fills only values no earlier test
        // set, while the plain assignments force what this flow needs.
        ScomsConfig.ColorPalette ??= new ColorPalette();
        ScomsConfig.DevTenantId ??= Guid.Empty.ToString();
        ScomsConfig.OfficeId = 1;
        ScomsConfig.UserYear = 1;
        ScomsMobileConfig.MobileUserType = MobileUserType.Staff;
    }

    [Fact]
    public async Task CodeShownToTheCameraSavesTheStudentsAttendance()
    {
        AnswerLater = true;
        await SignInAsync("admin", "Admin@123");
        ScomsConfig.OfficeApplicationsPermissions = await Api.CreateClient().GetFromJsonAsync<List<CYRODEX.Shared.Dtos.Auth.OfficeApplicationsPermission>>(
            $"authorization/api/1/Permissions/userpermissions?userId={Login["UserId"]}&tenantId={Login["OrgnId"]}&productId={Guid.Empty}&officeId=1");
        ((IApplication)new Allevik.Scoms.Mobile.App()).CreateWindow(null);
        var profile = Render<UserProfileComponent>();

        // False shows no reader takes the code before the card is clicked; the same call after the
        // click returns true because the pushed Scanner took it.
        Assert.False(Camera.Show(new BarcodeResult("4006381333931", BarcodeFormat.Code128)));
        profile.WaitForAssertion(() => profile.FindAll(".card").First(c => c.TextContent.Contains("Scan Bar Code")).Click());
        var window = Application.Current!.Windows[0].Page!;
        Assert.IsType<Scanner>(((NavigationPage)window.Navigation.ModalStack[^1]).RootPage);
        Assert.True(Camera.Show(new BarcodeResult("4006381333931", BarcodeFormat.Code128)));

        profile.WaitForAssertion(() => Assert.Contains("Attendance submitted successfully", Toasts.Successes));
        Assert.Contains("GET /scomsinfo/api/1/studentinfoes/studentinfobybarcode?uniqueidentity=4006381333931", Sent);
        var saved = Assert.Single((await Api.CreateClient().GetFromJsonAsync<JsonArray>("scomsinfo/api/1/Attendance/attendances?studentID=1"))!);
        Assert.Equal("Present", (string?)saved!["remarks"]);
        Assert.Empty(Toasts.Errors);
    }
}
