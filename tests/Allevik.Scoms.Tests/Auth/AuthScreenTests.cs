/*
 * Drives the Auth screens in bUnit against a signed-in test base, checking the markup they render,
 * the HTTP requests recorded in Sent, and the toasts raised. Each test signs in through
 * SignInAsync before rendering, and some first seed records with direct posts through
 * Api.CreateClient() so the screen has data to load. Static ScomsConfig values (permissions,
 * restricted roles, product, fiscal year, dev tenant) are set per test before rendering, because
 * the components read them while loading. Panels that report back through an EventCallback<bool>
 * are hosted inside Opener, which prints the answer so a test can wait for it.
 */
using System.Net.Http.Json;
using Allevik.Scoms.Auth.Components.Client;
using Allevik.Scoms.Auth.Components.Roles;
using Allevik.Scoms.Auth.Components.Overview;
using Allevik.Scoms.Auth.Components.Support;
using Allevik.Scoms.Auth.Components.Users;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Shared.Interface.IssueReport;
using Allevik.Scoms.Shared.Services.IssueReport;
using Bunit;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Allevik.Scoms.Tests;

/// <summary>
/// Inherits sign-in, the recorded requests, toasts, the login values and the API host from
/// SignedInScreenTest; every test here awaits SignInAsync before rendering a component.
/// </summary>
public class AuthScreenTests : SignedInScreenTest
{
    /// <summary>
    /// The tenant the signed-in admin belongs to: tests expect it in the tenantId of the screens'
    /// requests and use it when seeding records.
    /// </summary>
    private static readonly Guid Tenant = Guid.Parse("5b0c8e0e-2f4c-4f1e-9a59-3c7d1b2a6e01");

    /// <summary>
    /// Runs before each test, so every render gets the same authorization services and a color
    /// palette.
    /// </summary>
    public AuthScreenTests()
    {
        // ??= assigns only when the static palette is still null, so a palette set earlier in the
        // process is kept.
        ScomsConfig.ColorPalette ??= new ColorPalette();
        // AddAuthorizationCore registers its services with TryAdd, so any earlier
        // IAuthorizationService has to be removed first or it would still be the one resolved.
        Services.RemoveAll<IAuthorizationService>();
        Services.AddAuthorizationCore();
        Services.AddCascadingAuthenticationState();
    }

    [Fact]
    public async Task UsersListsTheTenantsUsersAndRegistersTheEnteredMobileNumber()
    {
        await SignInAsync("admin", "Admin@123");

        var subMenuId = Guid.NewGuid();
        // The users screen builds its action buttons from this config: the SubMenuId matches the
        // one passed at render, and the "/auth" and "/users" urls match ApplicationUrl and
        // MenuUrl, so "Add User" renders with the btn-add class clicked below.
        ScomsConfig.OfficeApplicationsPermissions =
        [
            new OfficeApplicationsPermission
            {
                Application = new ApplicationDto { Url = "/auth" },
                ApplicationMenus = [new DtoForMainMenus { Url = "/users", ApplicationSubMenus = [new DtoForSubMenus { SubMenuId = subMenuId,
                    Actions = [new DtoForActions { Title = "Add User", Function = "OnAddBtnClicked", ButtonClass = "btn-add" }] }] }]
            }
        ];

        // WaitForAssertion retries until the asynchronously loaded list shows Tara Teacher.
        var screen = Render<UserComponent>(p => p.Add(c => c.SubMenuId, subMenuId).Add(c => c.ApplicationUrl, "auth").Add(c => c.MenuUrl, "users"));
        screen.WaitForAssertion(() => Assert.Contains("Tara Teacher", screen.Markup));
        Assert.Contains($"GET /authorization/api/1/Account/userinfoes?tenantId={Tenant}", Sent);
        screen.Find("button.btn-add").Click();
        // Register stays disabled while the mobile number is empty.
        Assert.True(screen.FindAll("button").Single(b => b.TextContent.Trim() == "Register").HasAttribute("disabled"));
        screen.Find("input[placeholder='Mobile No.']").Input("9800000004");
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Register").Click();

        screen.WaitForAssertion(() => Assert.Contains("User registered successfully", Toasts.Successes));
        Assert.Contains("POST /authorization/api/1/userregister/register", Sent);
        Assert.Empty(Toasts.Errors);
        // The registered user is listed by the name of the staff member of that number.
        screen.WaitForAssertion(() => Assert.Contains("Dipak Driver", screen.Markup));
    }

    [Fact]
    public async Task UsersFilterByUserTypeAndDeviceTypeTogether()
    {
        await SignInAsync("admin", "Admin@123");

        // Rendered with no parameters, so no permission config is needed for the list and its
        // filters.
        var screen = Render<UserComponent>();
        screen.WaitForAssertion(() => Assert.Contains("Tara Teacher", screen.Markup));
        screen.Find("input[placeholder='User Type']").Click();
        screen.FindAll("li").First(li => li.TextContent.Trim() == "Parent").Click();
        Assert.Contains("Pawan Parent", screen.Markup);
        Assert.DoesNotContain("Tara Teacher", screen.Markup);

        screen.Find("input[placeholder='Device Type']").Click();
        screen.FindAll("li").First(li => li.TextContent.Trim() == "Android").Click();
        // Pawan Parent, who passed the Parent filter, disappears once Android is also picked, so
        // the two filters narrow together instead of the second replacing the first.
        Assert.DoesNotContain("Pawan Parent", screen.Markup);
    }

    [Fact]
    public async Task UserActivityOpensTheActivityReportOfTheRowsUser()
    {
        await SignInAsync("admin", "Admin@123");

        var screen = Render<UserComponent>(p => p.Add(c => c.ShowStaticActions, true));
        // The click sits inside WaitForAssertion so it is retried until the row and its history
        // button have rendered.
        screen.WaitForAssertion(() => screen.FindAll("tr").First(r => r.TextContent.Contains("Tara Teacher"))
            .QuerySelectorAll("button").First(b => b.InnerHtml.Contains("fa-history")).Click());
        screen.WaitForAssertion(() => Assert.Contains("Activity Report of Tara Teacher", screen.Markup));
        // The activity report is requested by user name, and for Tara Teacher that is the mobile
        // number 9800000002.
        Assert.Contains("GET /authorization/api/1/Reports/activity?userName=9800000002", Sent);
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task UserOverviewAsksForTheTenantsCounts()
    {
        await SignInAsync("admin", "Admin@123");

        var screen = Render<UserOverview>();
        screen.WaitForAssertion(() => Assert.Contains("Total Parents", screen.Markup));
        Assert.Contains($"GET /authorization/api/1/Reports/overview?tenantId={Tenant}", Sent);
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task ClientFormStopsAtTheFirstMissingRequiredField()
    {
        await SignInAsync("admin", "Admin@123");

        var form = Render<ClientFormComponent>();
        form.WaitForAssertion(() => Assert.Contains("Organization Type", form.Markup));
        form.FindAll("button").Single(b => b.TextContent.Trim() == "Next").Click();
        // Assert.Equal on a one-item list shows that an empty form raises only the first missing
        // field's error, not one error per field.
        form.WaitForAssertion(() => Assert.Equal(["Organization type is required"], Toasts.Errors));

        form.FindAll("input").First(i => i.GetAttribute("placeholder") == "Organization Type").Click();
        form.FindAll("li").First(li => li.TextContent.Trim() == "Academic").Click();
        form.FindAll("button").Single(b => b.TextContent.Trim() == "Next").Click();
        // After Academic is picked, the newest error (index ^1) moves on to the next required
        // field.
        form.WaitForAssertion(() => Assert.Equal("Organization name is required", Toasts.Errors[^1]));
    }

    [Fact]
    public async Task ProcessPaymentNeedsAnAmountAndDescriptionThenPostsTheTenantsPayment()
    {
        await SignInAsync("admin", "Admin@123");
        // Answers arrive off the renderer's thread, as on a device.
        AnswerLater = true;

        // Opener passes TenantId and Balance through to the panel and binds its "OnClose"
        // EventCallback<bool>, so the panel's answer shows up as "Answer: True".
        var screen = Render<Opener<ProcessTenantPaymentEntryComponent>>(p => p.Add(c => c.Callback, "OnClose")
            .Add(c => c.Parameters, new() { ["TenantId"] = Tenant, ["Balance"] = 1200m }));
        // With no amount entered the button is disabled.
        Assert.True(screen.FindAll("button").Single(b => b.TextContent.Trim() == "Process Payment").HasAttribute("disabled"));
        // The amount is the second number input on the panel.
        screen.FindAll("input[type=number]")[1].Change("500");
        // An amount alone does not enable it; the description is also required.
        Assert.True(screen.FindAll("button").Single(b => b.TextContent.Trim() == "Process Payment").HasAttribute("disabled"));
        screen.Find("textarea").Input("Baishakh fee");
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Process Payment").Click();

        // The opening screen hears the payment on the renderer's thread and shows it.
        screen.WaitForAssertion(() => Assert.Contains("Answer: True", screen.Markup));
        // Payment needs both fields; once both are set, a click posts to paymentprocessing.
        Assert.Contains("POST /authorization/api/1/TenantTransactions/paymentprocessing", Sent);
        Assert.Contains("Payment processed successfully.", Toasts.Successes);
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task OrganizationProfileUpdateSavesTheClientAndTellsTheOpeningScreen()
    {
        var client = Guid.NewGuid();
        await SignInAsync("admin", "Admin@123");
        // Seeds the client the form will load, with the fields the update form shows.
        await Api.CreateClient().PostAsJsonAsync("authorization/api/1/client/scomsclientregister", new DtoForScomsClientRegister
        {
            OrgnId = client, OrgnType = OrgnTypes.Academic, OrgnName = "Allevik Demo School", StateId = 3, DistrictId = 27, CityName = "Kathmandu",
            Email = "office@allevik.test", ContactPerson = "Asha Admin", CPMobileNo = "9800000001", ParentModifyDate = DateTime.Today,
        });
        // As in the payment test, answers arrive off the renderer's thread.
        AnswerLater = true;

        // An Id together with OrganizationUpdateProfile = true opens the form on the existing
        // client, with an Update button instead of the Next steps.
        var screen = Render<Opener<ClientFormComponent>>(p => p.Add(c => c.Callback, "OnSubmit")
            .Add(c => c.Parameters, new() { ["Id"] = client, ["OrganizationUpdateProfile"] = true }));
        // Waits until the form has loaded the seeded client before clicking Update.
        screen.WaitForAssertion(() => Assert.Equal("Allevik Demo School", screen.Find("input[placeholder='Organization Name']").GetAttribute("value")));
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Update").Click();

        screen.WaitForAssertion(() => Assert.Contains("Answer: True", screen.Markup));
        Assert.Contains("PUT /authorization/api/1/client/updateclientinfo", Sent);
        Assert.Contains("Client updated successfully", Toasts.Successes);
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task SecuritySupportListsTheSignedInUsersTickets()
    {
        // The support screen's issue service is registered only for this test.
        Services.AddScoped<IIssueReportService, IssueReportService>();
        await SignInAsync("teacher", "Teacher@123");

        var screen = Render<SecuritySupport>(p => p.Add(c => c.ApplicationUrl, "security"));
        screen.WaitForAssertion(() => Assert.Contains("No records to display", screen.Markup));
        // Tickets are requested for the signed-in user's id, read from the login result.
        Assert.Contains($"GET /communication/api/1/IssueReports/userissues?userId={Login["UserId"]}", Sent);
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task RolesRefuseARestrictedNameAndAddTheNewRole()
    {
        // Static config read by the roles screen when it checks a new name.
        ScomsConfig.RestrictedRoles = ["Super Admin", "Orgn Admin"];
        await SignInAsync("admin", "Admin@123");

        var screen = Render<RolesComponent>(p => p.Add(c => c.ShowStaticActions, true));
        screen.WaitForAssertion(() => Assert.Contains($"GET /authorization/api/1/TenantRoles/gettenantroles?tenantId={Tenant}", Sent));
        screen.FindAll("button").First(b => b.InnerHtml.Contains("fa-plus")).Click();
        // Lowercase "orgn admin" is still refused, so the check against RestrictedRoles ignores
        // case.
        screen.Find("input[placeholder='Role Name']").Input("orgn admin");
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Add").Click();
        // Assert.Single also checks that the refusal raised exactly one error.
        screen.WaitForAssertion(() => Assert.StartsWith("Unable to create default roles", Assert.Single(Toasts.Errors)));

        // The same open dialog is reused: a new name is typed over the refused one and submitted
        // again.
        screen.Find("input[placeholder='Role Name']").Input("Accountant");
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Add").Click();
        screen.WaitForAssertion(() => Assert.Contains("Accountant", screen.Find("table").TextContent));
        screen.WaitForAssertion(() => Assert.Contains("Role added successfully", Toasts.Successes));
    }

    [Fact]
    public async Task RolePermissionsShowTheProductsMenusAndSaveForTheRole()
    {
        ScomsConfig.RestrictedRoles = ["Super Admin", "Orgn Admin"];
        // A fresh product id for each test, read from static config by the permissions screen.
        ScomsConfig.CurrentProductId = Guid.NewGuid().ToString();
        await SignInAsync("admin", "Admin@123");
        // Seeds a role in the signed-in tenant so the roles table has a Clerk row to open.
        await Api.CreateClient().PostAsJsonAsync("authorization/api/1/TenantRoles/createtenantrole",
            new TenantRolesDto { RoleName = "Clerk", TenantId = Tenant, IsActive = true, UpdatedDate = DateTime.UtcNow });

        var screen = Render<RolesComponent>(p => p.Add(c => c.ShowStaticActions, true));
        // The shield button on the Clerk row opens that role's permissions, which list the
        // product's menus, such as Human Resource.
        screen.WaitForAssertion(() => screen.FindAll("tr").First(r => r.TextContent.Contains("Clerk"))
            .QuerySelectorAll("button").First(b => b.InnerHtml.Contains("fa-shield-alt")).Click());
        screen.WaitForAssertion(() => Assert.Contains("Human Resource", screen.Markup));
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Save").Click();

        screen.WaitForAssertion(() => Assert.Contains("Permission updated successfully", Toasts.Successes));
        Assert.Contains("POST /authorization/api/1/Permissions/savepermissions", Sent);
    }

    [Fact]
    public async Task RolePermissionsOfTheGivenTenantSaveUnderThatTenant()
    {
        ScomsConfig.RestrictedRoles = ["Super Admin", "Orgn Admin"];
        ScomsConfig.CurrentProductId = Guid.NewGuid().ToString();
        await SignInAsync("admin", "Admin@123");
        // The role is created under a separate client tenant, not the signed-in one.
        var (client, role) = (Guid.NewGuid(), Guid.NewGuid());
        await Api.CreateClient().PostAsJsonAsync("authorization/api/1/TenantRoles/createtenantrole",
            new TenantRolesDto { RoleId = role, RoleName = "Cashier", TenantId = client, IsActive = true, UpdatedDate = DateTime.UtcNow });

        // Passing TenantId makes the roles screen work on that client's roles.
        var screen = Render<RolesComponent>(p => p.Add(c => c.ShowStaticActions, true).Add(c => c.TenantId, client.ToString()));
        screen.WaitForAssertion(() => screen.FindAll("tr").First(r => r.TextContent.Contains("Cashier"))
            .QuerySelectorAll("button").First(b => b.InnerHtml.Contains("fa-shield-alt")).Click());
        screen.WaitForAssertion(() => Assert.Contains("Human Resource", screen.Markup));
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Save").Click();

        screen.WaitForAssertion(() => Assert.Contains("Permission updated successfully", Toasts.Successes));
        var saved = await Api.CreateClient().GetFromJsonAsync<System.Text.Json.Nodes.JsonObject>($"authorization/api/1/Permissions/rolepermissions?roleId={role}");
        // The saved permissions are read back by role id; their tenantId must be the client passed
        // in, not the signed-in Tenant.
        Assert.Equal(client.ToString(), (string?)saved!["tenantId"]);
    }

    [Fact]
    public async Task RoleUsersSetupListsAndAddsTheUsersOfTheClickedRoleInTheSignedInTenant()
    {
        ScomsConfig.RestrictedRoles = ["Super Admin", "Orgn Admin"];
        await SignInAsync("admin", "Admin@123");
        var role = Guid.NewGuid();
        // A role in the signed-in tenant for the setup screen to list.
        await Api.CreateClient().PostAsJsonAsync("authorization/api/1/TenantRoles/createtenantrole",
            new TenantRolesDto { RoleId = role, RoleName = "Librarian", TenantId = Tenant, IsActive = true, UpdatedDate = DateTime.UtcNow });
        AnswerLater = true;

        var screen = Render<RoleUsersSetup>();
        // Clicking the role's row selects it and loads its users, requested with both the tenant
        // and the role id.
        screen.WaitForAssertion(() => screen.FindAll("tr").First(r => r.TextContent.Contains("Librarian")).Click());
        screen.WaitForAssertion(() => Assert.Contains("Users of Librarian", screen.Markup));
        Assert.Contains($"GET /authorization/api/1/TenantRoleUsers/gettenantroleusers?tenantId={Tenant}&roleId={role}", Sent);
        screen.WaitForAssertion(() => screen.FindAll("button").First(b => b.InnerHtml.Contains("fa-plus")).Click());
        // The round span opens the user picker, whose options come from the tenant's user list
        // requested at 320.
        screen.WaitForAssertion(() => screen.Find("span.rounded-circle").Click());
        screen.FindAll("li").First(li => li.TextContent.Trim() == "Tara Teacher").Click();
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Add").Click();

        screen.WaitForAssertion(() => Assert.Contains("User added to role successfully", Toasts.Successes));
        Assert.Contains($"GET /authorization/api/1/Account/userinfoes?tenantId={Tenant}", Sent);
        // Reads the role's users back from the API: exactly one link should exist, tying the
        // picked user to the signed-in tenant.
        var saved = await Api.CreateClient().GetFromJsonAsync<List<TenantUserRolesDto>>($"authorization/api/1/TenantRoleUsers/gettenantroleusers?tenantId={Tenant}&roleId={role}");
        var added = Assert.Single(saved!);
        Assert.Equal((Guid.Parse("0f5a7c1e-1111-4a5b-9c01-000000000002"), Tenant), (added.UserId, added.TenantId));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task TenantTransactionsListTheTenantsTransactionsWithInvoicesInBlue()
    {
        // Static config read by the transactions screen; its FiscalYearId of 1 matches the
        // FiscalId of the seeded rows and the fiscalId=1 in the request.
        ScomsConfig.DevTenantId = Guid.NewGuid().ToString();
        ScomsConfig.FiscalYearId = 1;
        await SignInAsync("admin", "Admin@123");
        // Seeds one invoice and one payment for the tenant so that each row color can be checked.
        foreach (var (no, type) in new[] { ("INV-7", TenantTransactionType.Invoice), ("RCPT-7", TenantTransactionType.Payment) })
            await Api.CreateClient().PostAsJsonAsync("authorization/api/1/TenantTransactions/generateinvoice",
                new DtoForClientTransaction { TenantId = Tenant, FiscalId = 1, InvoiceNo = no, TransactionType = type, DrAmount = 1000 });

        var screen = Render<TenantTransactionsComponent>(p => p.Add(c => c.TenantId, Tenant));
        screen.WaitForAssertion(() => Assert.Contains("RCPT-7", screen.Markup));
        Assert.Contains($"GET /authorization/api/1/TenantTransactions/transactions?tenantId={Tenant}&fiscalId=1", Sent);
        // Rows are colored by transaction type: invoices #f0f8ff, payments #E0FFE0.
        Assert.Contains("#f0f8ff", screen.FindAll("tr").Single(r => r.TextContent.Contains("INV-7")).GetAttribute("style"));
        Assert.Contains("#E0FFE0", screen.FindAll("tr").Single(r => r.TextContent.Contains("RCPT-7")).GetAttribute("style"));
    }

    [Fact]
    public async Task TenantTransactionsAddressAnInvoiceToThePickedClient()
    {
        // Same static setup as the listing test.
        ScomsConfig.DevTenantId = Guid.NewGuid().ToString();
        ScomsConfig.FiscalYearId = 1;
        await SignInAsync("admin", "Admin@123");
        var api = Api.CreateClient();
        var school = Guid.NewGuid();
        // Two clients, each with the address "<name> Road", so the invoice can show which client's
        // address it took.
        foreach (var (id, name) in new[] { (Tenant, "Everest School"), (school, "Himal Academy") })
            await api.PostAsJsonAsync("authorization/api/1/client/scomsclientregister", new DtoForScomsClientRegister { OrgnId = id, OrgnName = name, Address = name + " Road" });
        // The invoice belongs to the second client only, so it appears after that client is
        // picked.
        await api.PostAsJsonAsync("authorization/api/1/TenantTransactions/generateinvoice",
            new DtoForClientTransaction { TenantId = school, FiscalId = 1, InvoiceNo = "INV-9", TransactionType = TenantTransactionType.Invoice, DrAmount = 1000, MonthId = 1 });

        // No TenantId is passed; ShowClientsDropdown lets the user pick the client instead.
        var screen = Render<TenantTransactionsComponent>(p => p.Add(c => c.ShowClientsDropdown, true));
        screen.WaitForAssertion(() => screen.Find("input[placeholder='Select Client']").Click());
        screen.FindAll("li").First(li => li.TextContent.Trim() == "Himal Academy").Click();
        screen.WaitForAssertion(() => screen.FindAll("tr").Single(r => r.TextContent.Contains("INV-9")).QuerySelector("button")!.Click());

        // bUnit's JSInterop records the htmlStringToPdf call; its first argument, the invoice
        // HTML, must carry the picked client's address.
        screen.WaitForAssertion(() => Assert.Contains("Himal Academy Road", (string)JSInterop.Invocations["htmlStringToPdf"].Single().Arguments[0]!));
    }

    /// <summary>The screen that opens a panel: it shows the panel's answer, rendering again as a parent does.</summary>
    private sealed class Opener<TPanel> : ComponentBase where TPanel : IComponent
    {
        /// <summary>
        /// Name of the panel's EventCallback&lt;bool&gt; parameter that the answer is bound to.
        /// </summary>
        [Parameter] public string Callback { get; set; } = "";
        /// <summary>
        /// Passed to the panel unchanged, one component parameter per entry.
        /// </summary>
        [Parameter] public Dictionary<string, object> Parameters { get; set; } = [];
        /// <summary>
        /// Null until the panel answers, so the paragraph reads "Answer: " with nothing after it.
        /// </summary>
        private bool? answer;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Comes before the panel in the markup, so tests can find the answer text without
            // knowing the panel's layout.
            builder.AddMarkupContent(0, $"<p>Answer: {answer}</p>");
            builder.OpenComponent<TPanel>(1);
            // Each entry uses the same sequence number 2, since they are all added by one loop.
            foreach (var (name, value) in Parameters) builder.AddComponentParameter(2, name, value);
            // The callback targets this component, so invoking it sets answer and triggers a
            // re-render of Opener, as with a real parent.
            builder.AddComponentParameter(3, Callback, EventCallback.Factory.Create<bool>(this, value => answer = value));
            builder.CloseComponent();
        }
    }
}
