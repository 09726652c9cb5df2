using System.Net.Http.Json;
using Allevik.Scoms.Auth.Components.Client;
using Allevik.Scoms.Auth.Components.Roles;
using Allevik.Scoms.Auth.Components.Support;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Interface.IssueReport;
using Allevik.Scoms.Shared.Services.IssueReport;
using Bunit;
using CYRODEX.Shared.Dtos.Auth;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

public class AuthScreenTests : SignedInScreenTest
{
    private static readonly Guid Tenant = Guid.Parse("5b0c8e0e-2f4c-4f1e-9a59-3c7d1b2a6e01");

    public AuthScreenTests() => ScomsConfig.ColorPalette ??= new ColorPalette();

    [Fact]
    public async Task ClientFormStopsAtTheFirstMissingRequiredField()
    {
        await SignInAsync("admin", "Admin@123");

        var form = Render<ClientFormComponent>();
        form.WaitForAssertion(() => Assert.Contains("Organization Type", form.Markup));
        form.FindAll("button").Single(b => b.TextContent.Trim() == "Next").Click();
        Assert.Equal(["Organization type is required"], Toasts.Errors);

        form.FindAll("input").First(i => i.GetAttribute("placeholder") == "Organization Type").Click();
        form.FindAll("li").First(li => li.TextContent.Trim() == "Academic").Click();
        form.FindAll("button").Single(b => b.TextContent.Trim() == "Next").Click();
        Assert.Equal("Organization name is required", Toasts.Errors[^1]);
    }

    [Fact]
    public async Task ProcessPaymentNeedsAnAmountAndDescriptionThenPostsTheTenantsPayment()
    {
        await SignInAsync("admin", "Admin@123");
        bool? closed = null;

        var panel = Render<ProcessTenantPaymentEntryComponent>(p => p
            .Add(c => c.TenantId, Tenant).Add(c => c.Balance, 1200m).Add(c => c.OnClose, r => closed = r));
        Assert.True(panel.FindAll("button").Single(b => b.TextContent.Trim() == "Process Payment").HasAttribute("disabled"));
        panel.FindAll("input[type=number]")[1].Change("500");
        Assert.True(panel.FindAll("button").Single(b => b.TextContent.Trim() == "Process Payment").HasAttribute("disabled"));
        panel.Find("textarea").Input("Baishakh fee");
        panel.FindAll("button").Single(b => b.TextContent.Trim() == "Process Payment").Click();

        panel.WaitForAssertion(() => Assert.True(closed));
        Assert.Contains("POST /authorization/api/1/TenantTransactions/paymentprocessing", Sent);
        Assert.Contains("Payment processed successfully.", Toasts.Successes);
    }

    [Fact]
    public async Task SecuritySupportListsTheSignedInUsersTickets()
    {
        Services.AddScoped<IIssueReportService, IssueReportService>();
        await SignInAsync("teacher", "Teacher@123");

        var screen = Render<SecuritySupport>(p => p.Add(c => c.ApplicationUrl, "security"));
        screen.WaitForAssertion(() => Assert.Contains("No records to display", screen.Markup));
        Assert.Contains($"GET /communication/api/1/IssueReports/userissues?userId={Login["UserId"]}", Sent);
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task RoleUsersAddsTheChosenUserToTheRole()
    {
        await SignInAsync("admin", "Admin@123");
        var role = Guid.NewGuid();

        var screen = Render<RoleUsersComponent>(p => p.Add(c => c.TenantId, Tenant).Add(c => c.RoleId, role).Add(c => c.Title, "Users of Accountant"));
        screen.WaitForAssertion(() => Assert.Contains("Users of Accountant", screen.Markup));
        screen.FindAll("button").First(b => b.InnerHtml.Contains("fa-plus")).Click();
        screen.WaitForAssertion(() => screen.Find("span.rounded-circle").Click());
        screen.FindAll("li").First(li => li.TextContent.Trim() == "Tara Teacher").Click();
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Add").Click();

        screen.WaitForAssertion(() => Assert.Contains("User added to role successfully", Toasts.Successes));
        var saved = await Api.CreateClient().GetFromJsonAsync<List<TenantUserRolesDto>>($"authorization/api/1/TenantRoleUsers/gettenantroleusers?tenantId={Tenant}&roleId={role}");
        Assert.Equal(Guid.Parse("0f5a7c1e-1111-4a5b-9c01-000000000002"), Assert.Single(saved!).UserId);
    }
}
