/*
 * Tests how the in-process server answers generic requests: bus route stop writes, reads, filters,
 * partial updates and deletes, unknown paths, and sign-in and token refresh. Each test creates its
 * own factory in a using block, so nothing carries over between tests. The sign-in test resolves
 * the app's AuthService through a bUnit container rather than calling HTTP directly.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Blazored.LocalStorage;
using Bunit;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Services.Auth;
using CYRODEX.Client.Services.General;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

/// <summary>
/// Every test here disposes its own factory at the end of its using scope.
/// </summary>
public class ApiStandInTests
{
    private const string Stops = "/general/api/1/BusRouteStop/";

    [Fact]
    public async Task BusRouteStopClientWritesReadsBackAndDeletes()
    {
        using var factory = new WebApplicationFactory<Program>();
        var client = new BusRouteStopClient(factory.CreateClient());

        // Two empty stops are saved in one request, and the reply's Id of 2 is then used as the
        // key of a stored stop.
        var saved = await client.SubmitBusRouteStopAsync([new DtoForBusRouteStop(), new DtoForBusRouteStop()]);
        Assert.True(saved!.IsSuccess);
        Assert.Equal(2, saved.Id);
        Assert.Equal(2, (await client.BusRouteStopsAsync()).Count);
        Assert.NotNull(await client.BusRouteStopAsync((short)saved.Id));

        Assert.True((await client.DeleteBusRouteStopAsync((short)saved.Id))!.IsSuccess);
        Assert.Single(await client.BusRouteStopsAsync());
        // A second delete of the same id must report failure, because the stop is already gone.
        Assert.False((await client.DeleteBusRouteStopAsync((short)saved.Id))!.IsSuccess);
    }

    [Fact]
    public async Task ReadsFilterByQueryFieldsAndUpdatesMerge()
    {
        using var factory = new WebApplicationFactory<Program>();
        var http = factory.CreateClient();
        // Both stops are posted with id 0, so the server must assign ids itself.
        await http.PostAsJsonAsync(Stops + "submitbusroutestop", new[]
        {
            new { id = 0, routeId = 3, busStopId = 7 },
            new { id = 0, routeId = 4, busStopId = 8 },
        });

        var stop = Assert.Single((await http.GetFromJsonAsync<JsonArray>(Stops + "busstopsbyroute?routeId=3"))!)!;
        var id = (int)stop["id"]!;
        // The PUT sends only id and pickupTime. The following read shows the other stored fields,
        // such as busStopId 7, kept as they were.
        await http.PutAsJsonAsync(Stops + "updatedpickupanddroptime", new { id, pickupTime = "07:30" });
        var updated = await http.GetFromJsonAsync<JsonObject>($"{Stops}getbusroutestop?Id={id}");
        Assert.Equal("07:30", (string?)updated!["pickupTime"]);
        Assert.Equal(7, (int)updated["busStopId"]!);
        // A routeId of 0 is expected to return both stops, rather than the stops of a route
        // numbered 0.
        Assert.Equal(2, (await http.GetFromJsonAsync<JsonArray>(Stops + "busstopsbyroute?routeId=0"))!.Count);
        Assert.Equal(HttpStatusCode.NotFound, (await http.GetAsync("/general/api/1/NoSuch/path")).StatusCode);
    }

    [Fact]
    public async Task AuthServiceSignsInSeededUsersOnly()
    {
        using var factory = new WebApplicationFactory<Program>();
        using var context = new BunitContext();
        // Loose JS interop lets local storage calls go through without each one being set up.
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        context.Services.AddBlazoredLocalStorage();
        context.Services.AddScoped<AuthenticationStateProvider, AuthStateProvider>();
        // AuthService gets its HttpClient from the factory, so it signs in against the in-process
        // server.
        context.Services.AddScoped(_ => factory.CreateClient());
        context.Services.AddScoped<IAuthService, AuthService>();
        var auth = context.Services.GetRequiredService<IAuthService>();

        var failure = await auth.LoginAsync(new DtoForUserLogin { UserName = "admin", Password = "nope" });
        Assert.False(failure.IsAuthSuccessful);
        Assert.False(string.IsNullOrEmpty(failure.Message));

        foreach (var (user, password) in new[] { ("admin", "Admin@123"), ("teacher", "Teacher@123"), ("parent", "Parent@123") })
        {
            var result = await auth.LoginAsync(new DtoForUserLogin { UserName = user, Password = password });
            Assert.True(result.IsAuthSuccessful);
            // A signed token is expected to have three dot-separated segments, in the shape of a
            // JWT.
            Assert.Equal(3, result.Token.Split('.').Length);
            Assert.NotNull(result.TenantOfficesProfile);
        }
    }

    [Fact]
    public async Task LoginAnswersWithMenusAndRefreshes()
    {
        using var factory = new WebApplicationFactory<Program>();
        var http = factory.CreateClient();

        var auth = await (await http.PostAsJsonAsync("/authorization/api/1/Account/login", new { userName = "admin", password = "Admin@123" })).Content.ReadFromJsonAsync<JsonObject>();
        // The top-level keys are PascalCase while the nested component keys are camelCase, so each
        // lookup uses the casing the login reply actually has.
        var subMenu = auth!["Applications"]![0]!["ApplicationMenus"]![0]!["ApplicationSubMenus"]![0]!;
        Assert.False(string.IsNullOrEmpty((string?)subMenu["components"]![0]!["componentName"]));
        Assert.False(string.IsNullOrEmpty((string?)subMenu["components"]![0]!["type"]));

        var refreshed = await (await http.PostAsJsonAsync("/authorization/api/1/Account/refreshtoken", new { refreshToken = (string)auth["RefreshToken"]! }))
            .Content.ReadFromJsonAsync<JsonObject>();
        Assert.Equal("admin", (string?)refreshed!["UserName"]);
        // A refresh token that was never issued must get a 401 instead of a new session.
        Assert.Equal(HttpStatusCode.Unauthorized, (await http.PostAsJsonAsync("/authorization/api/1/Account/refreshtoken", new { refreshToken = "stale" })).StatusCode);
    }
}
