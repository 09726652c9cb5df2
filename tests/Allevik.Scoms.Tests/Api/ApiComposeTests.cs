/*
 * Runs the application's HTTP API in process through WebApplicationFactory and drives it with the
 * app's own typed clients, then checks that reports, lists and dashboards read back what earlier
 * calls saved. Each test writes through one client or a raw JSON post and reads through a
 * different endpoint. It then compares tuples of fields in order against the seeded data. Raw
 * calls that return JsonArray or JsonObject are used where a field is read by its JSON name
 * instead of through a DTO.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using CYRODEX.Client.Services.Accounting;
using CYRODEX.Client.Services.Auth;
using CYRODEX.Client.Services.Search;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Client.Services.Dashboard;
using CYRODEX.Client.Services.Examination;
using CYRODEX.Client.Services.HRM;
using CYRODEX.Client.Services.OnBoarding;
using CYRODEX.Shared.Scoms.StudentEntrance;
using Allevik.Scoms.Shared.Services.UgcReport;
using CYRODEX.Shared.Dtos.Scoms.UgcReport;
using CYRODEX.Client.Services.Students;
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.StudentTransaction;
using CYRODEX.Shared.ScomsInventory;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Shared.Services.BusTracker;
using Allevik.Scoms.Shared.Services.Conversation;
using Allevik.Scoms.Shared.Services.Library;
using CYRODEX.Client.Services.General;
using CYRODEX.Shared.Conversation;
using CYRODEX.Shared.GPS;
using Allevik.Scoms.Shared.Services.Pos;
using CYRODEX.Shared.Scoms.Library;
using Microsoft.AspNetCore.Mvc.Testing;
using NepDate;

namespace Allevik.Scoms.Tests;

/// <summary>The answers the API stand-in composes from what the app saved elsewhere, through the app's clients.</summary>
public class ApiComposeTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so each test gets its own host, which
    /// Dispose shuts down.
    /// </summary>
    private readonly WebApplicationFactory<Program> factory = new();
    /// <summary>
    /// Every read builds a new HttpClient from the factory, so a header set on one client, as As
    /// does, does not reach the others.
    /// </summary>
    private HttpClient Http => factory.CreateClient();
    /// <summary>
    /// MonthStart keeps the first eight characters of today's date string (year and month with
    /// their separators) and sets day 01, so MonthStart..Today covers this month so far. Both are
    /// static and are set once when the class is first used.
    /// </summary>
    private static readonly string Today = NepaliDate.Now.ToString(), MonthStart = Today[..8] + "01";

    public void Dispose() => factory.Dispose();

    [Fact]
    public async Task VouchersMakeTheTrialBalanceLedgersCashAndOverview()
    {
        // Both vouchers are balanced and dated today, so every report read below comes from these
        // four ledger lines alone: 5000 from account 2 into account 1, and 300 from account 1 into
        // account 6.
        var vouchers = new VoucherClient(Http);
        // Seeded sub ledgers: 1 Cash in Hand, 2 Nabil Bank, 6 Stationery Expense.
        await vouchers.SubmitVoucherSaveAsync(new VoucherSaveDto { VType = VoucherTypes.Journal, FYearId = 2, OfficeId = 1, CUserId = 2, SaveDate = Today, Narration = "Cash to bank",
            Ledgers = [new() { AccountId = 1, DrAmount = 5000 }, new() { AccountId = 2, CrAmount = 5000 }] });
        await vouchers.SubmitVoucherSaveAsync(new VoucherSaveDto { VType = VoucherTypes.Payment, FYearId = 2, OfficeId = 1, CUserId = 2, SaveDate = Today, Narration = "Pens",
            Ledgers = [new() { AccountId = 6, DrAmount = 300 }, new() { AccountId = 1, CrAmount = 300 }] });

        var reports = new ReportClient(Http);
        var trial = await reports.GetTrialBalanceReportsAsync(MonthStart, Today, 1, false);
        // Each row sums its sub ledger's debits and credits and takes Closing as Dr − Cr: 5000 −
        // 300 = 4700, 0 − 5000 = −5000, 300 − 0 = 300. Assert.Equal compares the sequences in
        // order, so the rows must come back as accounts 1, 2, 6.
        Assert.Equal([("Cash in Hand", 5000m, 300m, 4700m), ("Nabil Bank", 0m, 5000m, -5000m), ("Stationery Expense", 300m, 0m, 300m)],
            trial.Select(r => (r.SubLedger, r.DrAmount, r.CrAmount, r.Closing)));
        Assert.Equal("Cash & Bank", trial[0].MainLedger);
        // The profit-and-loss report keeps only the expense row and the balance sheet only the
        // cash and bank rows, so the two divide the trial balance rows between them.
        Assert.Equal(["Stationery Expense"], (await reports.GetBProfitLossReportsAsync(MonthStart, Today, 1, false)).Select(r => r.SubLedger));
        Assert.Equal(["Cash in Hand", "Nabil Bank"], (await reports.GetBalanceSheetReportsAsync(MonthStart, Today, 1, false)).Select(r => r.SubLedger));
        // A range with no vouchers gives an empty list, not rows of zeros.
        Assert.Empty(await reports.GetTrialBalanceReportsAsync("2000/01/01", "2000/01/30", 1, false));
        // Main ledger 1 gathers the closings of the two sub ledgers under it, the same 4700 and
        // −5000.
        Assert.Equal([4700m, -5000m], (await reports.GetMainLedgerReportsAsync(1, MonthStart, Today, 1, false)).Select(r => r.Closing));

        var cash = await reports.GetSubLedgerReportsAsync(1, MonthStart, Today, 1);
        // The statement for account 1 lists each voucher under its narration, on the side where it
        // hit cash. It ends with a Closing Balance row carrying 5000 − 300 = 4700 as a debit.
        Assert.Equal([("Cash to bank", 5000m, 0m), ("Pens", 0m, 300m), ("Closing Balance", 4700m, 0m)], cash.Select(r => (r.Heading, r.DrAmount, r.CrAmount)));
        var day = await reports.GetUserTransactionAsync(Today, 0, 1);
        // The day's cash list runs: an opening row of zeros, one row per voucher that touched
        // cash, a CashClosing row summing both sides (5000 and 300), then a Total row with the net
        // 4700.
        Assert.Equal([(CashClosingReferenceType.OpeningCashClosing, 0m, 0m), (CashClosingReferenceType.Voucher, 5000m, 0m), (CashClosingReferenceType.Voucher, 0m, 300m),
            (CashClosingReferenceType.CashClosing, 5000m, 300m), (CashClosingReferenceType.Total, 4700m, 0m)], day.Select(r => (r.CashClosingReferenceType, r.DrAmount, r.CrAmount)));
        // Saving only the CashClosing row closes the day for user 2, after which the list no
        // longer offers that row.
        await vouchers.SubmitUserTransactionSaveAsync(new UserTransactionsDto { UserId = 2, SaveDate = Today, UserTransactions = day.Where(r => r.CashClosingReferenceType == CashClosingReferenceType.CashClosing) });
        Assert.DoesNotContain(await reports.GetUserTransactionAsync(Today, 0, 1), r => r.CashClosingReferenceType == CashClosingReferenceType.CashClosing);

        var month = NepaliDate.Now.Month;
        var overview = await Http.GetFromJsonAsync<JsonArray>("accounting/api/1/Reports/dashboardcb?fiscalYearId=2&officeId=1");
        // Each dashboard array holds one entry per month, and the current month sits at (month +
        // 8) % 12: month 4 gives 0, month 12 gives 8, month 1 gives 9 and month 3 gives 11. That
        // slot's cash and bank equal the closings above.
        Assert.Equal((4700m, -5000m), ((decimal)overview![(month + 8) % 12]!["cash"]!, (decimal)overview[(month + 8) % 12]!["bank"]!));
        // The profit-and-loss dashboard's slot for the same month carries the 300 expense.
        Assert.Equal(300m, (decimal)(await Http.GetFromJsonAsync<JsonArray>("accounting/api/1/Reports/dashboardplbl?fiscalYearId=2&officeId=1"))![(month + 8) % 12]!["expenses"]!);
        // The accounts offered for fee payment are the cash and bank ledgers, each with its
        // closing as balance.
        Assert.Equal([("Cash in Hand", 4700m), ("Nabil Bank", -5000m)], (await new FeePaymentClient(Http).GetAccountsAsync(1)).Select(a => (a.Name, a.Balance)));
    }

    [Fact]
    public async Task ABulkInvoiceBillsTheClassByItsRatesAndTheFeeReportsFollowThePayment()
    {
        var billing = new BillingClient(Http);
        var heads = await billing.AccountSetupForClassAsync(1, 1, 1, 1, 1);
        // The class's income heads come with their period and rate, and these two rates give every
        // amount in this test.
        Assert.Equal([("Tuition Fee", "Monthly", 2500m), ("Exam Fee", "Annual", 800m)], heads!.Select(h => (h.AccountName, h.Period, h.Rate)));
        var months = (await billing.GetUpCommingBilledMonthsAsync(1, 1, 1, 1, 1))!;
        // With nothing billed yet, the upcoming months start at the first month and list all
        // twelve.
        Assert.Equal(("Baishakh", 12), (months[0].MonthName, months.Count));

        // Baishakh and Jestha's tuition and the annual exam fee, as the Bulk Invoice screen sends them.
        var bill = new DtoForTransactionProcessing { StudentId = 1, ClassId = 1, YearId = 1, GroupId = 1, ShiftId = 1, OfficeId = 1, UserId = 2, MonthName = "Up to Jestha",
            InvoiceDetails = [new() { Id = 1, MonthId = 1, Amount = 2500 }, new() { Id = 1, MonthId = 2, Amount = 2500 }, new() { Id = 2, MonthId = 1, Amount = 800 }] };
        // The bill totals 2500 + 2500 + 800 = 5800, the figure that the request detail, the dues
        // and the payment below all use.
        Assert.True((await billing.BulkInvoiceAsync(bill, ""))!.IsSuccess);
        var request = Assert.Single((await billing.GetBulkInvoiceRequestsAsync(1, 1))!);
        // One request is logged, marked Completed, with the class, group and shift ids resolved to
        // their names.
        Assert.Equal(("One", RequestStatus.Completed, "Up to Jestha", "2083", "General", "Morning"), (request.ClassName, request.Status, request.Month, request.Year, request.Group, request.Shift));
        var detail = Assert.Single((await billing.GetBulkInvoiceRequestDetailsAsync($"{request.RequestId}"))!);
        Assert.Equal(("Sita", "One", "5800"), (detail.FirstName, detail.ClassName, detail.Rate));
        // The last billed month is now the second. `is var` always matches, so the default branch
        // is never taken; it only lets the single row be read into a tuple within one expression.
        Assert.Equal(("C", "Jestha"), Assert.Single((await billing.GetStudentsLastBilledMonthAsync(1, 1, 1))!) is var last ? (last.Status, last.MonthName) : default);
        // Billing moves the upcoming months on, so they now start at the month after the last one
        // billed.
        Assert.Equal("Asar", (await billing.GetUpCommingBilledMonthsAsync(1, 1, 1, 1, 1))![0].MonthName);
        Assert.Equal(("One", "General", "Morning", "Jestha"), Assert.Single((await billing.GetClassesBilledMonthAsync(1))!) is var billed
            ? (billed.ClassName, billed.GroupType, billed.ShiftName, billed.MonthName) : default);

        var transactions = new TransactionClient(Http);
        // The dues before payment are the whole 5800. A payment of exactly that amount to account
        // 1 leaves status Nil and balance 0.
        Assert.Equal(("Dues", 5800d), (await transactions.GetDuesListAsync(1, 1, 1)).Select(d => (d.Status, d.Balance)).Single());
        await Http.PostAsJsonAsync("scomsbilling/api/1/PaymentProcessing/paymentprocess", new DtoForTransactionProcessing
            { StudentId = 1, OfficeId = 1, UserId = 2, TenderAmount = 5800, PaymentAccounts = [new() { AccountId = 1, Amount = 5800 }] });
        Assert.Equal(("Nil", 0d), (await transactions.GetDuesListAsync(1, 1, 1)).Select(d => (d.Status, d.Balance)).Single());
        var receipt = Assert.Single(await transactions.DayBookAsync(Today, Today, 1));
        // The payment shows once in today's day book as a cash receipt credited 5800. It carries
        // the parent's name, the cash ledger and user 2's name.
        Assert.Equal(("CashReceipt", 5800m, "Sita Parent", "Cash in Hand", "Asha Admin"), (receipt.Ref, receipt.CrAmount, receipt.Heading, receipt.Ledger, receipt.UserName));
        Assert.Equal(5800m, Assert.Single(await transactions.IntimationsInfoAsync(Today, Today, 1)).DrAmount);
        Assert.Equal(("Sita Parent", 5800m), (await transactions.GetMaterializedViewsAsync(1, Today, Today)).Select(v => (v.CustomerName, v.Amount)).Single());
        // `is { } matrix` falls to default when the call gives null, and default then fails the
        // comparison instead of throwing.
        Assert.Equal((5800d, 5800d), await new DashboardClient(Http).GetDashMatrixAsync(1, 1) is { } matrix ? (matrix.TotalBillAmount, matrix.TotalCollection) : default);
        // The fee dashboard is asked for the year taken from the first four characters of Today,
        // and some month in it must show the 5800 receipt.
        Assert.Contains(await Http.GetFromJsonAsync<JsonArray>($"accounting/api/1/Reports/dashboardfees?year={Today[..4]}&officeId=1")!, m => (decimal)m!["receipt"]! == 5800);

        // A month still to come billed in advance, and a deposit.
        await Http.PostAsJsonAsync("scomsbilling/api/1/Invoice/miscinsertwithoutreceive?studentId=1&yearId=1", new DtoForTransactionProcessing
            { StudentId = 1, InvoiceDetails = [new() { Id = 1, MonthId = 12, MonthName = "Chaitra", Title = "Tuition Fee", Amount = 2500 }] });
        // The invoice for the last month, saved without a receipt, lists as an advance invoice for
        // fiscal year 2 with its 2500 debit.
        Assert.Equal(("Sita Parent", "Chaitra", 2500m), (await Http.GetFromJsonAsync<JsonArray>("scomsbilling/api/1/Transactions/advanceGeneratedInvoices?fiscalYearId=2"))!
            .Select(a => ((string?)a!["studentName"], (string?)a["monthName"], (decimal)a["drAmount"]!)).Single());
        await new StudentDepositClient(Http).AddTransactionAsync(new DtoForStudentDeposit { StudentId = 1, CrAmount = 500 });
        // A 500 credit deposit gives the deposit summary one row with balance 500, naming the
        // student and the father.
        Assert.Equal(("Sita Parent", "Pawan Parent", 500m), (await new StudentDepositClient(Http).GetDepositSummaryAsync()).Select(d => (d.StudentName, d.ParentName, d.Balance)).Single());
    }

    [Fact]
    public async Task AnAnnualHeadBilledToTheStudentInTheYearIsNotApplicableAgain()
    {
        var billing = new BillingClient(Http);
        await billing.PaymentBillInsertAsync(new DtoForTransactionProcessing { StudentId = 1, ClassId = 1, YearId = 1, GroupId = 1, ShiftId = 1, OfficeId = 1, UserId = 2, MonthName = "Baishakh",
            InvoiceDetails = [new() { Id = 1, MonthId = 1, Amount = 2500 }, new() { Id = 2, MonthId = 1, Amount = 800 }] });
        // After the first month is billed with both heads, monthly tuition stays applicable to the
        // student. The annual exam head, already billed this year, does not.
        Assert.Equal([("Tuition Fee", true), ("Exam Fee", false)], (await billing.AccountSetupAsync(1, 1, 1, 1, 1, 1))!.Select(s => (s.AccountName, s.Applicable)));
    }

    [Fact]
    public async Task APaymentBeyondTheStudentsBalanceIsAnAdvanceDeposit()
    {
        await Http.PostAsJsonAsync("scomsbilling/api/1/Invoice/miscinsertwithoutreceive?studentId=1&yearId=1", new DtoForTransactionProcessing
            { StudentId = 1, InvoiceDetails = [new() { Id = 1, MonthId = 1, Title = "Tuition Fee", Amount = 2500 }] });
        await Http.PostAsJsonAsync("scomsbilling/api/1/PaymentProcessing/paymentprocess", new DtoForTransactionProcessing
            { StudentId = 1, OfficeId = 1, UserId = 2, TenderAmount = 3000, PaymentAccounts = [new() { AccountId = 1, Amount = 3000 }] });
        // Paying 3000 against the 2500 invoice leaves 3000 − 2500 = 500 over, which the summary
        // records as a deposit of 500 with no withdrawal.
        Assert.Equal(("Sita Parent", 500m, 0m, 500m), (await new StudentDepositClient(Http).GetDepositSummaryAsync()).Select(d => (d.StudentName, d.DepositAmount, d.WithdrawAmount, d.Balance)).Single());
    }

    [Fact]
    public async Task AStudentsBillOfSomeHeadsIsAnInvoiceAndAnEstimateBillsNothing()
    {
        var (billing, transactions) = (new BillingClient(Http), new TransactionClient(Http));
        // Sita's Baishakh tuition, as her profile's Generate Bill sends it with the exam fee switched off.
        DtoForTransactionProcessing Bill() => new() { StudentId = 1, ClassId = 1, YearId = 1, GroupId = 1, ShiftId = 1, OfficeId = 1, UserId = 2, MonthName = "Baishakh",
            InvoiceDetails = [new() { Id = 1, MonthId = 1, Amount = 2500 }] };

        // Bill builds a new DTO on each call, so the estimate and the real bill send separate
        // objects. The estimate reports success but posts nothing: the balance stays 0 and the
        // first month is still upcoming.
        Assert.Equal(EnumIndividualBillGenerate.InvoiceGenerateSuccessFully, await billing.GenerateIndividualEstimatedBillAsync(Bill()));
        Assert.Equal(0m, (await transactions.TransactionsAsync(1, 1)).Balance);
        Assert.Equal("Baishakh", (await billing.GetUpCommingBilledMonthsAsync(1, 1, 1, 1))![0].MonthName);

        // The real bill posts the 2500. The ledger then holds one transaction dated today, the
        // upcoming months move to the second, and today's intimations show the 2500 debit.
        Assert.Equal(EnumPaymentTransaction.Success, await billing.PaymentBillInsertAsync(Bill()));
        Assert.Equal((2500m, Today), (await transactions.TransactionsAsync(1, 1)) is var ledger ? (ledger.Balance, Assert.Single(ledger.Transactions).SaveDate) : default);
        Assert.Equal("Jestha", (await billing.GetUpCommingBilledMonthsAsync(1, 1, 1, 1))![0].MonthName);
        Assert.Equal(2500m, Assert.Single(await transactions.IntimationsInfoAsync(Today, Today, 1)).DrAmount);
    }

    [Fact]
    public async Task ALedgerRowOffersReverseToWhomTheMenusAllowAndAReversalShowsInTheLedgerAndBalance()
    {
        // As signs in with the given credentials and reads Token from the JSON answer. It puts the
        // token as a Bearer header on a fresh client, so each TransactionClient it returns stays
        // bound to one user.
        async Task<TransactionClient> As(string user, string password)
        {
            var login = await (await Http.PostAsJsonAsync("authorization/api/1/Account/login", new { userName = user, password })).Content.ReadFromJsonAsync<JsonObject>();
            var http = Http;
            http.DefaultRequestHeaders.Authorization = new("Bearer", (string?)login!["Token"]);
            return new TransactionClient(http);
        }
        await Http.PostAsJsonAsync("scomsbilling/api/1/Invoice/miscinsertwithoutreceive?studentId=1&yearId=1", new DtoForTransactionProcessing
            { StudentId = 1, InvoiceDetails = [new() { Id = 1, MonthId = 1, Title = "Tuition Fee", Amount = 750 }] });
        var (admin, parent) = (await As("admin", "Admin@123"), await As("parent", "Parent@123"));
        var bill = Assert.Single((await admin.TransactionsAsync(1, 1)).Transactions);
        // For the admin the invoice row offers Reverse with its panel and icon. For the parent the
        // same row offers no function, so the offer follows the signed-in user.
        Assert.Equal(("Reverse", "OpenReverseTransactionPanel", "fa fa-rotate-left"), (bill.Function, bill.FunctionName, bill.Icon));
        Assert.Null(Assert.Single((await parent.TransactionsAsync(1, 1)).Transactions).Function);

        // As the screen's reverse panel sends it for an invoice row.
        Assert.True((await admin.ReverseTransactionAsync(new DtoForInvoiceReverse { MasterId = bill.MasterId, IntimationType = IntimationType.BookInvoice, Remarks = "Billed twice" })).IsSuccess);
        var ledger = await admin.TransactionsAsync(1, 1);
        // The reversal adds an Ir row crediting the same 750, so the running balance goes 750 then
        // 0. The remarks ride on the reversal row, and neither row offers a function any more.
        Assert.Equal([("B", 750m, 0m, 750m), ("Ir", 0m, 750m, 0m)], ledger.Transactions.Select(t => (t.Ref, t.DrAmount, t.CrAmount, t.Balance)));
        Assert.Equal(("Billed twice", null, null), (ledger.Transactions[1].Remarks, ledger.Transactions[0].Function, ledger.Transactions[1].Function));
        Assert.Equal(0m, ledger.Balance);
    }

    [Fact]
    public async Task StudentsListTheYearsStudentsWithTheirNamesAndBulkSettingsKeepWhatIsUnticked()
    {
        // Status "C" lists the year's one student with class, section and father's name and
        // number, while status "L" lists none.
        var listed = Assert.Single((await new DashboardClient(Http).StudentListForDashboardAsync(new StudentSearchModel { YearId = 1, OfficeId = 1, Status = "C" }))!);
        Assert.Equal(("Sita", "One", "A", "Pawan", "9800000003"), (listed.FirstName, listed.ClassName, listed.SectionName, listed.FatherFirstName, listed.FatherMobileNo));
        Assert.Empty((await new DashboardClient(Http).StudentListForDashboardAsync(new StudentSearchModel { YearId = 1, OfficeId = 1, Status = "L" }))!);

        var billing = new BillingClient(Http);
        var setup = (await billing.GetBulkStudentAccountSetupAsync(1, 1, 1, 1, 1, 1))!;
        Assert.Equal(["Tuition Fee", "Exam Fee"], setup.AccountHeads.Select(h => h.AccountName));
        var sita = Assert.Single(setup.Students);
        // Only the exam head (income type 2) is unticked, and only this student is sent.
        // Afterwards tuition reads applicable and the exam head does not.
        sita.FeeSettings.Single(f => f.IncomeTypeId == 2).Applicable = false;
        await billing.SubmitBulkStudentAccountSetupAsync(new BatchRequestForStudentsAccountSetup { StudentBulkAccountSetups = [sita] });
        Assert.Equal([true, false], (await billing.AccountSetupAsync(1, 1, 1, 1, 1, 1))!.Select(s => s.Applicable));
    }

    [Fact]
    public async Task StudentsDetailsAndBusCardsListTheClassesStudentsWithTheirNamesGroupShiftAndParents()
    {
        var students = new StudentInfoesClient(Http);
        // With class 1 and its group, section and shift ids, the student comes back with names
        // resolved, including the mother's details and the parent e-mail. Class 2 with zero ids
        // gives nothing.
        var sita = Assert.Single(await students.GetStudentInfoAsync(1, 1, 1, 1, 1));
        Assert.Equal(("General", "Morning", "Maya", "9800000005", "parent@allevik.test"), (sita.GroupType, sita.ShiftName, sita.MotherFirstName, sita.MotherMobileNo, sita.ParentEmail));
        Assert.Empty(await students.GetStudentInfoAsync(1, 1, 2, 0, 0));
        // The transport card carries the student's and father's names, the father's number and the
        // student's unique identity string.
        var card = Assert.Single(await students.GetTransportationStudentsAsync(1, 1, 1));
        Assert.Equal(("Sita Parent", "Pawan Parent", "9800000003", "4006381333931"), (card.StudentName, card.FatherName, card.FatherMobileNo, card.UniqueIdentity));
    }

    [Fact]
    public async Task AnUpgradeMovesTheStudentsToTheTargetClassWithTheirDetailsAndHistory()
    {
        var groups = new GroupTypeClient(Http);
        await groups.SubmitGroupAsync(new DtoForGroupType { GroupType = "Science", ClassID = 2, OfficeId = 1 });
        // The new group is read back by its name to learn the id it was given, which the upgrade
        // then uses.
        var science = (await groups.GetGroupsByClassAsync(2)).Single(g => g.GroupType == "Science");
        Assert.True(science.IsActive);

        var students = new StudentInfoesClient(Http);
        // One upgrade moves student 1 from class 1 to class 2, section 2, into the new group,
        // marked Upgraded.
        var response = await students.UpgradeStudentsAsyncAsync([new DtoForStudentUpgrade { StudentId = 1, FromStudentClass = new FromStudentClass { ClassId = 1, YearId = 1, OfficeId = 1 },
            ToStudentClass = new DtoForStudentDetail { StudentId = 1, OfficeId = 1, LevelId = 1, ClassId = 2, SectionId = 2, ShiftId = 1, GroupId = science.GroupID, YearId = 1, ClassChangeStatus = StudentClassChangeStatus.Upgraded } }]);
        Assert.True(response.IsSuccess);
        // Afterwards class 1 lists no one. Class 2 with the new group and section lists the
        // student under the new names, and the academic history puts the new class before the old.
        Assert.Empty(await students.GetStudentInfoAsync(1, 1, 1, 0, 0));
        var sita = Assert.Single(await students.GetStudentInfoAsync(1, 1, 2, science.GroupID, 2));
        Assert.Equal(("Two", "Science"), (sita.ClassName, sita.GroupType));
        Assert.Equal(["Two", "One"], (await students.StudentProfileAsync(1)).AcademicHistories!.Select(h => h.ClassName));
    }

    [Fact]
    public async Task StockMovesWithPurchasesSalesIssuesAndReturnsAndRatesWithTheBulkRates()
    {
        // The new item's stock comes only from these movements: 10 bought, 3 sold, 2 issued, and 1
        // of the sold brought back.
        await new ItemClient(Http).SubmitItemAsync(new DtoForItems { ItemsName = "Chalk", ItemsCode = "CH", CategoryId = 1, PurchaseRate = 40, SalesRate = 50 });
        await Http.PostAsJsonAsync("pos/api/1/Purchase/submitpurchase", new DtoForPurchaseMaster { PurchaseDate = Today, AccountId = 5, NetAmount = 400,
            PurchaseDetails = [new() { ItemsId = 1, Quantity = 10, Rate = 40 }] });
        await Http.PostAsJsonAsync("pos/api/1/Sales/submitsales", new DtoForSalesMaster { SaveDate = Today, AccountName = "Ram", SubTotal = 150, NetAmount = 150,
            SalesDetails = [new() { ItemsId = 1, Quantity = 3, Rate = 50 }] });
        await Http.PostAsJsonAsync("pos/api/1/Issue/submitissuedetail", new DtoForIssueEntry { SaveDate = Today, DepartmentId = 1, IssueDetails = [new() { ItemsId = 1, Quantity = 2, Rate = 40 }] });
        // One of the sold three comes back, as the return screen sends it (the detail's place in the bill).
        await Http.PostAsJsonAsync("pos/api/1/Sales/salesreturn", new DtoForSalesReturn { MasterId = 1, SalesReturnDetails = [new() { DetailId = 1, ReturnedQuantity = 1 }] });

        var item = Assert.Single((await new ItemClient(Http).GetSalableItemsWithStockAsync(1, TransactionStockType.Sales))!);
        // On hand is 10 − 3 − 2 + 1 = 6.
        Assert.Equal((6m, "Stationery"), (item.Stock, item.CategoryName));
        var summary = Assert.Single((await Http.GetFromJsonAsync<JsonArray>($"pos/api/1/Stock/getstockssummary?startDate={MonthStart}&endDate={Today}&officeId=1"))!)!;
        // The summary nets the return off sales (3 − 1 = 2), gives net stock 6, and values it at
        // the purchase rate: 6 × 40 = 240.
        Assert.Equal((10m, 2m, 2m, 6m, 240m), ((decimal)summary["purchaseQty"]!, (decimal)summary["issueQty"]!, (decimal)summary["salesQty"]!, (decimal)summary["netStock"]!, (decimal)summary["netValue"]!));
        Assert.Equal(("Ram", 150m), (await new InventoryReportClient(Http).GetMaterializedViewsAsync(new MaterializedViewsFilter { FromDate = MonthStart, ToDate = Today }))!
            .Select(v => (v.CustomerName, v.TotalAmount)).First());

        var rates = new ItemsRateClient(Http);
        var rate = Assert.Single(await rates.GetBulkRatesAsync(1));
        Assert.Equal(("Chalk", 50f), (rate.ItemsName, rate.SalesRate));
        // Only NewSalesRate is changed on the row read back. After the submit, the item's sales
        // rate reads 60 instead of 50.
        rate.NewSalesRate = 60;
        await rates.SubmitBulkRateAsync([rate]);
        Assert.Equal(60f, Assert.Single((await new ItemClient(Http).GetSalableItemsWithStockAsync(1, TransactionStockType.Sales))!).SalesRate);
    }

    [Fact]
    public async Task TheInventoryReportGivesASalesCustomerItsPan()
    {
        var customers = new CustomersClient(Http);
        // The sale refers to the customer by AccountId alone, so the report must take the PAN from
        // the saved customer.
        await customers.SubmitCusSupAsync(new CustomersDto { Name = "Ram Stores", PanNo = "601234567" });
        var ram = Assert.Single(await customers.GetCusSupListAsync());
        await Http.PostAsJsonAsync("pos/api/1/Sales/submitsales", new DtoForSalesMaster { SaveDate = Today, AccountId = ram.AccountId, NetAmount = 150 });

        Assert.Equal(("Ram Stores", "601234567"), (await new InventoryReportClient(Http).GetMaterializedViewsAsync(new MaterializedViewsFilter { FromDate = Today, ToDate = Today }))!
            .Select(v => (v.CustomerName, v.CustomerPan)).Single());
    }

    [Fact]
    public async Task ACustomerAddedThroughTheFormIsActiveAndAnEditKeepsTheStatusItSends()
    {
        var customers = new CustomersClient(Http);
        // A customer submitted without setting IsActive is saved active. Sending the read-back row
        // with IsActive false then keeps it inactive.
        await customers.SubmitCusSupAsync(new CustomersDto { Name = "Ram Stores" });
        var ram = Assert.Single(await customers.GetCusSupListAsync());
        Assert.True(ram.IsActive);

        ram.IsActive = false;
        await customers.SubmitCusSupAsync(ram);
        Assert.False((await customers.GetCusSupByIdAsync(ram.AccountId)).IsActive);
    }

    [Fact]
    public async Task ABankSavedIsASubLedgerOfCashAndBankThatVouchersPostTo()
    {
        var banks = new CYRODEX.Client.Services.Accounting.BankClient(Http);
        await banks.SubmitBankAsync(new BankInfoDto { CategoryId = 1, BankName = "Sanima Bank", AccountNo = "0101" });
        var bank = Assert.Single(await banks.GetBankInfoesAsync(0));
        // Above the account tree's ids (up to 40), so no voucher line of another account reaches it.
        Assert.Equal((41, "Commercial Banks"), (bank.AccountId, bank.MainLedger));
        // The voucher screen's sub ledger list offers the bank with its id, code and name, so
        // vouchers can post to it. A 700 debit then shows as its balance among the fee payment
        // accounts.
        Assert.Contains((41, "100103", "Sanima Bank"), (await new VoucherClient(Http).GetSubLedgerListAsync(1, 1)).Select(s => (s.Id, s.Code, s.SubLedger)));
        await new VoucherClient(Http).SubmitVoucherSaveAsync(new VoucherSaveDto { VType = VoucherTypes.Journal, FYearId = 2, OfficeId = 1, SaveDate = Today,
            Ledgers = [new() { AccountId = bank.AccountId, DrAmount = 700 }, new() { AccountId = 1, CrAmount = 700 }] });
        Assert.Contains(("Sanima Bank", 700m), (await new FeePaymentClient(Http).GetAccountsAsync(1)).Select(a => (a.Name, a.Balance)));
    }

    [Fact]
    public async Task PurchasesIssuesAndReturnsPostTheirVouchersAndItemsListByCategoryWithTheirStock()
    {
        // A second category is made so that the two items fall under categories 1 and 2.
        await new ItemsCategoryClient(Http).SubmitCategoryAsync(new DtoForItemsCategory { CategoryName = "Uniform", Type = ItemsType.Stock, AssetsId = 17 });
        var items = new ItemClient(Http);
        await items.SubmitItemAsync(new DtoForItems { ItemsName = "Chalk", CategoryId = 1, PurchaseRate = 40, SalesRate = 50 });
        await items.SubmitItemAsync(new DtoForItems { ItemsName = "Shirt", CategoryId = 2, PurchaseRate = 900 });
        // A supplier (under the Sundry Creditors head, account 4, as the supplier form sets it) is a sub ledger of its own.
        await new CustomersClient(Http).SubmitCusSupAsync(new CustomersDto { Name = "Ram Stores", TypeId = 4 });
        var supplier = (short)Assert.Single(await new CustomersClient(Http).GetCusSupListAsync()).AccountId;
        var purchases = new PurchaseClient(Http);
        // Bill sets NetAmount to quantity × rate: 10 × 40 = 400 for the first item and 2 × 900 =
        // 1800 for the second.
        DtoForPurchaseMaster Bill(short item, decimal quantity, decimal rate) => new() { PurchaseType = PurchaseType.Credit, PurchaseDate = Today, AccountId = supplier, NetAmount = quantity * rate,
            CreatedBy = 2, FYearId = 2, VOfficeId = 1, Remarks = "Stock", PurchaseDetails = [new() { ItemsId = item, Quantity = quantity, Rate = rate }] };
        var bought = await purchases.SubmitPurchaseAsync(Bill(1, 10, 40));
        var uniforms = await purchases.SubmitPurchaseAsync(Bill(2, 2, 900));
        // Returning 2 of the 10 at 40 is worth 80, and issuing 3 at 40 is worth 120.
        var returned = await purchases.PurchaseReturnAsync(new DtoForPurchaseReturn { MasterId = bought.Id, CreatedBy = 2, FYearId = 2, VOfficeId = 1, PurchaseReturnDetails = [new() { DetailId = 1, ReturnedQuantity = 2 }] });
        var issued = await new IssueClient(Http).SubmitIssueAsync(new DtoForIssueMasters { SaveDate = Today, DepartmentId = 2, FYearId = 2, VOfficeId = 1, CreatedBy = 2,
            IssueDetails = [new() { ItemsId = 1, Quantity = 3, Rate = 40 }] });

        var vouchers = new VoucherClient(Http);
        // Voucher reads a voucher back and flattens its type, number, creator, amount and first
        // two ledger lines into one tuple.
        async Task<(VoucherTypes, int, string, decimal, string, string)> Voucher(int id)
        {
            var v = await vouchers.GetVoucherByIdAsync(id, 1);
            return (v.VType, v.Vno, v.CreatedBy.DisplayName, v.Amount, $"Dr {v.Ledgers[0].SubLedger} {v.Ledgers[0].DrAmount}", $"Cr {v.Ledgers[1].SubLedger} {v.Ledgers[1].CrAmount}");
        }
        // Numbers run per voucher type: the two purchases are 1 and 2, while the debit note and
        // the journal each start at 1. The return debits the supplier and credits stock, and the
        // issue debits department 2 and credits stock.
        Assert.Equal((VoucherTypes.Purchase, 1, "Asha Admin", 400m, "Dr Stationery Stock 400", "Cr Ram Stores 400"), await Voucher(bought.Values!.VoucherId));
        Assert.Equal((VoucherTypes.Purchase, 2, "Asha Admin", 1800m, "Dr Uniform Stock 1800", "Cr Ram Stores 1800"), await Voucher(uniforms.Values!.VoucherId));
        Assert.Equal((VoucherTypes.DebitNote, 1, "Asha Admin", 80m, "Dr Ram Stores 80", "Cr Stationery Stock 80"), await Voucher(returned.Values!.VoucherId));
        Assert.Equal((VoucherTypes.Journal, 1, "Asha Admin", 120m, "Dr Administration 120", "Cr Stationery Stock 120"), await Voucher(issued.Values!.VoucherId));
        // The purchase keeps its own voucher, which its edit updates.
        Assert.Equal(bought.Values.VoucherId, (await purchases.GetPurchaseAsync(bought.Id)).VoucherId);
        // Resubmitting with the purchase's MasterId edits it, so the same voucher is rewritten for
        // 440 and no new one is made.
        var again = Bill(1, 10, 40);
        (again.MasterId, again.NetAmount) = (bought.Id, 440);
        var edited = await purchases.SubmitPurchaseAsync(again);
        Assert.Equal((VoucherTypes.Purchase, 1, "Asha Admin", 440m, "Dr Stationery Stock 440", "Cr Ram Stores 440"), await Voucher(edited.Values!.VoucherId));
        Assert.Equal(bought.Values.VoucherId, edited.Values.VoucherId);
        // Stock debits 440 and credits 80 + 120 = 200, and the supplier debits 80 and credits 440
        // + 1800 = 2240. The cash ledger is in the filter but gives no row, since nothing here
        // touched cash.
        Assert.Equal([("Stationery Stock", "Stock", 440m, 200m), ("Ram Stores", "Sundry Creditors", 80m, 2240m)], (await new ReportClient(Http).GetTrialBalanceReportsAsync(MonthStart, Today, 1, false))
            .Where(r => r.SubLedger is "Stationery Stock" or "Ram Stores" or "Cash in Hand").Select(r => (r.SubLedger, r.MainLedger, r.DrAmount, r.CrAmount)));

        // The first item's stock is 10 − 2 returned − 3 issued = 5. With no category filter, both
        // items are listed.
        var chalk = Assert.Single(await items.GetItemsAsync(new ItemsFilter { CategoryId = 1 }));
        Assert.Equal(("Chalk", "Stationery", 5m, 40f), (chalk.ItemsName, chalk.CategoryName, chalk.Stock, chalk.PurchaseRate));
        Assert.Equal(2, (await items.GetItemsAsync(new ItemsFilter())).Count());
    }

    [Fact]
    public async Task ASaleIsNumberedAndBillsTheProformaItWasMadeFromAndItsReturnPostsACreditNote()
    {
        var proformas = new PerformaClient(Http);
        await proformas.SubmitPerformaAsync(new DtoForPerformaMaster { SaveDate = Today, AccountName = "Ram", NetAmount = 100 });
        await proformas.SubmitPerformaAsync(new DtoForPerformaMaster { SaveDate = Today, AccountName = "Sita", NetAmount = 200 });
        await new ItemClient(Http).SubmitItemAsync(new DtoForItems { ItemsName = "Chalk", CategoryId = 1 });
        var sales = new SalesClient(Http);
        // The first sale is made from proforma 2, which marks that proforma billed with invoice id
        // 1.
        await sales.SubmitSalesAsync(new DtoForSalesMaster { SaveDate = Today, PerformaId = 2, SalesType = PurchaseType.Cash, CreatedBy = 2, FYearId = 2, VOfficeId = 1,
            SalesDetails = [new() { ItemsId = 1, Quantity = 3, Rate = 50 }] });
        await sales.SubmitSalesAsync(new DtoForSalesMaster { SaveDate = Today, SalesType = PurchaseType.Cash });

        // Both sales are numbered in order under the SAL reference, the second even with no lines.
        Assert.Equal([("SAL", "1"), ("SAL", "2")], (await sales.GetSalesMastersAsync(new SalesFilter())).Select(s => (s.Ref, s.RefNo)));
        PerformaFilter Of(PerformaType type) => new() { FromDate = MonthStart, ToDate = Today, PerformaType = type };
        // Of builds a filter over this month for one proforma type. Billed shows the second
        // proforma with invoice 1, not-billed shows the first, and All shows both.
        Assert.Equal([("Sita", 1)], (await proformas.GetPerformaMastersAsync(Of(PerformaType.Billed))).Select(p => (p.AccountName, p.InvoiceId)));
        Assert.Equal(["Ram"], (await proformas.GetPerformaMastersAsync(Of(PerformaType.NotBilled))).Select(p => p.AccountName));
        Assert.Equal(2, (await proformas.GetPerformaMastersAsync(Of(PerformaType.All))).Count());

        // Returning 1 of the 3 at 50 posts a credit note of 50 that debits stock and credits cash,
        // the account of a cash sale.
        var returned = await sales.SalesReturnAsync(new DtoForSalesReturn { MasterId = 1, CreatedBy = 2, FYearId = 2, VOfficeId = 1, SalesReturnDetails = [new() { DetailId = 1, ReturnedQuantity = 1 }] });
        var voucher = await new VoucherClient(Http).GetVoucherByIdAsync(returned.Values!.VoucherId, 1);
        Assert.Equal((VoucherTypes.CreditNote, 50m), (voucher.VType, voucher.Amount));
        Assert.Equal([("Stationery Stock", 50m, 0m), ("Cash in Hand", 0m, 50m)], voucher.Ledgers.Select(l => (l.SubLedger, l.DrAmount, l.CrAmount)));
    }

    [Fact]
    public async Task AnIssueLendsTheCopyAndTheLibraryReportsCountItsFlows()
    {
        var flows = new BookFlowClient(Http);
        // The student borrows copy 1 for seven days and the staff member borrows copy 2; the
        // trending counts below show both are copies of one title.
        Assert.True((await flows.IssueBookAsync(new DtoForBookFlow { BookId = 1, MemberId = 1, MemberType = MemberType.Student, DaysLeft = 7 })).IsSuccess);
        await flows.IssueBookAsync(new DtoForBookFlow { BookId = 2, MemberId = 1, MemberType = MemberType.Staff });

        var copies = new IndividualBookClient(Http);
        Assert.Equal(BookStatus.Loan, (await copies.GetIndividualBookAsync("1"))!.BookStatus);
        // Copy 1 reads as on loan, and its bill's detail has no copies left.
        Assert.Equal(0, (await new BookDetailClient(Http).GetBookDetailsAsync(1)).Single(d => d.BillNo == "SP-101").NoOfAvailableCopies);
        var lent = (await flows.GetBookIssuesByMemberIdAsync(1, MemberType.Student))!;
        Assert.Equal(("Muna Madan", "Student", "Sita", Today), lent.Select(f => (f.BookTitle, f.MemberType, f.MemberFirstName, f.DateOfFlow)).Single());
        Assert.Equal(("Sita", 7), ((await flows.GetBookIssueByBookIdAsync(1))!.MemberFirstName, (await flows.GetBookIssueByBookIdAsync(1))!.DaysLeft));

        var overview = new LibraryOverviewClient(Http);
        // Order() is applied because the order in which the two members come back is not part of
        // the check.
        Assert.Equal(["Sita Parent", "Tara Teacher"], (await overview.GetTopMembersAsync(10, MonthStart, Today)).Select(m => m.MemberName).Order());
        // The two issues count against the one title and its one category.
        Assert.Equal(("Muna Madan", 2, "Sajha Prakashan"), (await overview.GetTopTrendingBooksAsync(10, MonthStart, Today)).Select(b => (b.BookTitle, b.IssueCount, b.PublisherName)).Single());
        Assert.Equal(("Literature", 2), (await Http.GetFromJsonAsync<JsonArray>($"library/api/1/LibraryOverview/gettoptrendingbookcategories?top=5&fromDate={MonthStart}&toDate={Today}"))!
            .Select(c => ((string?)c!["categoryName"], (int)c["issueCount"]!)).Single());

        // Returning copy 1 makes it available and empties the student's list. The flows keep
        // today's return date on that copy and null on the staff copy still out.
        Assert.True((await flows.ReturnBookAsync(1)).IsSuccess);
        Assert.Equal(BookStatus.Available, (await copies.GetIndividualBookAsync("1"))!.BookStatus);
        Assert.Empty((await flows.GetBookIssuesByMemberIdAsync(1, MemberType.Student))!);
        Assert.Equal([Today, null], (await flows.GetBookFlowsAsync(MonthStart, Today))!.Select(f => f.ReturnedDate));
    }

    [Fact]
    public async Task TheLibraryOverviewCountsALostCopyNotAvailableAsTheBooksListDoes()
    {
        // Marking copy 2 lost leaves one available copy in both the overview and the books list.
        await new IndividualBookClient(Http).UpdateIndividualBookAsync(new DtoForIndividualBookSubmit { BookId = 2, NameId = 1, BookStatus = BookStatus.Lost });

        var overview = await new LibraryOverviewClient(Http).GetLibraryOverviewAsync();
        Assert.Equal((1, 1), (overview.AvailableBooksCount, (await new BookClient(Http).GetBooksAsync()).Single().TotalAvailableCopies));
    }

    [Fact]
    public async Task AnIssueIsRefusedForACopyNotAvailableAMemberNotFoundAndAMemberAtTheBorrowingLimit()
    {
        var flows = new BookFlowClient(Http);
        Assert.True((await flows.IssueBookAsync(new DtoForBookFlow { BookId = 1, MemberId = 1, MemberType = MemberType.Student })).IsSuccess);
        // A copy already lent is refused even for another member type, and an unknown member id is
        // refused with a different message.
        Assert.Equal("The book is not available for issue", (await flows.IssueBookAsync(new DtoForBookFlow { BookId = 1, MemberId = 1, MemberType = MemberType.Staff })).Message);
        Assert.Equal("The member is not found", (await flows.IssueBookAsync(new DtoForBookFlow { BookId = 2, MemberId = 99, MemberType = MemberType.Student })).Message);
        // A limit of one for students refuses the student's second issue, while the staff member
        // with the same id still gets the copy.
        await new BorrowingLimitsClient(Http).SubmitBorrowingLimitsAsync([new DtoForBookBorrowingLimits { MemberType = MemberType.Student, MaxBorrowLimit = 1 }]);
        Assert.False((await flows.IssueBookAsync(new DtoForBookFlow { BookId = 2, MemberId = 1, MemberType = MemberType.Student })).IsSuccess);
        Assert.True((await flows.IssueBookAsync(new DtoForBookFlow { BookId = 2, MemberId = 1, MemberType = MemberType.Staff })).IsSuccess);
    }

    [Fact]
    public async Task CopiesOnLoanAreCountedUnavailable()
    {
        await new BookFlowClient(Http).IssueBookAsync(new DtoForBookFlow { BookId = 1, MemberId = 1, MemberType = MemberType.Student });

        // The one lent copy counts as unavailable in the books list and in the book detail alike.
        Assert.Equal(1, (await new BookClient(Http).GetBooksAsync()).Single().TotalUnavailableCopies);
        Assert.Equal(1, (await new BookDetailClient(Http).GetBookDetailsAsync(1)).Single().NoOfUnavailableCopies);
    }

    [Fact]
    public async Task ABookRequestIsActedOnByTheAdminAndTheMemberAndEachListReadsItInItsOwnWords()
    {
        var requests = new BookRequestClient(Http);
        // Three identical pending requests for the same detail get request ids 1, 2 and 3.
        for (var i = 0; i < 3; i++) await requests.SubmitBookRequestAsync(new() { DetailId = 1, MemberId = 1, MemberType = MemberType.Student });
        async Task<List<DtoForBookRequest>> AdminListAsync() => [.. await requests.GetBookRequestsAsync(new BookRequestFilter())];
        Assert.All(await AdminListAsync(), r => Assert.Equal((BookRequestStatus.Pending, "Sita Parent", "Literature"), (r.RequestStatus, r.MemberName, r.CategoryName)));

        await requests.UpdateBookRequestStatusAsync(new() { RequestId = 1, RequestStatus = BookRequestStatus.Approve, ApprovedBy = 2 });
        await requests.UpdateBookRequestStatusAsync(new() { RequestId = 2, RequestStatus = BookRequestStatus.Reject, ApprovedBy = 2 });
        await requests.UpdateBookRequestStatusAsync(new() { RequestId = 3, RequestStatus = BookRequestStatus.Queue, ApprovedBy = 2 });
        // The member's list shows the admin's Approve, Reject and Queue as Issued, NotFound and
        // Queued.
        Assert.Equal([BookRequestStatus.Issued, BookRequestStatus.NotFound, BookRequestStatus.Queued], (await requests.GetBookRequestsAsync(1, MemberType.Student)).Select(r => r.RequestStatus));

        // The member cancels the queued one; the admin issues the approved one the copy its list names.
        await requests.UpdateBookRequestStatusAsync(new() { RequestId = 3, RequestStatus = BookRequestStatus.Cancelled });
        // The approved request comes first in the admin list, and its BookId names the copy to
        // lend.
        var approved = (await AdminListAsync())[0];
        Assert.True((await new BookFlowClient(Http).IssueBookAsync(new DtoForBookFlow { BookId = approved.BookId, MemberId = 1, MemberType = approved.MemberType })).IsSuccess);
        // Only the approved request reports Issued after the loan, and the cancelled one keeps the
        // member's Cancelled.
        Assert.Equal([(BookRequestStatus.Approve, true), (BookRequestStatus.Reject, false), (BookRequestStatus.Cancelled, false)], (await AdminListAsync()).Select(r => (r.RequestStatus, r.Issued)));
    }

    [Fact]
    public async Task OverviewsCountTheUsersStudentsAndSignInsAndTheSearchFindsPeople()
    {
        // These calls do not reach the three null dependencies.
        var auth = new AuthService(Http, null!, null!, null!);
        // The father registers by mobile number, a device token is saved as Android, and the
        // teacher signs in, so the counts and activity below include them.
        await auth.UserRegisterAsync(new DtoForUserRegister { UserName = "9800000003", MobileNo = "9800000003", Password = "Parent@1", IsFather = true });
        await auth.UpdateFirebaseTokeAsync(new DtoForUpdateToken { UserId = "0f5a7c1e-1111-4a5b-9c01-000000000002", DeviceType = DeviceTypes.Android });
        await Http.PostAsJsonAsync("authorization/api/1/Account/login", new { userName = "teacher", password = "Teacher@123" });

        var report = await new ReportService(Http).GenerateReportAsync("");
        Assert.Equal((2, 2, 1, 4, 1, 1), (report.NoOfParents, report.NoOfStaffs, report.NoOfStudents, report.NoOfUsers, report.NewOnboardedUsers, report.AndroidUsers));
        // The activity report for that user name holds one entry.
        Assert.Single(Assert.Single(await new ReportService(Http).GetUserActivityReportAsync("9800000002")).UserActivities);

        // A search on the partial name "sit" returns the student among the results of the staff
        // response type.
        Assert.Equal(["Sita Parent"], (await new SearchClient(Http).GlobalSearchAsync("sit", 1, 1)).OfType<StaffSearchResponse>().Select(r => r.FullName));
        // .Result blocks until the call completes. The dashboard's class-wise count shows one
        // student in class One.
        Assert.Contains(new DashboardClient(Http).ScomsDashboardAsync(1, 1).Result!, g => (g.Caption, g.Name, g.Nos) == ("Class Wise Count", "One", 1));
        Assert.Equal(1, await new DashboardClient(Http).GetTotalNoOfStudentsByYearAsync(1));
        Assert.Empty((await new TransactionClient(Http).GetStudentScholarshipDetailsAsync(1, 1, 1, 1)).StudentWrappers);
        // The scholarship details list no student until a setting with a discount is saved. The
        // student then shows with roll number 1 and one setup per income head.
        await Http.PostAsJsonAsync("scomsbilling/api/1/Setup/submitsettings", new[] { new DtoForStudentAccountSetup { StudentId = 1, IncomeTypeId = 1, Applicable = true, Discount = 500 } });
        var scholarships = await new TransactionClient(Http).GetStudentScholarshipDetailsAsync(1, 1, 1, 1);
        Assert.Equal(["Tuition Fee", "Exam Fee"], scholarships.IncomeHeads.Select(h => h.AccountName));
        Assert.Equal(("Sita Parent", "1", 2), scholarships.StudentWrappers.Select(w => (w.Name, w.RollNo, w.StudentAccountSetups.Count)).Single());
    }

    [Fact]
    public async Task StaffPunchedInAndAStudentPresentShowInTheRostersReportsAndTheMonth()
    {
        var staff = new EmployeeAttendanceClient(Http);
        var roster = await staff.DailyAttendanceReportAsync(Today);
        // Before any save, the roster rows carry Id 0.
        Assert.Equal([("Tara", 0), ("Asha", 0), ("Dipak", 0)], roster.Select(r => (r.FirstName, r.Id)));
        // Employee Attendance Submission: Tara ticked present and punched in, the others absent.
        roster.ForEach(r => (r.Status, r.OfficeIn, r.AttendDate) = (r.FirstName == "Tara" ? AttendanceStatusType.Present : AttendanceStatusType.Absent, r.FirstName == "Tara" ? "09:00:00" : null!, Today));
        // The roster goes back with one person present and punched in at 09:00 and the rest absent
        // with no in-time. After the save, every roster row has an Id above 0.
        Assert.True((await staff.PunchInsAsync(roster)).IsSuccess);
        Assert.Equal([("Tara", AttendanceStatusType.Present, "09:00:00"), ("Asha", AttendanceStatusType.Absent, null), ("Dipak", AttendanceStatusType.Absent, null)],
            (await staff.GetAttendancesAsync(Today, Today, 1)).Select(r => (r.FirstName, r.Status, r.OfficeIn)));
        Assert.All(await staff.DailyAttendanceReportAsync(Today), r => Assert.True(r.Id > 0));
        var month = await staff.MonthlyAttendanceAsync((Months)NepaliDate.Now.Month, NepaliDate.Now.Year, 1);
        // AttendanceStatus holds one entry per day of the month, indexed day − 1, so day 1 reads
        // index 0.
        Assert.Equal("Present", month.AttendanceReport.Attendances[0].AttendanceStatus[NepaliDate.Now.Day - 1].Status);

        var students = new AttendanceClient(Http);
        // A student marked present at 08:45 makes the class matrix show one present and no absent,
        // and gives the monthly report one present day.
        await students.StudentsInAttendance([new DtoForAttendance { StudentID = 1, BsDate = Today, Status = AttendanceStatusType.Present, InTime = "08:45", ClassId = 1, SectionId = 1 }]);
        var matrix = await students.StudentAttendanceMatrixAsync(1, Today, 1);
        Assert.Equal(("Sita Parent", AttendanceStatusType.Present, "08:45"), matrix.StudentInfoes!.Select(s => (s.StudentName, s.Status, s.InTime)).Single());
        Assert.Equal((1, 0), matrix.Matrix!.Select(m => (m.TotalPresents, m.TotalAbsents)).Single());
        var sita = (await students.MonthlyAttendanceAsync((Months)NepaliDate.Now.Month, NepaliDate.Now.Year, 1, 1, 0, 1, 1))!.AttendanceReport.Attendances.Single();
        Assert.Equal(("Sita Parent", "Present", 1), (sita.FullName, sita.AttendanceStatus[NepaliDate.Now.Day - 1].Status, sita.PresentDays));
    }

    [Fact]
    public async Task StaffRostersCarryWhatWasSavedForThemAndTheEnrollmentReportsCountThem()
    {
        await Http.PutAsJsonAsync("allevikhrm/api/1/Compensations/updatebasesalaries", new[] { new { StaffId = 1, BasicSalary = 30000 } });
        var salaries = await Http.GetFromJsonAsync<JsonArray>("allevikhrm/api/1/Compensations/basesalaries");
        // A staff member with no salary saved has no basicSalary, which ?? reads as 0.
        Assert.Equal([("Tara Teacher", 30000m), ("Asha Admin", 0m), ("Dipak Driver", 0m)], salaries!.Select(s => ((string?)s!["displayName"], (decimal?)s["basicSalary"] ?? 0)));
        await Http.PostAsJsonAsync("allevikhrm/api/1/StaffConfiguration/submitovertime", new[] { new { StaffId = 3, YearMonth = "2083/08", Hours = 6 } });
        var overtime = await Http.GetFromJsonAsync<JsonArray>("allevikhrm/api/1/StaffConfiguration/getovertime?levelId=1&officeId=1&yearMonth=2083/08");
        // Overtime saved for one month comes back for that month, and another month carries no
        // hours for anyone.
        Assert.Equal(6, (int)overtime!.Single(o => (int)o!["staffId"]! == 3)!["hours"]!);
        Assert.Empty((await Http.GetFromJsonAsync<JsonArray>("allevikhrm/api/1/StaffConfiguration/getovertime?levelId=1&officeId=1&yearMonth=2083/09"))!.Where(o => o!["hours"] is not null));

        var enrollment = await new UgcReportClient(Http).GetStaffEnrollmentReportAsync(1, StaffSummaryType.GroupWise);
        // The group-wise staff report has a Driver row whose first summary is its department, with
        // count 1.
        Assert.Equal(("Driver", "Driver", "Administration", 1), enrollment.Select(e => (e.GroupName, e.PositionName, e.StaffSummaries[0].Name, e.StaffSummaries[0].Nos)).Single(e => e.Item1 == "Driver"));
        Assert.Equal(("One", "Female", 1L), (await new UgcReportClient(Http).GetStudentEnrollmentReportAsync(1, 1)).Select(e => (e.ClassName, e.StudentSummaries[0].Name, e.StudentSummaries[0].Nos)).Single());
        // Each birthday list takes a from and to date and returns just the one student and the one
        // staff member.
        Assert.Equal(["Sita"], (await Http.GetFromJsonAsync<JsonArray>("scomsinfo/api/1/StudentInfoes/todaybirthdaylist?yearId=1&officeId=1&fromDate=2083/05/01&toDate=2083/05/15"))!.Select(s => (string?)s!["firstName"]));
        Assert.Equal(["Tara"], (await new EmployeeInfoClient(Http).EmployeesBirthdayAsync("2083/05/10", "2083/05/20"))!.Select(s => s.FirstName));
    }

    [Fact]
    public async Task StaffSavedFromTheFormKeepTheirOwnIdAndTheRostersNameTheirPositionDepartmentAndGender()
    {
        var employees = new EmployeeInfoClient(Http);
        await employees.SubmitEmployeeInfoAsync(new CYRODEX.Shared.HRM.StaffMainDto { FirstName = "Gita", LastName = "Guard", OfficeId = 1, StatusId = 1, PositionId = 2, DepartmentId = 2, Gender = GenderTypes.Female });
        await employees.SubmitEmployeeInfoAsync(new CYRODEX.Shared.HRM.StaffMainDto { FirstName = "Hari", LastName = "Helper", OfficeId = 1, StatusId = 1, PositionId = 1, DepartmentId = 1, Gender = GenderTypes.Male });
        // The second new staff member is found by first name, read whole, and resubmitted with a
        // changed last name.
        var hari = (await employees.EmployeeInfoesAsync((short)1, (short)1)).Single(e => e.FirstName == "Hari");
        var edited = (await employees.EmployeeInfoAsync(hari.StaffId))!;
        edited.LastName = "Hamal";
        await employees.SubmitEmployeeInfoAsync(edited);
        // The two saved staff take ids 4 and 5 after the three seeded, and the edit kept id 5
        // instead of adding a sixth.
        Assert.Equal([(4, "Guard"), (5, "Hamal")], (await employees.EmployeeInfoesAsync((short)1, (short)1)).Where(e => e.StaffId > 3).Select(e => (e.StaffId, e.LastName)));

        var salaries = await Http.GetFromJsonAsync<JsonArray>("allevikhrm/api/1/Compensations/basesalaries");
        // ElementAt(3) is the fourth salary row, the first new staff member, whose position and
        // department ids resolve to names.
        Assert.Equal(("Principal", "Administration"), salaries!.Select(s => ((string?)s!["positionName"], (string?)s["departmentName"])).ElementAt(3));
        var enrollment = await new UgcReportClient(Http).GetStaffEnrollmentReportAsync(1, StaffSummaryType.GenderSummary);
        // The gender summary counts that staff member as Female under the Principal row.
        Assert.Contains("Female", enrollment.Where(e => e.PositionName == "Principal").SelectMany(e => e.StaffSummaries).Select(s => s.Name));
    }

    [Fact]
    public async Task AConversationOpenedCarriesItsMessagesABannerUploadedIsServedAndChaptersNest()
    {
        var conversations = new ConversationService(Http);
        // The teacher (staff 1) writes to Sita's father about her.
        var opened = await conversations.SubmitConversationAsync(new DtoForConversation { SenderId = 1, SenderType = UserType.Staff, ReceiverId = 1, ReceiverType = UserType.Parent, ReferenceId = 1 });
        Assert.True((await conversations.SubmitMessageAsync(new DtoForMessage { ConversationId = opened.Id, MsgSenderId = 1, MsgSenderType = UserType.Staff, Content = "Sita did well", SentAt = DateTime.UtcNow, IsSending = true })).IsSuccess);
        var mine = Assert.Single(await conversations.GetConversationsAsync(1, UserType.Parent, ConversationStatus.Active));
        // The parent's active list names the teacher as the other side, the student as reference
        // and the last message, with one message in all. Staff 2 takes no part and sees none.
        Assert.Equal(("Tara Teacher", "Sita Parent", "Sita did well", 1), (mine.Name, mine.ReferenceName, mine.LastContent, mine.ConversationMessages.TotalRows));
        // Posted as sending (as the app posts it), a message saved is sent.
        Assert.Equal(("Tara Teacher", false), Assert.Single((await conversations.GetMessagesByConversationIdAsync(opened.Id, 1, UserType.Parent, 0, 20)).Messages) is var message ? (message.MsgSenderName, message.IsSending) : default);
        Assert.Empty(await conversations.GetConversationsAsync(2, UserType.Staff, ConversationStatus.Active));

        // Banner Setup's upload: the file beside its request.
        var form = new MultipartFormDataContent { { new ByteArrayContent([1, 2, 3]), "\"files\"", "banner.png" },
            { new StringContent(System.Text.Json.JsonSerializer.Serialize(new DtoForFileUpload { RequestFor = FileRequestFor.Banner, Value = "b1" })), "uploadRequest" } };
        // The form carries the bytes under a quoted files name, with the JSON request beside them
        // under uploadRequest. Fetching Banner then gives one URL that serves the same three
        // bytes, and Logo gives none.
        Assert.True((await new StorageClient(Http).UploadFileAsync(form)).IsSuccess);
        var banner = Assert.Single(await new StorageClient(Http).FetchFilesAsync("Banner"));
        Assert.Equal([1, 2, 3], await Http.GetByteArrayAsync(banner));
        Assert.Empty(await new StorageClient(Http).FetchFilesAsync("Logo"));

        var documents = new DocumentClient(Http);
        var chapter = Guid.NewGuid();
        await documents.SubmitDocumentChapterAsync(new Allevik.Scoms.Shared.Dtos.DocumentChapterDto { Id = chapter, ChapterName = "Nouns", ClassId = 1, IsLms = true });
        await documents.SubmitDocumentChapterAsync(new Allevik.Scoms.Shared.Dtos.DocumentChapterDto { Id = Guid.NewGuid(), ParentChapterId = chapter, ChapterName = "Proper nouns", ClassId = 1, IsLms = true });
        var lms = await documents.GetDocumentChaptersByClassAsync(1, true);
        // The chapter with a ParentChapterId is nested under its parent instead of listed at the
        // top. The other top-level chapter comes from the seed.
        Assert.Equal(["Nouns", "English: Alphabet"], lms.Select(c => c.ChapterName));
        Assert.Equal("Proper nouns", lms[0].Chapter.Single().ChapterName);

        await Http.PostAsJsonAsync("bustracker/api/1/GpsDevice/submitgpsdevice", new GpsDeviceDto { DeviceId = "G1", DeviceName = "Bus 1", Date = Today, Speed = "40" });
        await Http.PostAsJsonAsync("bustracker/api/1/GpsDevice/submitgpsdevice", new GpsDeviceDto { DeviceId = "G2", DeviceName = "Bus 2" });
        var gps = await new BusTrackerService(Http).GetGpsOverviewAsync();
        // Only the device sent with a date and speed counts as active and running. The bare one
        // counts as inactive, and none as stopped.
        Assert.Equal((1, 1, 1, 0), (gps!.ActiveDevices, gps.InActiveDevices, gps.RunningDevices, gps.StoppedDevices));

        await new Allevik.Scoms.Shared.Services.Meeting.ZoomAppService(Http).SubmitZoomAppAsync(new CYRODEX.Shared.Meeting.DtoForZoomApp { StaffId = 1, AppName = "Class", ClientId = "abc", RedirectUri = "http://localhost/meetings" });
        // The connect link carries the saved client id and the URL-encoded redirect URI as query
        // parameters.
        Assert.Contains("client_id=abc&redirect_uri=http%3A%2F%2Flocalhost%2Fmeetings", await new Allevik.Scoms.Shared.Services.Meeting.TokenService(Http).ConnectZoomAccountAsync(1));
    }

    [Fact]
    public async Task AMeetingStartedByItsHostIsStartedUntilItIsEnded()
    {
        var meetings = new Allevik.Scoms.Shared.Services.Meeting.MeetingService(Http);
        await meetings.SubmitMeetingAsync(new CYRODEX.Shared.Meeting.DtoForMeeting { StaffId = 2, Topic = "Parents' day", ClassId = 1, SectionId = 1 });
        await meetings.SubmitMeetingParticipantAsync(new CYRODEX.Shared.Meeting.DtoForMeetingParticipant { MeetingId = 1, ParticipantId = 2, User = UserType.Teacher });
        // With the host, staff 2, added as participant, the meeting reads started and not ended
        // until EndMeetingAsync is called with the same staff id.
        Assert.Equal((true, false), (await meetings.GetMeetingsAsync(2)).Select(m => (m.IsStarted, m.IsEnded)).Single());

        Assert.True((await meetings.EndMeetingAsync(new CYRODEX.Shared.Meeting.DtoForEndMeeting { MeetingId = 1, StaffId = 2 })).IsSuccess);
        Assert.True(Assert.Single(await meetings.GetMeetingsAsync(2)).IsEnded);
    }

    [Fact]
    public async Task AMeetingsParticipantsAreNamed()
    {
        var meetings = new Allevik.Scoms.Shared.Services.Meeting.MeetingService(Http);
        await meetings.SubmitMeetingParticipantAsync(new CYRODEX.Shared.Meeting.DtoForMeetingParticipant { MeetingId = 1, ParticipantId = 1, User = UserType.Teacher });
        await meetings.SubmitMeetingParticipantAsync(new CYRODEX.Shared.Meeting.DtoForMeetingParticipant { MeetingId = 1, ParticipantId = 1, User = UserType.Student });
        // The same participant id 1 resolves to a different name for each user type, teacher or
        // student.
        Assert.Equal(["Tara Teacher", "Sita Parent"], (await meetings.GetMeetingParticipantsAsync(1)).Select(p => p.ParticipantName));
    }

    [Fact]
    public async Task ParentsAreListedPerStudentBusStopsWithTheirRatesAndStudentDetailsUpdateTheirStudent()
    {
        var parents = await new ParentClient(Http).GetParentsWithStudentsAsync(1, 1, 1, 1);
        // There is one row per student with the father's and mother's names and numbers, the
        // father as primary contact, and roll number 1.
        Assert.Equal(("Sita Parent", "9800000003", "9800000005", PrimaryContact.Father, "1", "Pawan Parent", "Maya Parent"),
            parents!.Select(p => (p.StudentName, p.FatherMobileNo, p.MotherMobileNo, p.PrimaryContact, p.RollNo, p.FatherName, p.MotherName)).Single());

        await Http.PostAsJsonAsync("general/api/1/BusStop/submitbusstop", new { BusStopID = 0, BusStopName = "Main Gate" });
        var billing = new BillingClient(Http);
        var stop = Assert.Single((await billing.GetBusStopsRateAsync(1, 1))!);
        // A bus stop saved through the general API shows in billing's rate list at 0. Setting that
        // row's rate and submitting it stores 1200.
        Assert.Equal(("Main Gate", 0m), (stop.Heading, stop.Rate));
        stop.Rate = 1200;
        await billing.SubmitFeeRateAsync([stop]);
        Assert.Equal(1200m, Assert.Single((await billing.GetBusStopsRateAsync(1, 1))!).Rate);
        // The class fee rate list carries only the income heads, not the bus stop.
        Assert.Equal(["Tuition Fee", "Exam Fee"], (await billing.GetFeeRatesAsync(1, 1, 1, 1, 1))!.Select(r => r.Heading));

        var students = new StudentInfoesClient(Http);
        // Updating details for student 1 stores the registration number, which the info list then
        // shows.
        await students.UpdateStudentsDetailAsync([new DtoForStudentDetail { StudentId = 1, ClassId = 1, SectionId = 1, RegNo = "R-7", SymbolNo = "S-1" }]);
        var sita = Assert.Single((await Http.GetFromJsonAsync<JsonArray>("scomsinfo/api/1/StudentInfoes/studentinfolist"))!);
        Assert.Equal(("Sita", "R-7"), ((string?)sita!["firstName"], (string?)sita["regNo"]));
    }

    [Fact]
    public async Task TeacherSubjectsSavedMakeTheTimetableAndThePayrollOffersItsAccounts()
    {
        await new ClassSubjectService(Http).SubmitTeacherSubjectsAsync(new DtoForTeacherSubject
            { SubjectId = 1, StaffId = 1, ClassId = 1, SectionId = 1, OfficeId = 1, YearId = 1, DayId = Days.Monday, PeriodId = ClassPeriods.Period2, FromTime = "10:00 AM", ToTime = "10:45 AM" });

        var assignments = new CYRODEX.Client.Services.HRM.AssignmentClient(Http);
        // The subject set for Monday, period 2 makes one timetable row with English and the
        // teacher under Mon and nothing under Sun. The shorter overload with 0 gives the same
        // time.
        var period = Assert.Single(await assignments.GetTeacherScheduleAsync(1, 1, 1, 1));
        Assert.Equal(("Period 2", "English", "Tara Teacher"), (period.Period, period.Mon.Single().SubjectName, period.Mon.Single().StaffName));
        Assert.Empty(period.Sun);
        Assert.Equal("10:00 AM", Assert.Single(await assignments.GetTeacherScheduleAsync(1, 1, 0)).Mon.Single().FromTime);

        // Filtering on type "A" gives just the two allowance entries.
        Assert.Equal(["Dearness Allowance", "Transport Allowance"], (await new SalarySetUpClient(Http).GetFundAllowAcListAsync()).Where(a => a.Type == "A").Select(a => a.Name));
    }

    [Fact]
    public async Task SitasEnglishMarksProcessedMakeHerResultGradeSheetAndTheOverview()
    {
        var marks = new MarkProcessingClient(Http);
        // Theory 60 of 75 plus practical 20 of 25 is 80 of 100, both above their pass marks.
        // Processing turns this into 80 percent, GPA 3.6, Pass and rank 1.
        await marks.SubmitMarkAsync(new DtoForStudentMarkEntry { ClassId = 1, SectionId = 1, SubjectId = 1, ExamTypeId = 2, TheoryFm = 75, TheoryPm = 30, PracticalFm = 25, PracticalPm = 10,
            StudentsMarks = [new() { StudentId = 1, TheoryMark = 60, PracticalMark = 20 }] });
        Assert.True((await marks.MarkProcessingAsync(new DtoForMarkProcessing { OfficeId = 1, ClassId = 1, SectionId = 1, ExamTypeId = 2, AyearId = 1 })).IsSuccess);

        var evaluations = new EvaluationService(Http);
        var result = Assert.Single(await evaluations.GetEvaluationDashAsync(1, 1, 2, 1, 1));
        Assert.Equal(("Sita Parent", 80m, 80m, 3.6m, "Pass", 1), (result.StudentName, result.TotalMarks, result.Percentage, result.AGpa, result.Result, result.RankClass));
        Assert.Equal(RequestStatus.Completed, Assert.Single(await marks.MarkProcessingRequestsAsync(1, 1, 2)).RequestStatus);
        // Her results, as her profile lists them: the exam by its name and its GPA.
        Assert.Equal(("Final Examination", 80d, 3.6d), Assert.Single(await evaluations.GetYearlyProgressAsync(1, 1)) is var year ? (year.ExamTypeName, year.Percentage, year.Gpa) : default);
        // The evaluation is serialized and parsed as JSON. Its first element's ResultData is
        // itself a JSON string, so it is parsed a second time to reach the first subject's theory,
        // practical and grade.
        var sheet = JsonNode.Parse(System.Text.Json.JsonSerializer.Serialize(await evaluations.GetStudentEvaluationAsync(2, 1, 1, 1, 1, true, result.MasterId)))![0]!["ResultData"]!.GetValue<string>();
        var english = JsonNode.Parse(sheet)!["data"]![0]!["DetailData"]![0]!;
        Assert.Equal(("English", 60m, 20m, "A"), ((string?)english["SubjectName"], (decimal)english["Th_1"]!, (decimal)english["Pr_1"]!, (string?)english["TG"]));
        // Her grade sheet, handed whole to the page's PDF, carries her marks.
        Assert.Contains("English", System.Text.Json.JsonSerializer.Serialize(await evaluations.ProgressRepostAsync(1, 1, 2, 1)));

        var overview = await new CYRODEX.Client.Interface.Students.OverviewClient(Http).GetOverviewAsync(1, 1, 2, 1);
        // The overview counts the one pass and the one A in English.
        Assert.Contains(overview.AcademicReports, r => (r.Type, r.Remarks, r.Nos) == ("Pass-Fail Ratio", "Pass", 1));
        Assert.Contains(overview.AcademicReports, r => (r.Type, r.SubjectName, r.Remarks, r.Nos) == ("Grade", "English", "A", 1));
        // Publishing by the result's MasterId makes the dashboard row read published.
        await new PublishedClient(Http).PublishResultAsync(new DtoForResultPublish { YearId = 1, OfficeId = 1, ClassId = 1, ExamTypeId = 2, MasterIds = [result.MasterId], IsPublished = true });
        Assert.True(Assert.Single(await evaluations.GetEvaluationDashAsync(1, 1, 2, 1, 1)).IsPublished);
    }

    [Fact]
    public async Task ClassSubjectsMakeTheRoutineMarkEntryAndAdmitCardsAndStudentsGetSymbolNumbersAndOptionalSubjects()
    {
        var classSubjects = new ClassSubjectService(Http);
        await classSubjects.SubmitClassSubjectAsync(new DtoForClassSubject { SubjectId = 1, ClassId = 1, YearId = 1, OfficeId = 1, TheoryFm = 80, TheoryPm = 32, PracticalFm = 20, PracticalPm = 8 });
        await classSubjects.SubmitClassSubjectAsync(new DtoForClassSubject { SubjectId = 3, ClassId = 1, YearId = 1, OfficeId = 1, TheoryFm = 100, TheoryPm = 40 });
        Assert.Equal(["English", "Science"], (await classSubjects.ClassSubjectsAsync(1, 1)).Select(c => c.SubjectName));
        // Mark entry for exam 2 carries each subject's full marks, with 0 practical where none was
        // set.
        Assert.Equal([(80f, 20f), (100f, 0f)], (await new SubjectService(Http).SubjectsForMarkEntryAsync(1, 2, 1)).Select(s => (s.TheoryFm, s.PracticalFm)));
        // Deleting the second subject leaves only English.
        Assert.True((await classSubjects.DeleteClassSubjectAsync(1, 3, 1, 1, 0))!.IsSuccess);
        Assert.Equal(["English"], (await classSubjects.ClassSubjectsAsync(1, 1)).Select(c => c.SubjectName));

        var routines = new ExamRoutineService(Http);
        var routine = Assert.Single(await routines.ExamRoutineListAsync(1, 1, 2, 1));
        // The one routine row has its date changed and is submitted back, and the new date is
        // stored.
        routine.BsDate = "2084/01/05";
        await routines.SubmitRuotineAsync([routine]);
        Assert.Equal("2084/01/05", Assert.Single(await routines.ExamRoutineListAsync(1, 1, 2, 1)).BsDate);

        var symbols = new SymbolNoClient(Http);
        var sita = Assert.Single((await symbols.GetSymbolNoAsync(1, 1, 2, 1, 1))!);
        sita.SymbolNo = "FE-001";
        // The saved symbol number shows in the list and on the admit card.
        await symbols.SubmitSymbolNoAsync([sita]);
        Assert.Equal(("Sita Parent", "FE-001"), (await symbols.GetSymbolNoAsync(1, 1, 2, 1, 1))!.Select(s => (s.FullName, s.SymbolNo)).Single());
        Assert.Equal(("Sita Parent", "FE-001"), (await routines.AdmitCardsAsync(1, 1, 2, 1, 1)).Select(a => (a.StudentName, a.ExamSymbolNo)).Single());

        var selections = new SubjectSelectionClient(Http);
        var selection = (await selections.GetStudentSubjectAsync(1, 1, 1, 3))!;
        Assert.False(Assert.Single(selection.StudentsInfo!).IsOptional);
        // Marking the student optional for subject 3 holds. Read for subject 2, the student then
        // lists Science as an existing optional subject.
        selection.StudentsInfo![0].IsOptional = true;
        await selections.SubmitSubjectSelectionAsync(selection);
        Assert.True(Assert.Single((await selections.GetStudentSubjectAsync(1, 1, 1, 3))!.StudentsInfo!).IsOptional);
        Assert.Equal("Science", Assert.Single(Assert.Single((await selections.GetStudentSubjectAsync(1, 1, 1, 2))!.StudentsInfo!).ExistingOptionalSubjects!).SubjectName);
    }

    [Fact]
    public async Task AnExamSetupIsKeptPerClassAndAClassesEvaluationsOfferEveryEvaluationWithWhatIsSaved()
    {
        var setups = new ExaminationSetupClient(Http);
        // One setup sent for classes 1 and 2 is kept per class. Class 1's record has ClassIds
        // holding just 1, and class 2 has its own.
        await setups.SubmitExaminationSetupAsync(new CYRODEX.Shared.Scoms.Examinations.DtoForExaminationSetup { ExamTypeId = 1, ClassIds = [1, 2], YearId = 1, OfficeId = 1, ReviewStartDate = "2083/09/01" });
        var one = await setups.GetClassWiseExaminationSetupAsync(1, 1, 1);
        Assert.Equal((1, "One", "2083/09/01"), (one.ClassId, one.ClassName, one.ReviewStartDate));
        Assert.Equal([1], (await setups.GetExaminationSetupAsync(one.Id)).ClassIds);
        Assert.Equal(2, (await setups.GetClassWiseExaminationSetupAsync(1, 2, 1)).ClassId);

        var evaluations = new EvaluationSubjectService(Http);
        var first = await evaluations.GetEvaluationSubjectClassAsync(1, 1, 1, 1);
        // Evaluations not yet saved come back with Id 0, full mark 0 and inactive, one for each
        // evaluation.
        Assert.Equal([("Class Test", 0, 0m, false, 1), ("Project Work", 0, 0m, false, 1)], first.Select(e => (e.EvaluationName, e.Id, e.FullMark, e.IsActive, (int)e.ExamTypeId)));
        (first[1].FullMark, first[1].IsActive) = (25, true);
        await evaluations.SubmitEvaluationClassSubjectAsync(first);
        // Only the second was changed before the whole list was submitted, so the first keeps 0
        // and inactive. Class 2's evaluations keep their own full marks of 10 and 20.
        Assert.Equal([(0m, false), (25m, true)], (await evaluations.GetEvaluationSubjectClassAsync(1, 1, 1, 1)).Select(e => (e.FullMark, e.IsActive)));
        Assert.Equal([10m, 20m], (await evaluations.GetEvaluationSubjectClassAsync(2, 1, 1, 1)).Select(e => e.FullMark));
    }

    [Fact]
    public async Task ALeaveRequestedGoesToTheOfficesApproverAndLeavesTheBalanceOfTheConfiguredDays()
    {
        // Ten casual-leave days a year are configured for the office.
        await Http.PostAsJsonAsync("general/api/1/LeaveConfigurations/submit", new { typeId = 2, leaveDays = 10, yearId = 1, officeId = 1, isActive = true, applicable = Applicable.Yearly });
        var leaves = new LeaveRequestClient(Http);
        await leaves.SubmitLeaveRequestAsync(new CYRODEX.Shared.HRM.Leave.DtoForLeaveRequest { RequesterId = 1, Requester = RequesterType.Staff, LeaveTypeId = 2, FromDate = "2083/09/01", ToDate = "2083/09/03", RequestStatus = LeaveStatus.Pending });

        // The teacher's own request and the seeded one, both awaiting the office's approver (Asha, staff 2).
        var pending = await leaves.GetLeaveRequestsByApproverAsync(2);
        // Approver 2 sees two pending, the teacher's new request and a seeded one, while approver
        // 1 sees none.
        Assert.Equal(2, pending.Count);
        Assert.All(pending, r => Assert.Equal(("Casual Leave", "Tara Teacher"), (r.LeaveType, r.RequesterName)));
        Assert.Empty(await leaves.GetLeaveRequestsByApproverAsync(1));
        Assert.Equal(2, (await leaves.GetLeaveRequestsByStatusAsync(LeaveStatus.Pending)).Count);
        // Applicable days 10 less used 5 leaves a balance of 5.
        Assert.Equal(("Casual Leave", 10, 5, 5, "Yearly"), (await leaves.GetApplicableLeavesAsync(1, RequesterType.Staff)).Select(l => (l.LeaveType, l.ApplicableDays, l.UsedDays, l.Balance, l.Applicable)).Single());

        var mine = (await leaves.GetLeaveRequestsByRequesterAsync(1, RequesterType.Staff)).Single();
        mine.RequestStatus = LeaveStatus.Approved;
        // Approving the teacher's request moves it into the approved list.
        await leaves.RequestStatusUpdateAsync(mine);
        Assert.Single(await leaves.GetLeaveRequestsByStatusAsync(LeaveStatus.Approved));

        var auth = new AuthService(Http, null!, null!, null!);
        // A role added under the mobile-number user name shows in the roles read for the user name
        // teacher, so both names reach the same user.
        Assert.True((await auth.AddUserRolesAsync(new DtoForUserRoles { UserName = "9800000002", UserRoles = [RolesOfUser.Principal] })).IsSuccessStatusCode);
        Assert.Contains("Principal", (await Http.GetFromJsonAsync<List<string>>("authorization/api/1/Account/userroles?userName=teacher"))!);
    }

    [Fact]
    public async Task AnApplicantsFormIsNumberedFoundByItsNumberAndBirthdayAdmittedAndCounted()
    {
        // The address search returns one entry, and its vdcId feeds the form.
        var address = Assert.Single((await Http.GetFromJsonAsync<JsonArray>("general/api/1/Address/GetAddress?searchText=lalitpur"))!)!;
        var onboarding = new StudentOnBoardingClient(Http);
        var saved = await onboarding.CreateEntranceFormAsync(new DtoForStudentEntranceForm { FirstName = "Anu", LastName = "Shah", Dob = "2075/02/10", ContactNo = "9811111111",
            ClassId = 1, InstitutionId = 1, AYearId = 1, VdcId = (short)(int)address["vdcId"]!, DistrictId = 25, ZoneId = 3 });

        var form = await onboarding.GetEntranceFormAsync(saved.Id);
        // The saved form gets form number 1 and today as admission date, with class, institution
        // and district resolved to names.
        Assert.Equal((saved.Id, 1, Today, "One", "Shree Janata Secondary School", "Lalitpur"), (form.StudentId, form.FormNo, form.AdmDate, form.ClassName, form.InstitutionName, form.DistrictName));
        // The applicant's form is found by contact number and date of birth.
        var found = await new AuthService(Http, null!, null!, null!).StudentsProfileByTenantAsync("9811111111", "2075/02/10");
        Assert.Equal("Shree Janata Secondary School", Assert.Single(found.StudentEntranceForms).Institution.Name);

        // After UpdateIsApprovedAsync with 3, the form no longer lists among student forms. The
        // overview then counts one request, one admitted and none pending.
        await onboarding.UpdateIsApprovedAsync(saved.Id, 3);
        Assert.Empty(await onboarding.GetEntranceFormsAsync(1, EntranceFormFilterBy.Student));
        var overview = await onboarding.GetEntranceOverviewAsync(1);
        Assert.Equal((1, 1, 0), (overview.TotalRequest, overview.Admitted, overview.Pending));
        Assert.Equal("Shree Janata Secondary School", Assert.Single(overview.InstitutionWiseEntranceOverviews).InstitutionName);
    }

    [Fact]
    public async Task ANewInstitutionOfAnApplicantsFormIsKeptAndTheFormHoldsItsId()
    {
        var onboarding = new StudentOnBoardingClient(Http);
        var saved = await onboarding.CreateEntranceFormAsync(new DtoForStudentEntranceForm { FirstName = "Ram", LastName = "Applicant", ClassId = 1, AYearId = 1,
            Institution = new DtoForInstitution { Name = "Sunrise Primary School", OfficeId = 1, YearId = 1 } });

        // An institution sent inside the form is saved as its own record, and the form keeps that
        // record's IId as its InstitutionId.
        var sunrise = Assert.Single(await onboarding.GetInstitutionsAsync(), i => i.Name == "Sunrise Primary School");
        Assert.Equal(sunrise.IId, (await onboarding.GetEntranceFormAsync(saved.Id)).InstitutionId);
    }
}
