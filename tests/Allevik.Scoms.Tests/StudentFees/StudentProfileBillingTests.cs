/*
 * Runs the admin's real menus against the seeded student with Id 1 through the full profile
 * component, covering bill generation and fee receipt, account setup, and the staff fee collection
 * report. OpenSitaAsync signs in, loads the admin's permissions into ScomsConfig and renders the
 * profile with delayed answers. BillAndPayAsync builds on it to bill 3300 and pay it in full. The
 * tests then check the ledger, the stored setup or the report directly against the billing API.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Students.Components.StudentProfile;
using Bunit;
using CYRODEX.Shared.Scoms;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

/// <summary>The seeded student Sita billed and paid from her profile's Transactions tab, with the admin's menus.</summary>
public class StudentProfileBillingTests : SignedInScreenTest
{
    public StudentProfileBillingTests()
    {
        // Registered so the rendered profile can resolve it.
        Services.AddScoped<DynamicLayoutStateHandler>();
        ScomsConfig.ColorPalette ??= new ColorPalette();
        // Gives status code C a label; ??= keeps any list another test has already set.
        ScomsConfig.StudentStatusList ??= new() { ["C"] = "Current" };
        ScomsConfig.DevTenantId ??= Guid.NewGuid().ToString();
    }

    private async Task<IRenderedComponent<StudentProfileComponent>> OpenSitaAsync()
    {
        await SignInAsync("admin", "Admin@123");
        Store("officeId", (short)1);
        Store("userYear", (short)1);
        Store("officeDetails", new DtoForOfficeDetail { OfficeId = 1, vOfficeID = 1, IOfficeID = 1 });
        // The admin's own permissions, fetched for office 1 with the signed-in user and tenant
        // ids, decide which buttons the profile shows.
        ScomsConfig.OfficeApplicationsPermissions = await Api.CreateClient().GetFromJsonAsync<List<CYRODEX.Shared.Dtos.Auth.OfficeApplicationsPermission>>(
            $"authorization/api/1/Permissions/userpermissions?userId={Login["UserId"]}&tenantId={Login["OrgnId"]}&productId={Guid.Empty}&officeId=1");
        // Answers arrive later, off the renderer's thread, as on a device.
        AnswerLater = true;
        // Waiting for Balance: 0 ensures the profile and its ledger have loaded before any click.
        var profile = Render<StudentProfileComponent>(p => p.Add(x => x.Id, 1).Add(x => x.ApplicationUrl, "students").Add(x => x.MenuUrl, "studentprofile"));
        profile.WaitForAssertion(() => Assert.Contains("Balance: 0", profile.Markup));
        return profile;
    }

    /// <summary>
    /// Clicks the first enabled button that matches, retrying until one exists. Extra matches are
    /// allowed and the first one wins.
    /// </summary>
    private static void Click(IRenderedComponent<StudentProfileComponent> profile, Func<AngleSharp.Dom.IElement, bool> which)
    {
        AngleSharp.Dom.IElement? button = null;
        profile.WaitForAssertion(() => button = profile.FindAll("button").First(b => which(b) && !b.HasAttribute("disabled")));
        button!.Click();
    }

    /// <summary>
    /// Locates a button by the icon class of the element inside it.
    /// </summary>
    private static void Click(IRenderedComponent<StudentProfileComponent> profile, string icon) => Click(profile, b => b.QuerySelector($"i.{icon}") != null);

    private static void ClickText(IRenderedComponent<StudentProfileComponent> profile, string text) => Click(profile, b => b.TextContent.Trim() == text);

    /// <summary>Generate Bill for Baishakh, then Fee Receive, from the Transactions tab.</summary>
    private async Task<IRenderedComponent<StudentProfileComponent>> BillAndPayAsync()
    {
        var profile = await OpenSitaAsync();

        // The invoice icon opens the bill dialog, the plus adds the month row, and Yes confirms
        // Generate Bill.
        Click(profile, "fa-file-invoice");
        Click(profile, "fa-plus");
        ClickText(profile, "Generate Bill");
        ClickText(profile, "Yes");
        profile.WaitForAssertion(() => Assert.Contains("Invoice generated successfully", Toasts.Successes));
        // Class One's rates: the monthly tuition for Baishakh and the annual exam fee.
        var ledger = await Api.CreateClient().GetFromJsonAsync<JsonObject>("scomsbilling/api/1/Transactions/transactions?studentId=1&officeId=1");
        // Read straight from the API, independent of the screen: the bill comes to 3300.
        Assert.Equal(3300, (decimal)ledger!["balance"]!);

        // The screen keeps showing its old balance until refreshed.
        Click(profile, "fa-refresh");
        profile.WaitForAssertion(() => Assert.Contains("Balance: 3300", profile.Markup));
        Click(profile, "fa-money-bill");
        profile.WaitForAssertion(() => Assert.Equal("3300", profile.Find("input[placeholder='Net Amount']").GetAttribute("value")));
        // Paying the full 3300 brings the ledger to 0.
        profile.FindAll("input[type=number]").Last().Change(3300);
        ClickText(profile, "Save");
        profile.WaitForAssertion(() => Assert.Contains("Fee payment successful", Toasts.Successes));
        profile.WaitForAssertion(() => Assert.Contains("Balance: 0", profile.Markup));
        return profile;
    }

    [Fact]
    public async Task GenerateBillThenFeeReceiveSettlesTheStudentsLedger()
    {
        await BillAndPayAsync();

        var ledger = await Api.CreateClient().GetFromJsonAsync<JsonObject>("scomsbilling/api/1/Transactions/transactions?studentId=1&officeId=1");
        Assert.Equal(0, (decimal)ledger!["balance"]!);
        // Two ledger rows: the bill debits 3300 and the payment debits nothing.
        Assert.Equal([3300m, 0m], ledger["transactions"]!.AsArray().Select(t => (decimal)t!["drAmount"]!));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task AccountSetupKeepsTheDiscountPercentThroughReopeningAndASecondSave()
    {
        var profile = await OpenSitaAsync();
        // The Tuition Fee row's boxes: Dis(%), Dis Amt, Extra(+), Bond; and its remarks.
        AngleSharp.Dom.IElement Box(int i) => profile.FindAll("tr").First(r => r.TextContent.Contains("Tuition Fee")).QuerySelectorAll("input[type=number]")[i];
        AngleSharp.Dom.IElement Remarks() => profile.FindAll("tr").First(r => r.TextContent.Contains("Tuition Fee")).QuerySelectorAll("input").Last();

        Click(profile, "fa-cog");
        // Retried until the setup rows have rendered.
        profile.WaitForAssertion(() => Box(0).Input(10));
        Remarks().Input("Sibling");
        ClickText(profile, "Save");
        profile.WaitForAssertion(() => Assert.Contains("Account setup updated successfully", Toasts.Successes));

        Click(profile, "fa-cog");
        // Reopening shows the stored 10% and the amount it yields, 250.00, i.e. 10% of a 2500
        // Tuition Fee.
        profile.WaitForAssertion(() => Assert.Equal(["10", "250.00"], new[] { Box(0).GetAttribute("value"), Box(1).GetAttribute("value") }));
        Remarks().Input("Sibling discount");
        ClickText(profile, "Save");
        // The second save must also succeed, counted as a second identical toast.
        profile.WaitForAssertion(() => Assert.Equal(2, Toasts.Successes.Count(t => t == "Account setup updated successfully")));

        var kept = await Api.CreateClient().GetFromJsonAsync<JsonArray>("scomsbilling/api/1/Setup/billsettings?studentId=1&classId=1&yearId=1");
        // The stored row keeps both the percent and the derived 250 discount.
        Assert.Contains(kept!, r => (decimal)r!["discountPercent"]! == 10 && (decimal)r["discount"]! == 250);
    }

    [Fact]
    public async Task TheFeeCollectionReportShowsThePayment()
    {
        await BillAndPayAsync();
        // Set before rendering the report, so it runs for office 1 like the billing above.
        ScomsConfig.OfficeId = 1;

        // Opened as the staff profile's menu opens it.
        var report = Render<Allevik.Scoms.Students.Components.Reports.MaterializedViewReportComponent>(p => p
            .Add(x => x.ApplicationUrl, "hr").Add(x => x.MenuUrl, "staffprofile").Add(x => x.SubMenuId, MenuService.GetSubMenuIdFromKey("hr", "staffProfile", "feeCollectionReport")));

        // A report row names the seeded student and shows the 3300 paid in BillAndPayAsync.
        report.WaitForAssertion(() => Assert.Contains(report.FindAll("tbody tr"), r => r.TextContent.Contains("Sita Parent") && r.TextContent.Contains("3300")));
        Assert.Empty(Toasts.Errors);
    }
}
