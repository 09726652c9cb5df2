/*
 * Drives the Login page under bUnit against the base test's backend, covering sign-in, failed
 * attempts and parent registration. Each case is checked through navigation, toasts and the local
 * storage writes recorded by JS interop. SignIn puts every attempt through the same form: it
 * navigates to the login address, renders a fresh page, fills the first two visible inputs and
 * clicks Login.
 */
using System.Text.Json.Nodes;
using Allevik.Scoms.Auth.Pages;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.ClientInfoDetector;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Shared.Services.ClientInfoDetector;
using Blazored.SessionStorage;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

public class LoginPageTests : SignedInScreenTest
{
    /// <summary>
    /// Adds session storage, client info detection and encryption to the base test's services.
    /// </summary>
    public LoginPageTests()
    {
        Services.AddBlazoredSessionStorage();
        Services.AddScoped<IClientInfoDetector, ClientInfoDetector>();
        Services.AddScoped<IEncryptionService, EncryptionService>();
    }

    private IRenderedComponent<Login> SignIn(string user, string password)
    {
        // Navigating first leaves the address on the login page, so a failed attempt can be seen
        // to stay there.
        Services.GetRequiredService<NavigationManager>().NavigateTo("authentication/login");
        var page = Render<Login>();
        // Visually hidden inputs are skipped, which makes the first visible box the user name and
        // the second the password.
        page.FindAll("input:not(.visually-hidden)")[0].Input(user);
        page.FindAll("input:not(.visually-hidden)")[1].Input(password);
        page.FindAll("button").First(b => b.TextContent.Trim() == "Login").Click();
        return page;
    }

    [Fact]
    public void SignInStoresTheSessionAndLandsOnHome()
    {
        var page = SignIn("admin", "Admin@123");

        page.WaitForAssertion(() => Assert.Equal("http://localhost/", Services.GetRequiredService<NavigationManager>().Uri));
        Assert.Empty(Toasts.Errors);
        // Exactly one orgnInfo write is expected, and its value is the session as a JSON string.
        var stored = JSInterop.Invocations["localStorage.setItem"].Single(i => (string)i.Arguments[0]! == "orgnInfo");
        var session = JsonNode.Parse((string)stored.Arguments[1]!)!;
        Assert.True((bool)session["IsAuthSuccessful"]!);
        // UserId must be the seeded admin's id, and a non-empty token must be stored with the auth
        // token key written as well.
        Assert.Equal("0f5a7c1e-1111-4a5b-9c01-000000000001", (string)session["UserId"]!);
        Assert.NotEmpty((string)session["Token"]!);
        Assert.Contains(JSInterop.Invocations["localStorage.setItem"], i => (string)i.Arguments[0]! == "authToken");
    }

    [Fact]
    public void WrongPasswordAndEmptyUserNameShowTheirMessages()
    {
        var page = SignIn("admin", "wrong");
        page.WaitForAssertion(() => Assert.Equal(["Invalid username or password"], Toasts.Errors));
        // A failed sign-in must not store a session.
        Assert.DoesNotContain(JSInterop.Invocations, i => i.Identifier == "localStorage.setItem" && (string)i.Arguments[0]! == "orgnInfo");

        // Clearing the errors means the next check sees only the empty user name message.
        Toasts.Errors.Clear();
        SignIn("", "Admin@123").WaitForAssertion(() => Assert.Equal(["Username is required"], Toasts.Errors));
        Assert.Equal("http://localhost/authentication/login", Services.GetRequiredService<NavigationManager>().Uri);
        // After a failed attempt the button must read Login again rather than Processing.
        Assert.Equal("Login", page.FindAll("button").First(b => b.TextContent.Trim() is "Login" or "Processing").TextContent.Trim());
    }

    [Fact]
    public async Task CreatePasswordRegistersTheParentsMobileNumberWhichThenSignsInAsTheParent()
    {
        // As MauiProgram does at start: the app's client record decides whether parents may register.
        ScomsConfig.ClientInfo = (await Services.GetRequiredService<CYRODEX.Client.Interface.Auth.IClientService>().ScomsClientListAsync()).Single();
        // Registration on the login page follows the single client record's EnableCreateUser flag,
        // and the Create button below must be there.
        ScomsConfig.EnableParentRegistrationOnLoginPage = ScomsConfig.ClientInfo.EnableCreateUser;
        var page = Render<Login>();
        page.FindAll("button").Single(b => b.TextContent.Trim().StartsWith("Create")).Click();
        var boxes = page.FindAll("input:not(.visually-hidden)");
        // The boxes are the mobile number, the password and its confirmation. A password of
        // "short" must fail the password rules before the stronger one is tried.
        boxes[0].Input("9800000003");
        boxes[1].Input("short");
        boxes[2].Input("short");
        page.FindAll("button").Single(b => b.TextContent.Trim() == "Register").Click();
        page.WaitForAssertion(() => Assert.StartsWith("Password must contain", Toasts.Errors.LastOrDefault()));

        page.FindAll("input:not(.visually-hidden)")[1].Input("Parent@1234");
        page.FindAll("input:not(.visually-hidden)")[2].Input("Parent@1234");
        page.FindAll("button").Single(b => b.TextContent.Trim() == "Register").Click();
        page.WaitForAssertion(() => Assert.Contains("User has been registered successfully", Toasts.Successes));

        // SignIn renders a new Login page. The wait still runs through the first page's handle,
        // but it only checks navigation.
        SignIn("9800000003", "Parent@1234");
        page.WaitForAssertion(() => Assert.Equal("http://localhost/", Services.GetRequiredService<NavigationManager>().Uri));
        var session = JSInterop.Invocations["localStorage.setItem"].Last(i => (string)i.Arguments[0]! == "orgnInfo");
        // The last session written must carry ParentId 1, which shows the registered number signed
        // in as that parent.
        Assert.Equal(1, (int)JsonNode.Parse((string)session.Arguments[1]!)!["ParentId"]!);
    }
}
