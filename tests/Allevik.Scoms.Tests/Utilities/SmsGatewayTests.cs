/*
 * Runs the app's SmsService against an in-process SmsGateway host built by WebApplicationFactory,
 * after signing in and saving an SMS token on the school's client record. The gateway is
 * configured with 3 credits for "school-token" and a report page size of 1, so credits and pages
 * can be traced with small numbers. SmsServiceAsync has to run first in each test: it signs in,
 * saves the token, and points ScomsConfig.SmsBaseUrl at the gateway before it builds the service
 * on the gateway's own HttpClient.
 */
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Services;
using Blazored.LocalStorage;
using CYRODEX.Client.Interface.Auth;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests.Utilities;

/// <summary>SMS through the app's SmsService against the gateway stand-in in-process, with the token of the school's
/// client record (read over the API stand-in) and the gateway's starting credits for it.</summary>
public class SmsGatewayTests : SignedInScreenTest
{
    /// <summary>
    /// The settings become gateway configuration: the key "Credits:school-token" gives that token 3
    /// credits, and ReportPageSize 1 puts one SMS on each report page.
    /// </summary>
    private readonly WebApplicationFactory<SmsGateway.Program> gateway = new WebApplicationFactory<SmsGateway.Program>()
        .WithWebHostBuilder(b => b.UseSetting("Credits:school-token", "3").UseSetting("ReportPageSize", "1"));

    [Fact]
    public async Task ASendIsKeptCountedAgainstTheCreditsAndListedByTheReport()
    {
        var sms = await SmsServiceAsync("school-token");

        var sent = await sms.SendSmsAsync(["9800000001", "9841000000"], "School closes early today.");

        Assert.False(sent.Error, sent.Message);
        Assert.Equal(["9800000001", "9841000000"], sent.Data!.Valid.Select(v => v.Mobile));
        var credit = await sms.SmsCreditCheckAsync();
        // 3 credits minus 2 numbers sent leaves 1 available, and TotalSmsSent counts both numbers.
        Assert.Equal((1, 2), (credit.AvailableCredit, credit.TotalSmsSent));
        var (first, second) = (await sms.GetSmsReportAsync(1), await sms.GetSmsReportAsync(2));
        Assert.Equal((2, 2), (first.TotalPage, second.TotalPage));
        // With one row per page, the two sends fill pages 1 and 2, and each page reports 2 pages
        // in total; the second number comes back first, so the report lists them in reverse order
        // of the send list.
        Assert.Equal(["9841000000", "9800000001"], first.Data.Concat(second.Data).Select(s => s.Receiver));
        Assert.All(first.Data.Concat(second.Data), s => Assert.Equal("School closes early today.", s.Message));
    }

    [Fact]
    public async Task MoreNumbersThanCreditsAndAnUnknownTokenAreRefused()
    {
        var sms = await SmsServiceAsync("school-token");

        var refused = await sms.SendSmsAsync(["9800000001", "9800000002", "9800000003", "9841000000"], "Hello");

        Assert.True(refused.Error);
        Assert.Contains("credit", refused.Message);
        // Four numbers against 3 credits are refused as a whole: the balance stays at 3 and the
        // report stays empty.
        Assert.Equal(3, (await sms.SmsCreditCheckAsync()).AvailableCredit);
        Assert.Empty((await sms.GetSmsReportAsync(1)).Data);

        // The service built earlier is reused, and the next send carries the changed token, as the
        // "token" refusal shows.
        await SetTokenAsync("unknown-token");
        var stranger = await sms.SendSmsAsync(["9800000001"], "Hello");
        Assert.True(stranger.Error);
        Assert.Contains("token", stranger.Message);
    }

    private async Task<SmsService> SmsServiceAsync(string token)
    {
        await SignInAsync("admin", "Admin@123");
        await SetTokenAsync(token);
        // The app's setting, put back after the test by SignedInScreenTest.
        ScomsConfig.SmsBaseUrl = gateway.Server.BaseAddress.ToString().TrimEnd('/');
        return new SmsService(gateway.CreateClient(), Services.GetRequiredService<ILocalStorageService>(), Services.GetRequiredService<IClientService>());
    }

    /// <summary>The school's SMS token, saved as the client form saves it.</summary>
    private async Task SetTokenAsync(string token)
    {
        var clients = Services.GetRequiredService<IClientService>();
        // Login holds the sign-in response; its OrgnId is the school's id as a string, parsed into
        // the Guid that ClientInfoAsync takes.
        var client = await clients.ClientInfoAsync(Guid.Parse((string)Login["OrgnId"]!));
        client.SmsToken = token;
        await clients.UpdateClientInfoAsync(client);
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        // The gateway host belongs to this test instance and is disposed after the base class has
        // cleaned up.
        if (disposing) gateway.Dispose();
    }
}
