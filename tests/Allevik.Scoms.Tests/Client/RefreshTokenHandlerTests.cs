/*
 * Tests the refresh token handler through DI. A DispatchProxy serves as the auth service and
 * answers only RefreshTokenAsync, the stored token is served through bUnit's JS interop, and the
 * stub handler sits inside the handler as the actual sender. The stub accepts only the token
 * "new", which makes every first attempt fail with 401.
 */
using Blazored.LocalStorage;
using Bunit;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using Microsoft.Extensions.DependencyInjection;
using System.Net;
using System.Reflection;

namespace Allevik.Scoms.Tests;

public class RefreshTokenHandlerTests : BunitContext
{
    /// <summary>An auth client whose only working call is the token refresh.</summary>
    public class RefreshOnlyAuthService : DispatchProxy
    {
        public Func<DtosForOrgnAuthResponse> Refresh { get; set; } = null!;

        /// <summary>
        /// Any call other than the refresh throws, so the test fails if the handler uses any other
        /// member of the service.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) =>
            targetMethod!.Name == nameof(IAuthService.RefreshTokenAsync) ? Task.FromResult(Refresh()) : throw new NotSupportedException();
    }

    [Fact]
    public async Task SendsTheStoredTokenAndOn401RetriesOnceWithTheRefreshedToken()
    {
        var refreshes = 0;
        var authService = DispatchProxy.Create<IAuthService, RefreshOnlyAuthService>();
        ((RefreshOnlyAuthService)(object)authService).Refresh = () => new DtosForOrgnAuthResponse { IsAuthSuccessful = ++refreshes == 1, Token = "new" };
        Services.AddBlazoredLocalStorage();
        Services.AddScoped(_ => authService);
        Services.AddScoped<RefreshTokenHandler>();
        JSInterop.Setup<string>("localStorage.getItem", "authToken").SetResult("old");
        // Any request without the token "new" gets 401.
        var stub = new ClientStubHandler(request => new HttpResponseMessage(
            request.Headers.Authorization?.Parameter == "new" ? HttpStatusCode.OK : HttpStatusCode.Unauthorized));
        var handler = Services.GetRequiredService<RefreshTokenHandler>();
        // The handler forwards its requests to the stub, which records the token sent on each
        // attempt.
        handler.InnerHandler = stub;
        var client = new HttpClient(handler) { BaseAddress = new Uri("http://school.test/") };

        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("general/api/1/Years/years")).StatusCode);
        Assert.Equal(["GET /general/api/1/Years/years old", "GET /general/api/1/Years/years new"], stub.Sent);

        // A refresh that fails hands back the original 401 without a second try.
        stub.Sent.Clear();
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("general/api/1/Years/years")).StatusCode);
        Assert.Equal(["GET /general/api/1/Years/years old"], stub.Sent);
        // One refresh per 401: the first led to the retry, the second failed, and the failed one
        // caused no further send.
        Assert.Equal(2, refreshes);
    }
}
