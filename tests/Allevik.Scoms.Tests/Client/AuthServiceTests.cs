/*
 * Tests the client auth service against the stub handler and bUnit's JS interop, which records the
 * localStorage calls made by Blazored.LocalStorage. The stub returns the current answer string and
 * keeps every request body in bodies, so each step sets answer before calling the service. Stored
 * joins the recorded calls of one interop identifier into "key=value" strings, so a test can check
 * what was written or removed and in what order.
 */
using Blazored.LocalStorage;
using Bunit;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Services.Auth;
using CYRODEX.Shared.Dtos.Auth;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using System.Net;
using System.Text;

namespace Allevik.Scoms.Tests;

public class AuthServiceTests : BunitContext
{
    /// <summary>
    /// A token in three dot-separated parts whose payload carries only a Teacher role,
    /// base64-encoded with the padding trimmed.
    /// </summary>
    private static readonly string Token = "e30." + Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"role\":\"Teacher\"}")).TrimEnd('=') + ".sig";
    private string answer = "{}";
    private readonly List<string> bodies = [];
    private readonly IAuthService authService;
    private readonly ClientStubHandler api;

    public AuthServiceTests()
    {
        // In Loose mode, JS calls without a setup return defaults and are still recorded, so
        // storage writes need no setup.
        JSInterop.Mode = JSRuntimeMode.Loose;
        api = new ClientStubHandler(request =>
        {
            bodies.Add(request.Content?.ReadAsStringAsync().Result ?? "");
            return ClientStubHandler.Json(HttpStatusCode.OK, answer);
        });
        Services.AddBlazoredLocalStorage();
        Services.AddScoped<AuthenticationStateProvider, AuthStateProvider>();
        Services.AddScoped(_ => api.Client());
        Services.AddScoped<IAuthService, AuthService>();
        authService = Services.GetRequiredService<IAuthService>();
    }

    private List<string> Stored(string identifier) =>
        JSInterop.Invocations.Where(i => i.Identifier == identifier).Select(i => string.Join("=", i.Arguments)).ToList();

    [Fact]
    public async Task LoginKeepsASuccessfulSessionAndLogoutEndsIt()
    {
        AuthenticationState? state = null;
        Services.GetRequiredService<AuthenticationStateProvider>().AuthenticationStateChanged += async task => state = await task;

        answer = "{\"isAuthSuccessful\":false,\"message\":\"Wrong password\"}";
        Assert.Equal("Wrong password", (await authService.LoginAsync(new DtoForUserLogin())).Message);
        // A failed login writes nothing to storage and returns the server's message.
        Assert.Empty(Stored("localStorage.setItem"));

        answer = $"{{\"isAuthSuccessful\":true,\"token\":\"{Token}\"}}";
        await authService.LoginAsync(new DtoForUserLogin());
        // A successful login writes orgnInfo first and authToken second, and the stored token is
        // the one the server returned.
        Assert.Equal(["orgnInfo", "authToken"], Stored("localStorage.setItem").Select(s => s.Split('=')[0]));
        Assert.Contains(Token, Stored("localStorage.setItem")[1]);
        // state was set by the AuthenticationStateChanged handler, which shows that login raised
        // the event with the token's role.
        Assert.True(state!.User.IsInRole("Teacher"));

        await authService.LogoutAsync();
        // Logout removes the two keys in the reverse of the order they were written, then signals
        // an anonymous user.
        Assert.Equal(["authToken", "orgnInfo"], Stored("localStorage.removeItem"));
        Assert.False(state.User.Identity!.IsAuthenticated);
    }

    [Fact]
    public async Task RefreshAndLogoutSendTheStoredRefreshToken()
    {
        // The refresh token comes from the stored orgnInfo JSON.
        JSInterop.Setup<string>("localStorage.getItem", "orgnInfo").SetResult("{\"RefreshToken\":\"r-1\",\"Token\":\"old\"}");
        answer = $"{{\"isAuthSuccessful\":true,\"token\":\"{Token}\"}}";

        var result = await authService.RefreshTokenAsync("k");

        Assert.Equal(Token, result.Token);
        Assert.Contains(Token, Stored("localStorage.setItem").Single(s => s.StartsWith("authToken")));

        answer = "{\"isSuccess\":true}";
        await authService.LogoutAsync();

        // The refresh call carries no bearer token and passes its key in the query. Logout sends
        // the refreshed token, so the refresh stored it and logout used it.
        Assert.Equal(["POST /authorization/api/1/Account/refreshtoken?key=k", $"POST /authorization/api/1/Account/logout {Token}"], api.Sent);
        // Both request bodies carry the refresh token read from storage.
        Assert.All(bodies, body => Assert.Contains("\"refreshToken\":\"r-1\"", body));
    }
}
