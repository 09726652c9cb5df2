/*
 * Drives the student profile's transaction screen and its external statements report as rendered
 * components, with the API reached through an HTTP client whose handler records each request into
 * Sent. The constructor registers that client and installs one fees application whose submenu,
 * keyed by SubMenuId, carries the four actions the tests click by their button classes. OpenAsync
 * signs in, stores the office and year, posts one invoice of the requested amount and renders the
 * screen, so every fee test starts from a ledger owing that amount. The screen reports each
 * balance through OnBalanceAmountRefresh into refreshedBalance, which the tests read after a
 * reload. The external statement tests seed twelve entries, then page, export and search them
 * through the grid and the report component.
 */
using System.Net.Http.Json;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Students.Components.StudentProfile;
using Bunit;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

/// <summary>The student's fees and billing screen, with the actions its submenu gives it.</summary>
public class StudentFeesTests : SignedInScreenTest
{
    /// <summary>
    /// Static, so every instance of this test class shares one id for the run; the screen is handed
    /// the same id and finds its actions in the submenu that carries it.
    /// </summary>
    private static readonly Guid SubMenuId = Guid.NewGuid();
    /// <summary>
    /// Written by the screen's OnBalanceAmountRefresh callback: null until the screen reports a
    /// balance, then overwritten by each later report.
    /// </summary>
    private double? refreshedBalance;

    public StudentFeesTests()
    {
        // Answered asynchronously, as over the network: the dialogs focus their inputs once rendered.
        Services.AddScoped(_ => Api.CreateDefaultClient(new AsyncRecorder(Sent)));
        // The ??= keeps a value an earlier test already set on the shared config, while the
        // permissions below are replaced for every test.
        ScomsConfig.DevTenantId ??= Guid.NewGuid().ToString();
        ScomsConfig.ColorPalette ??= new ColorPalette();
        ScomsConfig.OfficeApplicationsPermissions =
        [
            new OfficeApplicationsPermission
            {
                // Url and Key match the ApplicationUrl "fees" and MenuUrl "transactions" that
                // OpenAsync passes. The tests click each action's button by its ButtonClass, and
                // the click opens what its Function names.
                Application = new ApplicationDto { Url = "/fees", Key = "fees" },
                ApplicationMenus = [new DtoForMainMenus { Url = "/transactions", Key = "transactions", IsActive = true,
                    ApplicationSubMenus = [new DtoForSubMenus { SubMenuId = SubMenuId, IsActive = true,
                        Actions =
                        [
                            new DtoForActions { Key = "billBtn", DisplayName = "Bill", Function = "ShowIndividualInvoiceDialogAsync", ButtonClass = "btn-bill" },
                            new DtoForActions { Key = "feeBtn", DisplayName = "Fee", Function = "ShowFeePaymentDialogAsync", ButtonClass = "btn-fee" },
                            new DtoForActions { Key = "miscBtn", DisplayName = "Misc", Function = "ShowMiscInvoiceDialogAsync", ButtonClass = "btn-misc" },
                            new DtoForActions { Key = "refreshBtn", DisplayName = "Refresh", Function = "RefreshTransactionAsync", ButtonClass = "btn-refresh" },
                        ],
                        OperationPermissions = [PermissionType.Read, PermissionType.View] }] }]
            }
        ];
    }

    /// <summary>
    /// Signs in, gives student 7 in year 2 one invoice of the given balance and renders the
    /// transaction screen. A balance of 0 still posts a zero-amount invoice, so its remark is there
    /// to wait on.
    /// </summary>
    private async Task<IRenderedComponent<StudentProfileTransactionComponent>> OpenAsync(decimal balance, bool staticActionsOnly = false)
    {
        await SignInAsync("admin", "Admin@123");
        Store("officeId", (short)1);
        Store("userYear", (short)2);
        // Office 1 and year 2 are stored before rendering; they match the officeId and yearId the
        // asserted requests carry.
        Store("officeDetails", new DtoForOfficeDetail { OfficeId = 1, vOfficeID = 1, IOfficeID = 1 });
        // The student's ledger comes from the invoices and payments the billing API keeps for it.
        await Api.CreateClient().PostAsJsonAsync("scomsbilling/api/1/Invoice/miscinsertwithoutreceive?studentId=7&yearId=2", new DtoForTransactionProcessing
        {
            StudentId = 7, YearId = 2, Remarks = "Baisakh fees", InvoiceDetails = [new InvoiceDetail { Id = 1, Title = "Tuition", Amount = balance }]
        });
        // Rendered only after the invoice is posted, so the first ledger load already includes it.
        var screen = Render<StudentProfileTransactionComponent>(p => p
            .Add(c => c.StudentId, 7).Add(c => c.ParentId, 3).Add(c => c.ClassId, (short)4)
            .Add(c => c.SubMenuId, SubMenuId).Add(c => c.ApplicationUrl, "fees").Add(c => c.MenuUrl, "transactions")
            .Add(c => c.OnBalanceAmountRefresh, b => refreshedBalance = b).Add(c => c.ShowStaticActionsOnly, staticActionsOnly));
        // The invoice's remark showing up marks the ledger as loaded, and callers rely on that
        // before they click anything.
        screen.WaitForAssertion(() => Assert.Contains("Baisakh fees", screen.Markup));
        return screen;
    }

    /// <summary>
    /// Waits until exactly one enabled button carries the text. A dialog that is still rendering,
    /// or a disabled button with the same text, makes it retry rather than fail at once.
    /// </summary>
    private static AngleSharp.Dom.IElement Button(IRenderedComponent<StudentProfileTransactionComponent> screen, string text)
    {
        AngleSharp.Dom.IElement? button = null;
        screen.WaitForAssertion(() => button = Assert.Single(screen.FindAll("button"), b => b.TextContent.Trim() == text && !b.HasAttribute("disabled")));
        // The null-forgiving operator relies on the wait having assigned button, since a timed-out
        // wait throws before this line.
        return button!;
    }

    [Fact]
    public async Task TransactionsAndDuesLoadForTheStudent()
    {
        await OpenAsync(1500);

        // The ledger request carries the student and the stored office id; AsyncRecorder writes it
        // to Sent unescaped, so it compares as plain text.
        Assert.Contains("GET /scomsbilling/api/1/Transactions/transactions?studentId=7&officeId=1&requestType=Add", Sent);
        // The 1500 invoice is the whole due, so the callback reports exactly 1500.
        Assert.Equal(1500, refreshedBalance);
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task ExportFollowsTheRowsOfTheViewShown()
    {
        // The PDF button is found by its icon and waited on until the default view's rows enable
        // it.
        var screen = await OpenAsync(1500, staticActionsOnly: true);
        AngleSharp.Dom.IElement Pdf() => screen.Find("button:has(i.fa-file-pdf)");
        screen.WaitForAssertion(() => Assert.False(Pdf().HasAttribute("disabled")));

        // The student has no discounts: her discount report holds nothing to export.
        screen.Find("input[placeholder='Transaction Type']").Click();
        // The dropdown entries render after the click, so the pick is retried until "Discount
        // Report" exists.
        screen.WaitForAssertion(() => screen.FindAll("li.dropdown-li").First(li => li.TextContent.Trim() == "Discount Report").Click());

        screen.WaitForAssertion(() => Assert.Contains("No records to display", screen.Markup));
        // With no rows the export button is disabled again: export follows the view shown, not the
        // ledger as a whole.
        Assert.True(Pdf().HasAttribute("disabled"));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task FeeReceiveRefusesADiscountAboveTheDueAndSavesThePayment()
    {
        // Sent before the screen opens, so this payment setup is in place by the time the fee
        // dialog loads.
        await Api.CreateClient().PutAsJsonAsync("scomsbilling/api/1/PaymentProcessing/updatefeepayment", new { Id = 4, AccountId = 4, Name = "Cash" });
        var screen = await OpenAsync(1500);

        screen.Find("button.btn-fee").Click();
        screen.WaitForElement("input[placeholder=Discount]").Input(100);
        // A due of 1500 minus a discount of 100 gives a net of 1400.
        screen.WaitForAssertion(() => Assert.Equal("1400", screen.Find("input[placeholder='Net Amount']").GetAttribute("value")));
        // 2000 exceeds the due of 1500, so it must be refused with an error toast.
        screen.Find("input[placeholder=Discount]").Input(2000);
        screen.WaitForAssertion(() => Assert.Contains("Discount amount can not be greater than due amount", Toasts.Errors));
        // The refusal clears the discount again after a short delay.
        screen.WaitForAssertion(() => Assert.NotEqual("2000", screen.Find("input[placeholder=Discount]").GetAttribute("value")));
        // With the discount cleared, the net is back to the whole due of 1500.
        screen.WaitForAssertion(() => Assert.Equal("1500", screen.Find("input[placeholder='Net Amount']").GetAttribute("value")));

        // Paying more than the net asks whether the excess is an advance; refused, it is given back.
        screen.FindAll("input[type=number]").Last().Change(2000);
        // The last number input takes the paid amount: 2000 paid against a net of 1500 leaves an
        // excess of 500, which the prompt offers as an advance.
        screen.WaitForAssertion(() => Assert.Contains("Would you like to submit Rs.500 as an advance deposit ?", screen.Markup));
        Button(screen, "No").Click();
        // Declining turns the 500 excess into a return, and the paid amount is cut back to the net
        // of 1500.
        screen.WaitForAssertion(() => Assert.Equal("500", screen.Find("input[placeholder='Return Amount']").GetAttribute("value")));
        Assert.Equal("1500", screen.Find("input[placeholder='Paid Amount']").GetAttribute("value"));
        var previewed = new List<string>();
        // Subscribed before Save so that the title of the preview the save opens is captured;
        // exactly one, titled Receipt, is expected.
        Services.GetRequiredService<IPreviewer>().OnPreviewerStateChanged += (_, _, title, _, _) => previewed.Add(title);
        Button(screen, "Save").Click();

        screen.WaitForAssertion(() => Assert.Contains("Fee payment successful", Toasts.Successes));
        // By the time the success toast shows, the payment request is already recorded.
        Assert.Contains("POST /scomsbilling/api/1/PaymentProcessing/paymentprocess", Sent);
        screen.WaitForAssertion(() => Assert.Equal(["Receipt"], previewed));
        // The payment is the student's receipt: the reloaded ledger owes nothing.
        screen.WaitForAssertion(() => Assert.Equal(0, refreshedBalance));
    }

    [Fact]
    public async Task RebateNetReturnsToTheDueWhenTheAmountFallsToTheNonRebateDues()
    {
        await SignInAsync("admin", "Admin@123");
        // Replaces whatever tenant the constructor left with the signed-in organisation's, so the
        // initialization posted below and the screen share one tenant.
        ScomsConfig.DevTenantId = (string)Login["OrgnId"]!;
        // The server's payment initialization: 1000 due, of which 400 earns no rebate, and 30 rebate to start with.
        await Api.CreateClient().PostAsJsonAsync("scomsbilling/api/1/PaymentProcessing/submitpayment", new DtoForScomsPaymentInitialization
        {
            PaymentCalculation = new() { StudentId = 7, DuesAmount = 1000, Rebeat = 30, UnPaidAccounts = [new() { Balance = 400 }, new() { Balance = 600, RebeatApplicable = true }] }
        });
        // Opened with a ledger due of 1000, matching the initialization's DuesAmount.
        var screen = await OpenAsync(1000);

        screen.Find("button.btn-fee").Click();
        // The due of 1000 minus the starting rebate of 30 gives the opening net of 970.
        screen.WaitForAssertion(() => Assert.Equal("970", screen.Find("input[placeholder='Net Amount']").GetAttribute("value")));
        // The paid amount is 300, which fits inside the 400 of dues that earns no rebate.
        screen.FindAll("input[type=number]").Last().Change(300);

        // A payment of 300 reaches only the non-rebate dues, so the rebate falls away and the net
        // returns to the full 1000.
        screen.WaitForAssertion(() => Assert.Equal("1000", screen.Find("input[placeholder='Net Amount']").GetAttribute("value")));
    }

    [Fact]
    public async Task IndividualBillIsGeneratedForTheAddedMonth()
    {
        // A fee head kept as not applicable to the student: the bill is made of the months added.
        await Api.CreateClient().PostAsJsonAsync("scomsbilling/api/1/Setup/submitsettings", new[] { new { StudentId = 7, IncomeTypeId = 1, Applicable = false } });
        var screen = await OpenAsync(0);

        screen.Find("button.btn-bill").Click();
        // The plus icon sits inside the primary button, so the click goes to its parent, which
        // adds a month row to the bill.
        screen.WaitForElement("button.btn-primary > i.fa-plus").ParentElement!.Click();
        Button(screen, "Generate Bill").Click();
        // Generating asks for confirmation, and Yes sends the bill.
        Button(screen, "Yes").Click();

        // StartsWith matches the path only and leaves the rest of the recorded request unchecked.
        screen.WaitForAssertion(() => Assert.Contains(Sent, s => s.StartsWith("POST /scomsbilling/api/1/PaymentProcessing/paymentbillinsert")));
    }

    [Fact]
    public async Task MiscBillNeedsAnItemThenPostsTheInvoice()
    {
        // Seeds an income type named Library Fee for the misc dialog's Income Type list to offer.
        await Api.CreateClient().PostAsJsonAsync("scomsbilling/api/1/IncomeTypes/submit", new { Id = 3, IncomeTypeId = 3, Name = "Library Fee", AccountName = "Library Fee" });
        var screen = await OpenAsync(0);

        screen.Find("button.btn-misc").Click();
        screen.WaitForElement("input[placeholder='Income Type']").Click();
        // The primary button that is not a scoms-button is the dialog's save, and it stays
        // disabled while the bill holds no item.
        Assert.True(screen.Find("button.btn-primary:not(.scoms-button)").HasAttribute("disabled"));
        screen.WaitForAssertion(() => screen.FindAll("li.dropdown-li").First(li => li.TextContent.Contains("Library Fee")).Click());
        screen.Find("input[placeholder=Amount]").Input(250);
        // The scoms-button with the plus icon adds the typed item to the bill.
        screen.Find("button.scoms-button > i.fa-plus").ParentElement!.Click();
        // Cells that hold a button and blank cells are dropped, which leaves the item row and the
        // total: one item of 250 totals 250.
        screen.WaitForAssertion(() => Assert.Equal(["Library Fee", "250", "Total", "250"], screen.FindAll("div[style='max-height:250px;overflow-y:auto;'] td").Where(td => td.QuerySelector("button") is null).Select(td => td.TextContent.Trim()).Where(t => t != "")));
        screen.Find("button.btn-primary:not(.scoms-button)").Click();

        screen.WaitForAssertion(() => Assert.Contains("POST /scomsbilling/api/1/Invoice/miscinsertwithoutreceive?studentId=7&yearId=2", Sent));
        // The bill is the student's new invoice.
        screen.Find("button.btn-refresh").Click();
        // The opening invoice was 0, so the 250 misc bill makes up the whole balance.
        screen.WaitForAssertion(() => Assert.Equal(250, refreshedBalance));
        screen.WaitForAssertion(() => Assert.Contains(">B-2<", screen.Markup));
    }

    [Fact]
    public async Task BillDiscountsFollowTheRateAndRefuseMoreThanIt()
    {
        // One monthly Tuition row at rate 1255. In that row the first number input is the discount
        // percent and the second is the discount amount.
        await Api.CreateClient().PostAsJsonAsync("scomsbilling/api/1/Setup/setbilledmonth", new { IncomeTypeId = 1, AccountName = "Tuition", Period = "Monthly", Rate = 1255, MonthId = 5, MonthName = "Bhadra" });
        var screen = await OpenAsync(0);

        screen.Find("button.btn-bill").Click();
        screen.WaitForElement("button.btn-primary > i.fa-plus");
        screen.FindAll("td input[type=number]")[0].Input(10);
        // 10 percent of the 1255 rate gives an amount of 125.5.
        screen.WaitForAssertion(() => Assert.Equal("125.5", screen.FindAll("td input[type=number]")[1].GetAttribute("value")));
        screen.FindAll("td input[type=number]")[0].Input(150);
        // A percent over 100 is refused with an error toast.
        screen.WaitForAssertion(() => Assert.Contains("Discount percent can't be greater than 100", Toasts.Errors));
        // The refusal clears the row again after a short delay.
        screen.WaitForAssertion(() => Assert.NotEqual("150", screen.FindAll("td input[type=number]")[0].GetAttribute("value")));
        screen.FindAll("td input[type=number]")[1].Input(100);
        // An amount of 100 gives 100 / 1255 × 100 = 7.968…, shown rounded to 7.97.
        screen.WaitForAssertion(() => Assert.Equal("7.97", screen.FindAll("td input[type=number]")[0].GetAttribute("value")));
        screen.FindAll("td input[type=number]")[1].Input(2000);
        // 2000 exceeds the 1255 rate and is refused.
        screen.WaitForAssertion(() => Assert.Contains("Discount amount can't be greater than rate", Toasts.Errors));
    }

    [Fact]
    public async Task ABillRowWithoutARateTakesAZeroDiscount()
    {
        // A rate of 0 leaves no base for a percent.
        await Api.CreateClient().PostAsJsonAsync("scomsbilling/api/1/Setup/setbilledmonth", new { IncomeTypeId = 1, AccountName = "Tuition", Period = "Monthly", Rate = 0, MonthId = 5, MonthName = "Bhadra" });
        var screen = await OpenAsync(0);

        screen.Find("button.btn-bill").Click();
        screen.WaitForElement("button.btn-primary > i.fa-plus");
        screen.FindAll("td input[type=number]")[1].Input(0);

        // The percent shows 0 with no error, rather than a value derived from 0 over 0.
        screen.WaitForAssertion(() => Assert.Equal("0", screen.FindAll("td input[type=number]")[0].GetAttribute("value")));
        Assert.Empty(Toasts.Errors);
    }

    /// <summary>
    /// Student 7's external statement of twelve entries (Ext 1 to Ext 12, each counting them all), opened as the
    /// External Statements view opens it, paging by ten.
    /// </summary>
    private async Task<IRenderedComponent<Allevik.Scoms.Students.Components.Reports.ExternalStatementsComponent>> OpenExternalStatementsAsync()
    {
        await SignInAsync("admin", "Admin@123");
        ScomsConfig.OfficeId = 1;
        var client = Api.CreateClient();
        // Twelve entries for student 7 with debits of 10 to 120; each reports a total count of 12,
        // which the grid pages as ten and two.
        foreach (var i in Enumerable.Range(1, 12))
            await client.PostAsJsonAsync("scomsbilling/api/1/Transactions/feepaymentprocess", new { id = Guid.NewGuid(), refId = 7, transactionType = $"Ext {i}", debitAmount = i * 10, totalCount = 12 });
        // Today's date in the Nepali calendar is both ends of the range, so the report covers a
        // single day.
        var today = NepDate.NepaliDate.Now.ToString();
        return Render<Allevik.Scoms.Students.Components.Reports.ExternalStatementsComponent>(p => p.Add(c => c.RefId, 7).Add(c => c.FromDate, today).Add(c => c.ToDate, today));
    }

    /// <summary>The Transaction Type of each row the external statement grid shows.</summary>
    private static List<string> StatementTypes(IRenderedComponent<Allevik.Scoms.Students.Components.Reports.ExternalStatementsComponent> screen) =>
        screen.FindAll("tbody tr").Select(r => r.Children[1].TextContent.Trim()).ToList();

    [Fact]
    public async Task ExternalStatementsListTheFirstTenEntriesOfTheStudent()
    {
        var screen = await OpenExternalStatementsAsync();

        // The first page holds the first ten entries, in order.
        screen.WaitForAssertion(() => Assert.Equal(Enumerable.Range(1, 10).Select(i => $"Ext {i}"), StatementTypes(screen)));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task ExternalStatementsExportHoldsEveryPageAndTheGridPagesOnByTen()
    {
        // The export service is stubbed before rendering so that the report resolves the recorder,
        // whose Calls keep each call's arguments.
        var export = RecordingStub.Add<IExportService>(Services);
        var screen = await OpenExternalStatementsAsync();
        screen.WaitForAssertion(() => Assert.Equal(10, StatementTypes(screen).Count));
        var grid = screen.FindComponent<Allevik.Scoms.Shared.Components.Grid.ScomsGridView<CYRODEX.Shared.Trade.Dtos.Products.Reports.DtoForTransactionSummaryGrid>>();
        // Page numbers start at 1; with twelve entries, page 2 holds the last two.
        await grid.InvokeAsync(() => grid.Instance.OnPageChanged.InvokeAsync(2));
        screen.WaitForAssertion(() => Assert.Equal(["Ext 11", "Ext 12"], StatementTypes(screen)));

        await screen.InvokeAsync(screen.Instance.ExportToExcelAsync);

        // The single export call carries all 12 entries, not only the two on screen.
        screen.WaitForAssertion(() => Assert.Equal(12, ((ExportDto<CYRODEX.Shared.Trade.Dtos.Products.Reports.DtoForTransactionSummaryGrid>)export.Calls.Single().Args[0]!).Data.Count));
        // The grid shows the page it showed, and the first page holds the first ten.
        screen.WaitForAssertion(() => Assert.Equal(["Ext 11", "Ext 12"], StatementTypes(screen)));
        await grid.InvokeAsync(() => grid.Instance.OnPageChanged.InvokeAsync(1));
        screen.WaitForAssertion(() => Assert.Equal(Enumerable.Range(1, 10).Select(i => $"Ext {i}"), StatementTypes(screen)));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task AnExternalStatementsSearchFromALaterPageListsItsMatchesFromTheFirstPage()
    {
        var screen = await OpenExternalStatementsAsync();
        screen.WaitForAssertion(() => Assert.Equal(10, StatementTypes(screen).Count));
        var grid = screen.FindComponent<Allevik.Scoms.Shared.Components.Grid.ScomsGridView<CYRODEX.Shared.Trade.Dtos.Products.Reports.DtoForTransactionSummaryGrid>>();
        await grid.InvokeAsync(() => grid.Instance.OnPageChanged.InvokeAsync(2));
        screen.WaitForAssertion(() => Assert.Equal(["Ext 11", "Ext 12"], StatementTypes(screen)));

        // Typed in the view's search box. Every entry is an "Ext" one: the matches are listed from the first.
        await screen.InvokeAsync(() => screen.Instance.SearchExternalStatementsAsync("Ext"));

        // The search result is given five seconds, longer than the other waits allow.
        screen.WaitForAssertion(() => Assert.Equal(Enumerable.Range(1, 10).Select(i => $"Ext {i}"), StatementTypes(screen)), TimeSpan.FromSeconds(5));
        Assert.Empty(Toasts.Errors);
    }

    private sealed class AsyncRecorder(System.Collections.Concurrent.ConcurrentQueue<string> sent) : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Records the method with the unescaped path and query, so assertions compare against
            // readable text such as dates.
            sent.Enqueue($"{request.Method} {Uri.UnescapeDataString(request.RequestUri!.PathAndQuery)}");
            // Yield hands control back to the caller before the request goes on, so no response
            // completes synchronously.
            await Task.Yield();
            return await base.SendAsync(request, cancellationToken);
        }
    }
}
