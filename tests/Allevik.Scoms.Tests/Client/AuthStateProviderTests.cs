/*
 * Tests the authentication state provider on its own, with the stored token served through bUnit's
 * JS interop. Jwt builds a token from a header that names no algorithm and a given payload, so
 * each test controls exactly which claims the provider reads.
 */
using Blazored.LocalStorage;
using Bunit;
using CYRODEX.Client.Helpers;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using System.Text;

namespace Allevik.Scoms.Tests;

public class AuthStateProviderTests : BunitContext
{
    private readonly AuthStateProvider provider;

    public AuthStateProviderTests()
    {
        Services.AddBlazoredLocalStorage();
        provider = new AuthStateProvider(Services.GetRequiredService<ILocalStorageService>());
    }

    private static string Jwt(string payload)
    {
        // Base64url form: padding dropped, and + and / replaced by - and _. The ü in a payload
        // therefore tests both the decoding and the UTF-8 reading.
        static string Encode(string json) => Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        return $"{Encode("{\"alg\":\"none\"}")}.{Encode(payload)}.sig";
    }

    [Fact]
    public async Task StoredTokenGivesItsClaimsAndNoTokenGivesAnAnonymousUser()
    {
        // No stored token gives an unauthenticated user.
        JSInterop.Setup<string>("localStorage.getItem", "authToken").SetResult(null);
        Assert.False((await provider.GetAuthenticationStateAsync()).User.Identity!.IsAuthenticated);

        // A role array in the payload becomes one role claim per entry; unique_name becomes the
        // identity's name.
        JSInterop.Setup<string>("localStorage.getItem", "authToken")
            .SetResult(Jwt("{\"unique_name\":\"admin\",\"role\":[\"Orgn Admin\",\"Teacher\"],\"tenant\":\"ü-1\"}"));
        var user = (await provider.GetAuthenticationStateAsync()).User;

        Assert.True(user.Identity!.IsAuthenticated);
        Assert.Equal("admin", user.Identity.Name);
        Assert.True(user.IsInRole("Orgn Admin") && user.IsInRole("Teacher"));
        Assert.Equal("ü-1", user.FindFirst("tenant")!.Value);
    }

    [Fact]
    public async Task LoginAndLogoutNotifyTheNewState()
    {
        AuthenticationState? notified = null;
        provider.AuthenticationStateChanged += async task => notified = await task;

        // Both notifications are read straight after the call through the handler above, each
        // giving the new state.
        provider.NotifyUserAuthentication(Jwt("{\"role\":\"Parent\"}"));
        Assert.True(notified!.User.IsInRole("Parent"));

        provider.NotifyUserLogout();
        Assert.False(notified.User.Identity!.IsAuthenticated);
    }
}
