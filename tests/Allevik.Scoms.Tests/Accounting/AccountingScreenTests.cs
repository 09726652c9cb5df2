/*
 * Tests for the accounting screens, rendered with bUnit on a signed-in session. Each test signs in
 * first, then seeds data straight through the API client, and only then renders a screen, because
 * the screens load on first render. Screens open as the menus open them, through Open. The tests
 * drive the app's own input components by invoking their callbacks, and click buttons found by
 * class or text. They then check three things: the requests recorded in Sent, the toasts shown,
 * and what the API holds afterwards. The static ScomsConfig is shared by all tests, so the
 * constructor sets it again for each test.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Allevik.Scoms.Accounting.Components.BookKeeping;
using Allevik.Scoms.Accounting.Components.BulkSubmission;
using Allevik.Scoms.Accounting.Components.CashClosing;
using Allevik.Scoms.Accounting.Components.Overview;
using Allevik.Scoms.Accounting.Components.Reports;
using Allevik.Scoms.Accounting.Components.Setup;
using Allevik.Scoms.Accounting.Components.Support;
using Allevik.Scoms.Accounting.Components.VendorProfile;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Calendar;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.MaskTextBox;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using Bunit;
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.ScomsInventory;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

/// <summary>
/// Every test builds a new instance, and the constructor sets the static config anew each time.
/// Values one test sets, such as CashAcId or ManageHead, stay on the static config after that test
/// ends.
/// </summary>
public class AccountingScreenTests : SignedInScreenTest
{
    /// <summary>
    /// The same id goes into the permission tree and into the parameters Open passes. Screens reach
    /// the actions listed under it through that id, and the tests click those actions' buttons by
    /// their classes, such as button.btn-add.
    /// </summary>
    private static readonly Guid SubMenuId = Guid.NewGuid();

    /// <summary>
    /// Configures the services and the static config that every screen in this class reads.
    /// </summary>
    public AccountingScreenTests()
    {
        // Given as an instance, so the container leaves its async disposal alone.
        Services.AddSingleton(new ShortcutService(JSInterop.JSRuntime));
        // Overview and vendor transactions read the fiscal year through the real master data.
        Services.AddScoped<IMasterDataService, MasterDataService>();
        // The palette is created only when none is set yet. An earlier test's palette is kept.
        ScomsConfig.ColorPalette ??= new ColorPalette();
        // Fiscal year 1 matches the single year SignInAsync stores. It is also the year the
        // overview screen asks for, as fiscalYearId=1.
        ScomsConfig.FiscalYearId = 1;
        // Office 0 is the office the reports' requests carry, as officeId=0.
        ScomsConfig.OfficeId = ScomsConfig.VOfficeId = 0;
        // An empty list, so no tenant is given alphanumeric PAN numbers.
        ScomsConfig.TenantIdsToAllowAlphaNumericPanNo = [];
        // Set to the empty GUID in text form.
        ScomsConfig.DevTenantId = Guid.Empty.ToString();
        // One application with one menu and one sub menu. The sub menu's actions are the buttons
        // these tests click, and its operation permissions are the rights it grants. Screens
        // outside this tree have no actions to offer.
        ScomsConfig.OfficeApplicationsPermissions =
        [
            new OfficeApplicationsPermission
            {
                // The URL and key match the ApplicationUrl "accounting" and MenuUrl "setup" that
                // Open passes.
                Application = new ApplicationDto { Url = "/accounting", Key = "accounting" },
                ApplicationMenus = [new DtoForMainMenus { Url = "/setup", Key = "setup", IsActive = true, ShowInNavMenu = true,
                    ApplicationSubMenus = [new DtoForSubMenus { SubMenuId = SubMenuId, IsActive = true,
                        Actions = [Action("Add", "OnAddBtnClickedAsync", "btn-add"),
                            Action("Submit", "OnBulkAccountEntriesSubmit", "btn-submit"),
                            Action("New year", "ShowFiscalYearPanel", "btn-year"),
                            Action("Single entry", "OpenSingleEntryVoucherDialogAsync", "btn-single"),
                            Action("New voucher", "OnAddBtnClicked", "btn-voucher")],
                        OperationPermissions = [PermissionType.Read, PermissionType.View, PermissionType.Edit, PermissionType.Update, PermissionType.Print, PermissionType.Upload] }] }]
            }
        ];
    }

    /// <summary>
    /// Builds a menu action that is active, shown in the menu and published. The css class becomes
    /// the button's class, which the tests use to find the button.
    /// </summary>
    private static DtoForActions Action(string title, string function, string css) =>
        new() { Title = title, Function = function, ButtonClass = css, IsActive = true, ShowInNavMenu = true, PublishMode = PublishMode.Published };

    /// <summary>
    /// Signs in as the admin user, then stores the data a screen's layout would have stored. These
    /// stores happen after sign-in, so the session they belong to exists when they are written.
    /// </summary>
    private async Task SignInAsync()
    {
        // Calls the base class's sign-in with a user name and a password.
        await SignInAsync("admin", "Admin@123");
        // A single fiscal year with id 1, matching ScomsConfig.FiscalYearId.
        Store("fiscalYears", new[] { new { FYearId = 1, FBsYear = "2082/83", FAdYear = "2025/26" } });
        // The signed-in office, as the app's layout stores it: the vouchers' approver comes from it.
        Store("officeDetails", Login["TenantOfficesProfile"]!["UserOfficeDetails"]![0].Deserialize<CYRODEX.Shared.Scoms.DtoForOfficeDetail>(JsonSerializerOptions.Web));
    }

    /// <summary>The stand-in lists sub ledgers from the vouchers' store, so ledgers are saved there.</summary>
    private async Task SeedLedgersAsync(params (int Id, string Code, string SubLedger)[] ledgers)
    {
        // Each ledger is posted as a voucher that carries only Id, Code and SubLedger. The posts
        // run one after another, and the responses are not checked.
        foreach (var ledger in ledgers)
            await Api.CreateClient().PostAsJsonAsync("accounting/api/1/Vouchers/submitvoucher", new { ledger.Id, ledger.Code, ledger.SubLedger });
    }

    /// <summary>Opens a screen as the app's menus do: by type, with the sub-menu's parameters.</summary>
    private IRenderedComponent<DynamicComponent> Open(Type screen, Dictionary<string, object>? more = null) =>
        Render<DynamicComponent>(p => p.Add(x => x.Type, screen).Add(x => x.Parameters, new Dictionary<string, object>
            { ["SubMenuId"] = SubMenuId, ["ApplicationUrl"] = "accounting", ["MenuUrl"] = "setup" }.Concat(more ?? []).ToDictionary()));

    /// <summary>
    /// Raises a text component's change callback inside the renderer's dispatcher, as typing into
    /// the field would. The component then re-renders with the new value before the returned task
    /// completes.
    /// </summary>
    private static Task Set<T>(IRenderedComponent<T> field, Func<T, EventCallback<string>> callback, string value) where T : IComponent =>
        field.InvokeAsync(() => callback(field.Instance).InvokeAsync(value));

    /// <summary>
    /// Each screen type is paired with the start of the request it must send on opening. Prefixes
    /// ending in "?" match any query string.
    /// </summary>
    [Theory]
    [InlineData(typeof(MainLedgerComponent), "GET /accounting/api/1/Vouchers/mainledgers")]
    [InlineData(typeof(TrialBalanceComponent), "GET /accounting/api/1/Reports/trialbalance?")]
    [InlineData(typeof(ProfitLossAcComponent), "GET /accounting/api/1/Reports/profitloss?")]
    [InlineData(typeof(BalanceSheetComponent), "GET /accounting/api/1/Reports/balancesheet?")]
    [InlineData(typeof(CustomerSuppliersComponent), "GET /accounting/api/1/Customers/customers")]
    [InlineData(typeof(AccountingOverview), "GET /accounting/api/1/Reports/dashboardcb?fiscalYearId=1")]
    [InlineData(typeof(AccountingSupport), "GET /communication/api/1/IssueReports/getissues")]
    public async Task EachScreenOpensFromItsMenuAndLoadsFromTheApi(Type screen, string request)
    {
        // Signs in before rendering, because the screens read the signed-in state and the stored
        // values when they initialise.
        await SignInAsync();

        // The screen is given only the sub menu's parameters, as the menus give them.
        var cut = Open(screen);

        // The loading request is sent asynchronously, so the test waits for it rather than
        // checking once.
        cut.WaitForAssertion(() => Assert.Contains(Sent, s => s.StartsWith(request)));
        // The spinner's absence shows that the answer arrived and the screen finished loading.
        cut.WaitForAssertion(() => Assert.DoesNotContain("class=\"spinner\"", cut.Markup));
        // An answer the screen could not handle would show as an error toast.
        Assert.Empty(Toasts.Errors);
    }

    /// <summary>
    /// For a school in Nepal, the reports must ask for the stored Nepali range exactly. The main
    /// ledger also adds its own ledger id, so each row gives the text that comes before fromDate.
    /// </summary>
    [Theory]
    [InlineData(typeof(TrialBalanceComponent), "trialbalance?")]
    [InlineData(typeof(ProfitLossAcComponent), "profitloss?")]
    [InlineData(typeof(BalanceSheetComponent), "balancesheet?")]
    [InlineData(typeof(MainLedgerComponent), "mainledger?mainLedgerId=1&")]
    public async Task EachReportOfANepaliSchoolAsksForTheRangeItShows(Type screen, string report)
    {
        // Signs in first, so the organisation info written below replaces the one from sign-in.
        await SignInAsync();
        // The login answer is deserialised with web options, which read its camelCase names.
        var org = Login.Deserialize<DtosForOrgnAuthResponse>(JsonSerializerOptions.Web)!;
        // Changes only the country and keeps the rest of the signed-in organisation.
        org.TenantOfficesProfile.CountryId = (int)Countries.Nepal;
        Store("orgnInfo", org);
        // The stored range is written before the screen opens, so the screen can read it when it
        // initialises.
        Store("acFromDate", "2082/04/01");
        Store("acToDate", "2082/04/31");

        var cut = Open(screen);

        // The whole request is compared: the range dates, office 0 and isOpening, which is a bool
        // written as "False".
        cut.WaitForAssertion(() => Assert.Contains($"GET /accounting/api/1/Reports/{report}fromDate=2082/04/01&toDate=2082/04/31&officeId=0&isOpening=False", Sent));
        // The date range picker must show the same range the request asked for.
        var range = cut.FindComponent<CYRODEXDateRangePicker>().Instance;
        Assert.Equal(("2082/04/01", "2082/04/31"), (range.FromDate, range.ToDate));
        Assert.Empty(Toasts.Errors);
    }

    /// <summary>
    /// Outside Nepal the screen takes an English date. The request still carries that date
    /// converted to a Nepali date.
    /// </summary>
    [Theory]
    [InlineData(typeof(ProfitLossAcComponent), "profitloss?")]
    [InlineData(typeof(BalanceSheetComponent), "balancesheet?")]
    public async Task AReportOutsideNepalAsksFromTheEnglishFromDateChosen(Type screen, string report)
    {
        await SignInAsync();
        var org = Login.Deserialize<DtosForOrgnAuthResponse>(JsonSerializerOptions.Web)!;
        // Country 0 is not Nepal, so the screen shows English date inputs.
        org.TenantOfficesProfile.CountryId = 0;
        Store("orgnInfo", org);
        var cut = Open(screen);
        // Waits for the first load to finish, so the date change below is not overwritten by it.
        cut.WaitForAssertion(() => Assert.DoesNotContain("class=\"spinner\"", cut.Markup));

        // Changes the first date input, the "from" date, to 17 August 2025.
        cut.FindAll("input[type=date]")[0].Change("2025-08-17");
        var office = cut.FindComponent<ScomsDropdownList<short, CYRODEX.Shared.Scoms.DtoForUserOffice>>();
        // Picking an office after the date is what triggers the reload this test checks.
        await office.InvokeAsync(() => office.Instance.SelectedValueChanged.InvokeAsync((short)0));

        // The expected date comes from the same converter with its default format, so the test
        // does not hard-code a Nepali date.
        var from = new NepDate.NepaliDate(new DateTime(2025, 8, 17)).ToString();
        cut.WaitForAssertion(() => Assert.Contains(Sent, s => s.StartsWith($"GET /accounting/api/1/Reports/{report}fromDate={from}&")));
        Assert.Empty(Toasts.Errors);
    }

    /// <summary>
    /// The save button stays disabled until debits equal credits. Even when it is enabled, saving
    /// without a narration shows an error and sends nothing.
    /// </summary>
    [Fact]
    public async Task VoucherFormSavesOnlyABalancedVoucherWithNarration()
    {
        await SignInAsync();
        var api = Api.CreateClient();
        // Seeds three ledgers: cash, rent and bank.
        await SeedLedgersAsync((11, "1001", "Cash"), (12, "4001", "Rent"), (13, "2001", "Bank"));
        // An unposted voucher, opened for editing so the form does not wait to focus a new one; it
        // is listed among the ledgers too, so it has a code.
        var seeded = await api.PostAsJsonAsync("accounting/api/1/Vouchers/submitvoucher", new { MasterId = 0, Code = "J", FYearId = 1, SaveDate = "2082/05/01", Ledgers = Array.Empty<object>() });
        // The new voucher's id comes from the Id of the save response.
        var masterId = (await seeded.Content.ReadFromJsonAsync<CYRODEX.Shared.Dtos.Response.Response>())!.Id;
        // The form is rendered directly with that id, so it opens in edit mode and its button
        // reads "Update".
        var cut = Render<VoucherFormComponent>(p => p.Add(c => c.MasterId, masterId));
        // Lines can be added only after the sub ledgers are loaded, because they fill the ledger
        // dropdown.
        cut.WaitForAssertion(() => Assert.Contains(Sent, s => s.StartsWith("GET /accounting/api/1/Vouchers/subledgers")));
        // The button is looked up again on each call, because every render can replace its
        // element.
        var save = () => cut.FindAll("button").Single(b => b.TextContent.Trim() == "Update");
        // The date picker holds the voucher's own date.
        cut.WaitForAssertion(() => Assert.Equal("2082/05/01", cut.FindComponent<Allevik.Scoms.Shared.Components.Calendar.DatePickerComponent>().Instance.SelectedDate));

        // Adds one voucher line: picks the ledger, sets the Dr and Cr boxes, then clicks the plus
        // button. The boxes are found by their labels.
        async Task AddLine(int ledgerId, decimal dr, decimal cr)
        {
            var ledger = cut.FindComponent<ScomsDropdownList<int, SubLedgerDto>>();
            await ledger.InvokeAsync(() => ledger.Instance.SelectedValueChanged.InvokeAsync(ledgerId));
            foreach (var (label, amount) in new[] { ("Dr Amount", dr), ("Cr Amount", cr) })
            {
                var box = cut.FindComponents<ScomsNumericTextBox<decimal>>().Single(b => b.Instance.Label == label);
                await box.InvokeAsync(() => box.Instance.ValueChanged.InvokeAsync(amount));
            }
            cut.FindAll("button").Single(b => b.InnerHtml.Contains("fa-plus")).Click();
        }

        // Worked example: 500 Dr against 0 Cr leaves the voucher unbalanced, so the button is
        // disabled.
        await AddLine(12, 500, 0);
        cut.WaitForAssertion(() => Assert.True(save().HasAttribute("disabled")));
        // 500 Dr against 400 Cr is still unbalanced.
        await AddLine(11, 0, 400);
        Assert.True(save().HasAttribute("disabled"));
        // 500 Dr against 400 + 100 = 500 Cr is balanced, so the button becomes enabled.
        await AddLine(13, 0, 100);
        cut.WaitForAssertion(() => Assert.False(save().HasAttribute("disabled")));
        // The total of 500 is shown in words in the "In Words" box.
        Assert.Contains("Five Hundred", cut.FindComponents<ScomsTextBox>().Single(b => b.Instance.Label == "In Words").Instance.Value);

        // The narration is still empty here.
        save().Click();
        cut.WaitForAssertion(() => Assert.Contains("Please enter narration.", Toasts.Errors));
        // The narration check happens before any save request is sent.
        Assert.DoesNotContain(Sent, s => s.StartsWith("POST /accounting/api/1/Vouchers/submitvoucher"));

        // A label may be null, hence the null-conditional. A prefix match also allows a narration
        // label with text after the word.
        await Set(cut.FindComponents<ScomsTextBox>().Single(b => b.Instance.Label?.StartsWith("Narration") == true), b => b.ValueChanged, "Office rent");
        save().Click();

        // An existing voucher is reported as updated, not saved.
        cut.WaitForAssertion(() => Assert.Contains("Voucher updated successfully.", Toasts.Successes));
        var saved = await Api.CreateClient().GetFromJsonAsync<List<VoucherListDto>>("accounting/api/1/Vouchers/vouchers");
        // The amount listed is the balanced total, 500.
        Assert.Contains(saved!, v => v.Narration == "Office rent" && v.Amount == 500);
    }

    /// <summary>
    /// Printing builds the voucher PDF through JavaScript with the default voucher template. The
    /// image icon opens the voucher's stored files.
    /// </summary>
    [Fact]
    public async Task VoucherListPrintsAVoucherWithTheDefaultTemplateAndOpensItsEvidence()
    {
        await SignInAsync();
        var api = Api.CreateClient();
        // A single voucher, so exactly one PDF icon should appear in the list.
        await api.PostAsJsonAsync("accounting/api/1/Vouchers/submitvoucher", new { MasterId = 0, Narration = "Fees", Amount = 900, Ledgers = new[] { new { SubLedger = "Cash", DrAmount = 900 } } });
        var cut = Open(typeof(VouchersComponent));
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll("i.fa-file-pdf")));

        // The click goes to the icon's parent element, which is the clickable button.
        cut.Find("i.fa-file-pdf").ParentElement!.Click();

        // Printing waits for the template answer, so the JavaScript call is awaited before it is
        // read.
        cut.WaitForAssertion(() => JSInterop.VerifyInvoke("generateVoucherPdf"));
        var pdf = JSInterop.VerifyInvoke("generateVoucherPdf");
        // The first argument passed to generateVoucherPdf is the voucher's PDF data.
        Assert.Equal("Fees", ((VoucherPdfDto)pdf.Arguments[0]!).Narration);
        // The template request carries other query parameters before templateType, hence
        // StartsWith combined with Contains.
        Assert.Contains(Sent, s => s.StartsWith("GET /general/api/1/TemplateDesign/defaulttemplate?") && s.Contains("&templateType=Voucher"));

        cut.Find("i.fa-image").ParentElement!.Click();
        // The evidence list is requested for the Vouchers route.
        cut.WaitForAssertion(() => Assert.Contains("GET /general/api/1/Storage/fileslistwithmetadata?routeName=Vouchers", Sent));
    }

    /// <summary>
    /// A journal voucher goes from the form on the vouchers screen to saved, printed and listed.
    /// AnswerLater is set before sign-in, so it applies to every request in the run, sign-in
    /// included.
    /// </summary>
    [Fact]
    public async Task AJournalVoucherAddedOnVouchersIsSavedPrintedAndListedWithAnswersArrivingLate()
    {
        AnswerLater = true;
        await SignInAsync();
        var api = Api.CreateClient();
        // Seeds two ledgers, cash and bank.
        await SeedLedgersAsync((11, "1001", "Cash"), (13, "1002", "Bank"));
        var cut = Open(typeof(VouchersComponent));
        // The click runs inside the wait, so it is retried until the voucher button exists once
        // the actions are loaded.
        cut.WaitForAssertion(() => cut.Find("button.btn-voucher").Click());

        // The form's Ledger dropdown appears only after the form opens and its data arrives.
        cut.WaitForAssertion(() => Assert.Contains(cut.FindComponents<ScomsDropdownList<int, SubLedgerDto>>(), d => d.Instance.Label == "Ledger"));
        // Bank is debited 5000 and cash credited 5000, which balances the voucher.
        foreach (var (ledgerId, dr, cr) in new[] { (13, 5000m, 0m), (11, 0m, 5000m) })
        {
            var ledger = cut.FindComponents<ScomsDropdownList<int, SubLedgerDto>>().Single(d => d.Instance.Label == "Ledger");
            await ledger.InvokeAsync(() => ledger.Instance.SelectedValueChanged.InvokeAsync(ledgerId));
            foreach (var (label, amount) in new[] { ("Dr Amount", dr), ("Cr Amount", cr) })
            {
                var box = cut.FindComponents<ScomsNumericTextBox<decimal>>().Single(b => b.Instance.Label == label);
                await box.InvokeAsync(() => box.Instance.ValueChanged.InvokeAsync(amount));
            }
            // The screen's own new-voucher button also carries fa-plus, so it is excluded to find
            // the line's add button.
            cut.FindAll("button").Single(b => b.InnerHtml.Contains("fa-plus") && !b.ClassList.Contains("btn-voucher")).Click();
        }
        await Set(cut.FindComponents<ScomsTextBox>().Single(b => b.Instance.Label?.StartsWith("Narration") == true), b => b.ValueChanged, "Cash deposited");
        // A new voucher's button reads "Save", where an edited one reads "Update".
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Save").Click();

        // The form closes only after a successful save.
        cut.WaitForAssertion(() => Assert.Empty(cut.FindComponents<VoucherFormComponent>()));
        Assert.Empty(Toasts.Errors);
        Assert.Contains("Voucher saved successfully.", Toasts.Successes);
        // The voucher is printed on save, so the PDF call was already made. Its number and staff
        // name must be filled in; the message shows them if the check fails.
        var pdf = (VoucherPdfDto)JSInterop.VerifyInvoke("generateVoucherPdf").Arguments[0]!;
        Assert.True(pdf is { Narration: "Cash deposited", Vno: > 0, CStaffName.Length: > 0 }, $"{pdf.Vno} {pdf.CStaffName}");
        cut.WaitForAssertion(() => Assert.Contains("Cash deposited", cut.Markup));
        // The voucher is found in the list by its narration, so its id can be used to fetch the
        // full voucher.
        var listed = (await api.GetFromJsonAsync<List<VoucherListDto>>("accounting/api/1/Vouchers/vouchers"))!.Single(v => v.Narration == "Cash deposited");
        var saved = await api.GetFromJsonAsync<VoucherSaveDto>($"accounting/api/1/Vouchers/voucher?masterId={listed.MasterId}&officeId=0");
        // The saved voucher has the Journal type, an amount of 5000 and AUserId 2.
        Assert.Equal((VoucherTypes.Journal, 5000m, (short)2), (saved!.VType, saved.Amount, saved.AUserId));
        // The lines are kept in the order they were entered, each with its account and amounts.
        Assert.Equal([(13, 5000m, 0m), (11, 0m, 5000m)], saved.Ledgers.Select(l => (l.AccountId, l.DrAmount, l.CrAmount)));
    }

    /// <summary>
    /// A single entry voucher picks its type and its debit and credit sides from the transaction
    /// type. Expenses become a Payment that debits the account (12) and credits cash (11). Income
    /// becomes a Journal that debits cash and credits the account.
    /// </summary>
    [Theory]
    [InlineData(VoucherTransactionType.Expenses, VoucherTypes.Payment, 12, 11)]
    [InlineData(VoucherTransactionType.Income, VoucherTypes.Journal, 11, 12)]
    public async Task SingleEntryVoucherDebitsAndCreditsByTransactionType(VoucherTransactionType type, VoucherTypes voucherType, int debited, int credited)
    {
        await SignInAsync();
        // Ledger 11 is set as the cash account, so choosing Cash as the payment type uses it.
        ScomsConfig.CashAcId = 11;
        var api = Api.CreateClient();
        await SeedLedgersAsync((11, "1001", "Cash"), (12, "5001", "Stationery"));
        var cut = Open(typeof(VouchersComponent));
        // Waits until the voucher list is loaded, so the single entry button is rendered before it
        // is clicked.
        cut.WaitForAssertion(() => Assert.Contains(Sent, s => s.StartsWith("GET /accounting/api/1/Vouchers/vouchers")));
        cut.Find("button.btn-single").Click();

        var transaction = cut.FindComponent<ScomsDropdownList<VoucherTransactionType, string>>();
        await transaction.InvokeAsync(() => transaction.Instance.SelectedValueChanged.InvokeAsync(type));
        var payment = cut.FindComponent<ScomsDropdownList<VoucherPaymentType, string>>();
        await payment.InvokeAsync(() => payment.Instance.SelectedValueChanged.InvokeAsync(VoucherPaymentType.Cash));
        // Two dropdowns share these generic types, so this one is picked by its "Account" label.
        var account = cut.FindComponents<ScomsDropdownList<int, SubLedgerDto>>().Single(d => d.Instance.Label == "Account");
        await account.InvokeAsync(() => account.Instance.SelectedValueChanged.InvokeAsync(12));
        var amount = cut.FindComponents<ScomsNumericTextBox<decimal>>().Single(b => b.Instance.Label == "Amount");
        await amount.InvokeAsync(() => amount.Instance.ValueChanged.InvokeAsync(750m));
        await Set(cut.FindComponents<ScomsTextBox>().Single(b => b.Instance.Label == "Narration"), b => b.ValueChanged, "Paper");
        // The single entry dialog saves with its "Create" button.
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Create").Click();

        cut.WaitForAssertion(() => Assert.Contains("Voucher saved successfully.", Toasts.Successes));
        // The voucher is found by its narration, "Paper".
        var saved = (await api.GetFromJsonAsync<List<VoucherListDto>>("accounting/api/1/Vouchers/vouchers"))!.Single(v => v.Narration == "Paper");
        Assert.Equal(voucherType, saved.VType);
        // The order checked is the debit line first, then the credit line.
        Assert.Equal([(debited, 750m, 0m), (credited, 0m, 750m)], saved.Ledgers.Select(l => (l.AccountId, l.DrAmount, l.CrAmount)));
    }

    /// <summary>
    /// A cheque expense debits the account and credits the bank chosen in place of cash.
    /// </summary>
    [Fact]
    public async Task AChequeExpenseDebitsTheAccountAndCreditsTheBank()
    {
        await SignInAsync();
        var api = Api.CreateClient();
        await SeedLedgersAsync((12, "5001", "Stationery"));
        // The bank's id is assigned on save, so it is read back from the bank list below.
        await api.PostAsJsonAsync("accounting/api/1/Banks/submitbank", new { AccountId = 0, CategoryId = 1, AcTypeId = (short)AccountTypes.Current, BankName = "Nabil Bank", AccountNo = "0101", Address = "Kathmandu" });
        var bankId = (await api.GetFromJsonAsync<List<BankInfoDto>>("accounting/api/1/Banks/banks"))!.Single().AccountId;
        var cut = Open(typeof(VouchersComponent));
        cut.WaitForAssertion(() => Assert.Contains(Sent, s => s.StartsWith("GET /accounting/api/1/Vouchers/vouchers")));
        cut.Find("button.btn-single").Click();

        var transaction = cut.FindComponent<ScomsDropdownList<VoucherTransactionType, string>>();
        await transaction.InvokeAsync(() => transaction.Instance.SelectedValueChanged.InvokeAsync(VoucherTransactionType.Expenses));
        var payment = cut.FindComponent<ScomsDropdownList<VoucherPaymentType, string>>();
        await payment.InvokeAsync(() => payment.Instance.SelectedValueChanged.InvokeAsync(VoucherPaymentType.Cheque));
        // The bank dropdown appears only after Cheque is chosen as the payment type.
        cut.WaitForAssertion(() => Assert.Single(cut.FindComponents<ScomsDropdownList<int, BankInfoDto>>()));
        var bank = cut.FindComponent<ScomsDropdownList<int, BankInfoDto>>();
        await bank.InvokeAsync(() => bank.Instance.SelectedValueChanged.InvokeAsync(bankId));
        var account = cut.FindComponents<ScomsDropdownList<int, SubLedgerDto>>().Single(d => d.Instance.Label == "Account");
        await account.InvokeAsync(() => account.Instance.SelectedValueChanged.InvokeAsync(12));
        var amount = cut.FindComponents<ScomsNumericTextBox<decimal>>().Single(b => b.Instance.Label == "Amount");
        await amount.InvokeAsync(() => amount.Instance.ValueChanged.InvokeAsync(750m));
        await Set(cut.FindComponents<ScomsTextBox>().Single(b => b.Instance.Label == "Narration"), b => b.ValueChanged, "Paper");
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Create").Click();

        cut.WaitForAssertion(() => Assert.Contains("Voucher saved successfully.", Toasts.Successes));
        var saved = (await api.GetFromJsonAsync<List<VoucherListDto>>("accounting/api/1/Vouchers/vouchers"))!.Single(v => v.Narration == "Paper");
        // If the bank had the same id as the account, the line check below could not tell the two
        // sides apart.
        Assert.NotEqual(12, bankId);
        // The account is debited 750 and the bank credited 750.
        Assert.Equal([(12, 750m, 0m), (bankId, 0m, 750m)], saved.Ledgers.Select(l => (l.AccountId, l.DrAmount, l.CrAmount)));
    }

    /// <summary>
    /// The bulk screen checks that debits equal credits before it submits, and it submits only
    /// after a confirmation.
    /// </summary>
    [Fact]
    public async Task BulkEntriesSubmitOnlyWhenDebitsEqualCredits()
    {
        await SignInAsync();
        var api = Api.CreateClient();
        await SeedLedgersAsync((11, "1001", "Cash"), (12, "4001", "Rent"));
        var cut = Open(typeof(BulkAccountingEntriesComponent));
        // The screen renders 20 amount boxes.
        cut.WaitForAssertion(() => Assert.Equal(20, cut.FindComponents<ScomsNumericTextBox<decimal>>().Count));
        // The box list is taken once. Enter indexes into it, so it assumes the boxes stay the same
        // components.
        var amounts = cut.FindComponents<ScomsNumericTextBox<decimal>>();
        Task Enter(int box, decimal amount) => amounts[box].InvokeAsync(() => amounts[box].Instance.ValueChanged.InvokeAsync(amount));

        // Boxes 0 and 3 are on opposite sides: 300 against 200 fails the check, and 300 against
        // 300 passes.
        await Enter(0, 300);
        await Enter(3, 200);
        cut.Find("button.btn-submit").Click();
        cut.WaitForAssertion(() => Assert.Contains("Debit and Credit amount should be equal.", Toasts.Errors));

        await Enter(3, 300);
        cut.Find("button.btn-submit").Click();
        // The confirmation's Submit button is the one without the btn-submit class.
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Submit" && !b.ClassList.Contains("btn-submit")).Click();

        cut.WaitForAssertion(() => Assert.Contains("Bulk Accounting Entries submitted successfully.", Toasts.Successes));
        var saved = await api.GetFromJsonAsync<List<VoucherListDto>>("accounting/api/1/Vouchers/vouchers");
        // The saved entry has the bulk type, an amount of 300 and two ledgers.
        Assert.Contains(saved!, v => v.VType == VoucherTypes.BulkAccountingEntries && v.Amount == 300 && v.Ledgers.Count == 2);
    }

    /// <summary>
    /// The new fiscal year is the one after the latest stored: 2083/2084 leads to 2084/2085.
    /// </summary>
    [Fact]
    public async Task FiscalYearsAddTheYearAfterTheLatest()
    {
        await SignInAsync();
        var api = Api.CreateClient();
        // Seeds a year later than the one stored at sign-in, so it is the latest.
        await api.PostAsJsonAsync("general/api/1/FisCalYears/submitfisccalyear", new { FYearId = 0, FBsYear = "2083/2084" });
        var cut = Open(typeof(FiscalYearListComponent));
        cut.WaitForAssertion(() => Assert.Contains("2083/2084", cut.Markup));

        cut.Find("button.btn-year").Click();
        // The year panel proposes the next year, and Add saves it.
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Add").Click();

        cut.WaitForAssertion(() => Assert.Contains("Fiscal year added successfully", Toasts.Successes));
        var years = await api.GetFromJsonAsync<List<CYRODEX.Shared.Scoms.DtoForFiscalYear>>("general/api/1/FisCalYears/getallfiscalyears");
        // The added year is checked through the API, as the fiscal year list returns it.
        Assert.Contains(years!, y => y.FBsYear == "2084/2085");
    }

    [Fact]
    public async Task FiscalYearsProposeTheCurrentYearWhenNoneIsSetUpYet()
    {
        // A fresh setup: the server holds no fiscal year yet.
        Services.AddScoped(_ => System.Reflection.DispatchProxy.Create<CYRODEX.Client.Interface.General.IFiscalYearClient, EmptyAnswers>());
        // The fiscal year client was registered before sign-in, so the screen resolves that
        // client.
        await SignInAsync();
        var cut = Open(typeof(FiscalYearListComponent));

        // Clicked inside the wait, so the click retries until the button is rendered.
        cut.WaitForAssertion(() => cut.Find("button.btn-year").Click());

        // The expected year comes from today's Nepali fiscal year start, so the test holds on any
        // date.
        var year = NepDate.NepaliDate.Now.FiscalYearStartDate().Year;
        // The proposed year has the form start/start+1.
        cut.WaitForAssertion(() => Assert.Contains($"{year}/{year + 1}", cut.Markup));
    }

    /// <summary>
    /// Picking tomorrow on the cash closing screen shows an error and does not reload the
    /// transactions.
    /// </summary>
    [Fact]
    public async Task CashClosingRejectsAFutureDate()
    {
        await SignInAsync();
        var cut = Open(typeof(CashClosingComponent));
        // Exactly one transactions request is sent on opening.
        cut.WaitForAssertion(() => Assert.Single(Sent, s => s.StartsWith("GET /accounting/api/1/Reports/usertransactions")));

        var date = cut.FindComponent<DatePickerComponent>();
        // The date is picked through the picker's OnSelect callback, as a Nepali date string.
        await date.InvokeAsync(() => date.Instance.OnSelect.InvokeAsync(NepDate.NepaliDate.Now.AddDays(1).ToString()));

        Assert.Contains("Future date is not allowed. Please select a valid date.", Toasts.Errors);
        // Still a single request, so the future date was rejected before any reload.
        Assert.Single(Sent, s => s.StartsWith("GET /accounting/api/1/Reports/usertransactions"));
    }

    /// <summary>
    /// An invalid email blocks the save with an error. A valid email lets the bank be added.
    /// </summary>
    [Fact]
    public async Task BankFormChecksTheEmailAndSavesTheBank()
    {
        await SignInAsync();
        var cut = Open(typeof(BanksComponent));
        cut.WaitForAssertion(() => Assert.Contains(Sent, s => s.StartsWith("GET /accounting/api/1/Banks/banks")));
        cut.Find("button.btn-add").Click();
        // The form's fields appear only after the add button opens the form.
        cut.WaitForAssertion(() => Assert.Contains(cut.FindComponents<ScomsTextBox>(), b => b.Instance.Label == "Bank Name"));

        await Set(cut.FindComponents<ScomsTextBox>().Single(b => b.Instance.Label == "Bank Name"), b => b.ValueChanged, "Nabil Bank");
        // No @ and no domain, so the address is invalid.
        await Set(cut.FindComponents<ScomsTextBox>().Single(b => b.Instance.Label == "Email"), b => b.ValueChanged, "not-an-email");
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Save").Click();
        cut.WaitForAssertion(() => Assert.Contains("Invalid email address", Toasts.Errors));

        await Set(cut.FindComponents<ScomsTextBox>().Single(b => b.Instance.Label == "Email"), b => b.ValueChanged, "info@nabil.test");
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Save").Click();

        // The same form saves once the email is corrected.
        cut.WaitForAssertion(() => Assert.Contains("Bank added successfully", Toasts.Successes));
        var banks = await Api.CreateClient().GetFromJsonAsync<List<BankInfoDto>>("accounting/api/1/Banks/banks");
        Assert.Contains(banks!, b => b.BankName == "Nabil Bank");
    }

    /// <summary>
    /// A bank saved as a saving account keeps that type.
    /// </summary>
    [Fact]
    public async Task ASavingBankIsSaved()
    {
        await SignInAsync();
        var cut = Open(typeof(BanksComponent));
        cut.WaitForAssertion(() => Assert.Contains(Sent, s => s.StartsWith("GET /accounting/api/1/Banks/banks")));
        cut.Find("button.btn-add").Click();
        // The category and account type are chosen by clicking, as a user would: open the input by
        // its placeholder, then pick the list item with the wanted text.
        cut.WaitForAssertion(() => cut.Find("input[placeholder='Bank Category']").Click());
        cut.FindAll("li.dropdown-li").Single(li => li.TextContent.Trim() == "Commercial Banks").Click();
        cut.Find("input[placeholder='Account Type']").Click();
        cut.FindAll("li.dropdown-li").Single(li => li.TextContent.Trim() == "Saving").Click();
        foreach (var (label, value) in new[] { ("Bank Name", "Nabil Bank"), ("Account No.", "0101"), ("Address", "Kathmandu") })
            await Set(cut.FindComponents<ScomsTextBox>().Single(b => b.Instance.Label == label), b => b.ValueChanged, value);

        var save = cut.FindAll("button").Single(b => b.TextContent.Trim() == "Save");
        // The save button is enabled once the category, type, name, number and address are filled
        // in.
        Assert.False(save.HasAttribute("disabled"));
        save.Click();

        cut.WaitForAssertion(() => Assert.Contains("Bank added successfully", Toasts.Successes));
        var banks = await Api.CreateClient().GetFromJsonAsync<List<BankInfoDto>>("accounting/api/1/Banks/banks");
        // The stored account type is Saving.
        Assert.Equal((short)AccountTypes.Saving, banks!.Single(b => b.BankName == "Nabil Bank").AcTypeId);
    }

    /// <summary>
    /// Edits an existing bank's number, then adds a second bank in the same form. AnswerLater is
    /// set before sign-in, so it applies to the whole run.
    /// </summary>
    [Fact]
    public async Task ABankIsEditedAndASecondAddedWithAnswersArrivingLate()
    {
        AnswerLater = true;
        await SignInAsync();
        var api = Api.CreateClient();
        await api.PostAsJsonAsync("accounting/api/1/Banks/submitbank", new { AccountId = 0, CategoryId = 1, AcTypeId = (short)AccountTypes.Saving, BankName = "Nabil Bank", AccountNo = "0101", Address = "Kathmandu" });
        var cut = Open(typeof(BanksComponent));
        // Clicks the edit icon's parent button once the list has loaded.
        cut.WaitForAssertion(() => cut.Find("i.fa-edit").ParentElement!.Click());
        // The form is filled from the stored bank, so it shows the account number 0101.
        cut.WaitForAssertion(() => Assert.Equal("0101", cut.FindComponents<ScomsTextBox>().Single(b => b.Instance.Label == "Account No.").Instance.Value));

        await Set(cut.FindComponents<ScomsTextBox>().Single(b => b.Instance.Label == "Account No."), b => b.ValueChanged, "0102");
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Update").Click();
        cut.WaitForAssertion(() => Assert.Contains("Bank updated successfully", Toasts.Successes));
        // The list shows the changed number after the update.
        cut.WaitForAssertion(() => Assert.Contains("0102", cut.Markup));

        cut.Find("button.btn-add").Click();
        // After the update, Add opens an empty form: the number is null, not the edited bank's
        // number.
        cut.WaitForAssertion(() => Assert.Null(cut.FindComponents<ScomsTextBox>().Single(b => b.Instance.Label == "Account No.").Instance.Value));
        // In this form the category and account type are each the only dropdown of their generic
        // types.
        var category = cut.FindComponents<ScomsDropdownList<short, AccountTreeDto>>().Single();
        await category.InvokeAsync(() => category.Instance.SelectedValueChanged.InvokeAsync((short)1));
        var type = cut.FindComponents<ScomsDropdownList<short, string>>().Single();
        await type.InvokeAsync(() => type.Instance.SelectedValueChanged.InvokeAsync((short)AccountTypes.Current));
        foreach (var (label, value) in new[] { ("Bank Name", "Himalayan Bank"), ("Account No.", "0201"), ("Address", "Lalitpur") })
            await Set(cut.FindComponents<ScomsTextBox>().Single(b => b.Instance.Label == label), b => b.ValueChanged, value);
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Save").Click();

        cut.WaitForAssertion(() => Assert.Contains("Bank added successfully", Toasts.Successes));
        cut.WaitForAssertion(() => Assert.Contains("Himalayan Bank", cut.Markup));
        Assert.Empty(Toasts.Errors);
        var banks = await api.GetFromJsonAsync<List<BankInfoDto>>("accounting/api/1/Banks/banks");
        // Both banks are stored: the edited one as 0102 and the new one as 0201. The numbers are
        // compared sorted, so their order in the list does not matter.
        Assert.Equal(["0102", "0201"], banks!.Select(b => b.AccountNo).Order());
    }

    /// <summary>
    /// The profile and the transactions screen both load the vendor by id 7.
    /// </summary>
    [Fact]
    public async Task VendorProfileAndTransactionsLoadTheVendor()
    {
        await SignInAsync();
        // The customer is posted with AccountId 7 and type "3".
        await Api.CreateClient().PostAsJsonAsync("accounting/api/1/Customers/submitcustomer", new { AccountId = 7, Name = "Himal Traders", Type = "3" });

        // The profile is rendered directly with its id and menu parameters.
        var profile = Render<VendorProfileComponent>(p => p.Add(c => c.Id, 7).Add(c => c.ApplicationUrl, "accounting").Add(c => c.MenuUrl, "setup"));
        profile.WaitForAssertion(() => Assert.Contains("Himal Traders", profile.Markup));

        // The extra parameters add to the sub menu's ones. Concat followed by ToDictionary would
        // throw on a repeated key.
        var transactions = Open(typeof(VendorTransactionsComponent), new() { ["VendorId"] = 7, ["CustomerType"] = CustomerTypes.Customer });
        // The transactions screen asks for account 7's sub ledger, with its range starting at
        // 2082/04/01.
        transactions.WaitForAssertion(() => Assert.Contains(Sent, s => s.StartsWith("GET /accounting/api/1/Reports/subledger?accountId=7&fromDate=2082/04/01")));
        Assert.Empty(Toasts.Errors);
    }

    /// <summary>
    /// Every transaction type offered for a vendor opens a view with a table, and none of them
    /// shows an error.
    /// </summary>
    [Fact]
    public async Task EachTransactionTypeOfferedForAVendorOpensItsView()
    {
        await SignInAsync();
        var cut = Open(typeof(VendorTransactionsComponent), new() { ["VendorId"] = 7, ["CustomerType"] = CustomerTypes.Customer });
        var types = cut.FindComponent<ScomsDropdownList<VendorTransactionType, string>>();

        // The offered types are copied before the loop. Each one is an enum name, which is parsed
        // back to select it.
        foreach (var type in types.Instance.DataSource.ToList())
        {
            await types.InvokeAsync(() => types.Instance.SelectedValueChanged.InvokeAsync(Enum.Parse<VendorTransactionType>(type)));
            // Each selection must render at least one table before the next type is tried.
            cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll("table")));
        }
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task ASuppliersPurchaseViewShowsTheDateItsPurchaseWasMadeOn()
    {
        await SignInAsync();
        // As the purchase form sends it: the date picked as PurchaseDate, no save date.
        await Api.CreateClient().PostAsJsonAsync("pos/api/1/Purchase/submitpurchase", new DtoForPurchaseMaster { AccountId = 7, PurchaseBillNo = "EPS-101", PurchaseDate = "2082/08/20", NetAmount = 1500, Remarks = "Pens" });
        // The vendor is opened as a supplier, so the purchase view lists that vendor's purchases.
        var cut = Open(typeof(VendorTransactionsComponent), new() { ["VendorId"] = 7, ["CustomerType"] = CustomerTypes.Suppliers });
        var types = cut.FindComponent<ScomsDropdownList<VendorTransactionType, string>>();
        await types.InvokeAsync(() => types.Instance.SelectedValueChanged.InvokeAsync(VendorTransactionType.Purchase));

        // The purchase's row, found by its bill number, shows the PurchaseDate it was posted with.
        cut.WaitForAssertion(() => Assert.Contains("2082/08/20", cut.FindAll("tr").Single(r => r.TextContent.Contains("EPS-101")).TextContent));
    }

    /// <summary>
    /// A supplier added on the customers and suppliers screen is listed and stored for purchases.
    /// ManageHead is set before sign-in, and the office and year are stored before the screen
    /// opens.
    /// </summary>
    [Fact]
    public async Task ASupplierAddedOnCustomersSuppliersIsListedAndKeptForPurchasesWithAnswersArrivingLate()
    {
        AnswerLater = true;
        ScomsConfig.ManageHead = new ManageHead { Customer = "Sundry Debtors", Supplier = "Sundry Creditors" };
        await SignInAsync();
        // The office and year stored here, both 1, are the ones the saved supplier must carry.
        Store("officeId", 1);
        Store("userYear", 1);
        var cut = Open(typeof(CustomerSuppliersComponent));
        cut.WaitForAssertion(() => Assert.Contains(Sent, s => s.StartsWith("GET /accounting/api/1/Customers/customers")));
        var type = cut.FindComponent<ScomsDropdownList<CustomerTypes, string>>();
        // Choosing Suppliers before adding makes the form an "Add Supplier" form.
        await type.InvokeAsync(() => type.Instance.SelectedValueChanged.InvokeAsync(CustomerTypes.Suppliers));
        cut.WaitForAssertion(() => cut.Find("button.btn-add").Click());
        cut.WaitForAssertion(() => Assert.Contains(cut.FindComponents<ScomsTextBox>(), b => b.Instance.Label == "Contact Person"));
        Assert.Contains("Add Supplier", cut.Markup);

        foreach (var (label, value) in new[] { ("Name", "Himal Stationers"), ("Address", "Pokhara"), ("Contact Person", "Hari") })
            await Set(cut.FindComponents<ScomsTextBox>().Single(b => b.Instance.Label == label), b => b.ValueChanged, value);
        // The contact number is entered in a masked text box, which is a different component from
        // the plain boxes above.
        foreach (var (label, value) in new[] { ("Contact No", "9800000001") })
            await Set(cut.FindComponents<ScomsMaskTextBox>().Single(b => b.Instance.Label == label), b => b.ValueChanged, value);
        await Set(cut.FindComponents<ScomsMaskTextBox>().Single(b => b.Instance.Label == "Pan No."), b => b.ValueChanged, "123456789");
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Add").Click();

        // The entry form closes once the save succeeds.
        cut.WaitForAssertion(() => Assert.Empty(cut.FindComponents<VendorEntryComponent>()));
        Assert.Empty(Toasts.Errors);
        Assert.Contains("Customer/Supplier added successfully.", Toasts.Successes);
        cut.WaitForAssertion(() => Assert.Contains("Himal Stationers", cut.Markup));
        // The saved supplier carries the Suppliers type as its number in text, TypeId 4, office 1
        // and year 1. The "is var c" pattern only names the found entry, so the tuple can be built
        // from it.
        var saved = await Api.CreateClient().GetFromJsonAsync<List<CustomersDto>>("accounting/api/1/Customers/customers");
        // Purchases list the suppliers of this type, and book them under the suppliers' head, in the signed-in office and year.
        Assert.Equal((((int)CustomerTypes.Suppliers).ToString(), 4, 1, 1), saved!.Single(c => c.Name == "Himal Stationers") is var c ? (c.Type, c.TypeId, c.OfficeId, c.YearId) : default);
    }

    /// <summary>
    /// An invalid email shows an error, and no customer is submitted.
    /// </summary>
    [Fact]
    public async Task VendorEntryChecksTheEmail()
    {
        await SignInAsync();
        // The entry form opened on its own starts empty.
        var cut = Open(typeof(VendorEntryComponent));
        cut.WaitForAssertion(() => Assert.Contains(cut.FindComponents<ScomsTextBox>(), b => b.Instance.Label == "Email"));

        await Set(cut.FindComponents<ScomsTextBox>().Single(b => b.Instance.Label == "Email"), b => b.ValueChanged, "not-an-email");
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Add").Click();

        cut.WaitForAssertion(() => Assert.Contains("Invalid email address.", Toasts.Errors));
        // The check happens before the submit request is sent.
        Assert.DoesNotContain(Sent, s => s.StartsWith("POST /accounting/api/1/Customers/submitcustomer"));
    }
}
