/*
 * Supplies Blazor's authentication state from a JWT kept in browser local storage under
 * "authToken", turning its payload into claims. GetAuthenticationStateAsync rebuilds the user from
 * storage whenever the framework asks. The two Notify methods push a new state directly after
 * sign-in or sign-out without reading storage. All paths share ParseClaimsFromJwt, so claim
 * mapping is the same however the state arrives.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Authorization;
using System.Security.Claims;
using System.Text;
using System.Text.Json;

namespace CYRODEX.Client.Helpers;

public class AuthStateProvider(ILocalStorageService localStorageService) : AuthenticationStateProvider
{
    private readonly ILocalStorageService localStorageService = localStorageService;

    public override async Task<AuthenticationState> GetAuthenticationStateAsync()
    {
        var token = await localStorageService.GetItemAsync<string>("authToken").ConfigureAwait(false);
        if (string.IsNullOrWhiteSpace(token))
        {
            // An identity with no authentication type reports IsAuthenticated as false, so a
            // missing or blank token yields an anonymous user.
            return new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity()));
        }
        return new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity(ParseClaimsFromJwt(token), "jwt")));
    }

    public void NotifyUserAuthentication(string token)
    {
        var authenticatedUser = new ClaimsPrincipal(new ClaimsIdentity(ParseClaimsFromJwt(token), "jwt"));
        NotifyAuthenticationStateChanged(Task.FromResult(new AuthenticationState(authenticatedUser)));
    }

    public void NotifyUserLogout()
    {
        NotifyAuthenticationStateChanged(Task.FromResult(new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity()))));
    }

    private static IEnumerable<Claim> ParseClaimsFromJwt(string token)
    {
        // Takes the middle (payload) segment and maps base64url's '-' and '_' back to '+' and '/';
        // a token with no '.' throws here.
        var payload = token.Split('.')[1].Replace('-', '+').Replace('_', '/');
        // Pads to a multiple of four: a 10-character payload gets (4 - 2) % 4 = 2 '=' signs, while
        // a 12-character one gets (4 - 0) % 4 = 0.
        payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
        using var document = JsonDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
        var claims = new List<Claim>();
        foreach (var property in document.RootElement.EnumerateObject())
        {
            // "role" or "roles" become ClaimTypes.Role and "unique_name" becomes ClaimTypes.Name,
            // so role checks and Identity.Name see them; other names are kept as they are.
            var type = property.Name is "role" or "roles" ? ClaimTypes.Role : property.Name is "unique_name" ? ClaimTypes.Name : property.Name;
            // An array such as ["A","B"] becomes one claim per element; other values, nested
            // objects included, become a single claim holding their text.
            if (property.Value.ValueKind == JsonValueKind.Array)
            {
                claims.AddRange(property.Value.EnumerateArray().Select(value => new Claim(type, value.ToString())));
            }
            else
            {
                claims.Add(new Claim(type, property.Value.ToString()));
            }
        }
        return claims;
    }
}
