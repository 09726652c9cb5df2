using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Mvc.Testing;

namespace Allevik.Scoms.Tests;

public class ApiStandInTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    private const string Stops = "/general/api/1/BusRouteStop/";

    [Fact]
    public async Task StoreKeepsWritesFiltersReadsAndDeletes()
    {
        var http = factory.CreateClient();

        var saved = await (await http.PostAsJsonAsync(Stops + "submitbusroutestop", new[]
        {
            new { id = 0, routeId = 3, busStopId = 7 },
            new { id = 0, routeId = 4, busStopId = 8 },
        })).Content.ReadFromJsonAsync<JsonObject>();
        Assert.True((bool)saved!["IsSuccess"]!);

        var route3 = await http.GetFromJsonAsync<JsonArray>(Stops + "busstopsbyroute?routeId=3");
        var stop = Assert.Single(route3!)!.AsObject();
        var id = (int)stop["id"]!;
        Assert.True(id > 0);

        await http.PutAsJsonAsync(Stops + "updatedpickupanddroptime", new { id, pickupTime = "07:30" });
        var updated = await http.GetFromJsonAsync<JsonObject>($"{Stops}getbusroutestop?Id={id}");
        Assert.Equal("07:30", (string?)updated!["pickupTime"]);
        Assert.Equal(7, (int)updated["busStopId"]!);

        var deleted = await (await http.DeleteAsync($"{Stops}deletebusroutestop?id={id}")).Content.ReadFromJsonAsync<JsonObject>();
        Assert.True((bool)deleted!["IsSuccess"]!);
        Assert.Empty((await http.GetFromJsonAsync<JsonArray>(Stops + "busstopsbyroute?routeId=3"))!);
        Assert.Single((await http.GetFromJsonAsync<JsonArray>(Stops + "busstopsbyroute?routeId=4"))!);
        Assert.Equal(HttpStatusCode.NotFound, (await http.GetAsync("/general/api/1/NoSuch/path")).StatusCode);
    }

    [Fact]
    public async Task LoginChecksPasswordAndAnswersWithMenus()
    {
        var http = factory.CreateClient();
        const string login = "/authorization/api/1/Account/login";

        var wrong = await http.PostAsJsonAsync(login, new { userName = "admin", password = "nope" });
        Assert.Equal(HttpStatusCode.Unauthorized, wrong.StatusCode);
        var failure = await wrong.Content.ReadFromJsonAsync<JsonObject>();
        Assert.False((bool)failure!["IsAuthSuccessful"]!);
        Assert.False(string.IsNullOrEmpty((string?)failure["Message"]));

        var auth = await (await http.PostAsJsonAsync(login, new { userName = "admin", password = "Admin@123" })).Content.ReadFromJsonAsync<JsonObject>();
        Assert.True((bool)auth!["IsAuthSuccessful"]!);
        Assert.Equal(3, ((string)auth["Token"]!).Split('.').Length);
        var subMenu = auth["Applications"]![0]!["ApplicationMenus"]![0]!["ApplicationSubMenus"]![0]!;
        Assert.False(string.IsNullOrEmpty((string?)subMenu["components"]![0]!["componentName"]));

        var refreshed = await (await http.PostAsJsonAsync("/authorization/api/1/Account/refreshtoken", new { refreshToken = (string)auth["RefreshToken"]! }))
            .Content.ReadFromJsonAsync<JsonObject>();
        Assert.Equal("admin", (string?)refreshed!["UserName"]);
    }
}
