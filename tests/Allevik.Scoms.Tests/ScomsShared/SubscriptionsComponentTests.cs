/*
 * Tests the subscriptions component as a client's profile shows it: one yearly subscription for
 * account 7 is submitted through the subscription client, then the list must show it and its PDF
 * export must hand tableToPdf the headings and one row. Both tests go through
 * RenderClientsSubscriptionsAsync, which signs in, submits and renders in that order.
 */
using System.Text.Json;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Subscriptions;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Pos;
using Allevik.Scoms.Shared.Services;
using Bunit;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.ScomsInventory;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

public class SubscriptionsComponentTests : SignedInScreenTest
{
    /// <summary>A client's yearly subscription saved, then its subscriptions as the dialog of the client's home shows
    /// them: the list, no grid.</summary>
    private async Task<IRenderedComponent<SubscriptionsComponent>> RenderClientsSubscriptionsAsync()
    {
        await SignInAsync("admin", "Admin@123");
        // Sent through the registered client, so it travels over the recording handler to the API
        // before the component loads.
        await Services.GetRequiredService<ISubscriptionClient>().SubmitSubscriptionAsync(new DtoForSubscriptionDetail
        {
            AccountId = 7, SubscriptionType = SubscriptionType.Yearly, NosOfStudent = 120, SubscriptionPrice = 25,
            StartDate = "2083/04/01", EndDate = "2084/03/31", InvoiceAmount = 3000, TaxAmount = 390,
            PaymentMethod = SubscriptionPaymentMethod.BankTransfer, PaymentStatus = SubscriptionPaymentStatus.Completed
        });
        // AccountId matches the submitted one, so the list loads that subscription.
        return Render<SubscriptionsComponent>(p => p.Add(c => c.ForClientProfile, true).Add(c => c.ShowVendorDropdown, false).Add(c => c.AccountId, 7));
    }

    [Fact]
    public async Task AClientsSubscriptionsShowInItsList()
    {
        var screen = await RenderClientsSubscriptionsAsync();

        screen.WaitForAssertion(() => Assert.Contains("2084/03/31", screen.Markup));
        Assert.Contains("Yearly", screen.Find("strong").TextContent);
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task AClientExportsTheSubscriptionsItsListShows()
    {
        // The real export service replaces the base's empty one, and is added before the helper
        // resolves a service, since bunit takes no registrations after that.
        Services.AddScoped<IExportService, ExportService>();
        var screen = await RenderClientsSubscriptionsAsync();
        screen.WaitForAssertion(() => Assert.Contains("2084/03/31", screen.Markup));

        screen.FindComponents<ScomsButton>().Single(b => b.Instance.Title == "Export To PDF").Find("button").Click();

        screen.WaitForAssertion(() => Assert.Single(JSInterop.Invocations["tableToPdf"]));
        var export = JSInterop.Invocations["tableToPdf"].Single();
        Assert.Equal(["Status", "Subscription Type", "No. of Students", "Price", "Start Date", "End Date", "Invoice Amt", "Tax Amt", "Net Amt", "Payment Method"],
            (IEnumerable<string>)export.Arguments[1]!);
        var row = JsonSerializer.SerializeToElement(Assert.Single((IEnumerable<object>)export.Arguments[2]!));
        // Net Amt is invoice plus tax, 3000 + 390 = 3390; enums export by name.
        Assert.Equal(["Completed", "Yearly", "120", "25", "2083/04/01", "2084/03/31", "3000", "390", "3390", "BankTransfer"],
            row.EnumerateObject().Select(v => v.Value.ToString()));
        Assert.Empty(Toasts.Errors);
    }
}
