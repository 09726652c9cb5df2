/*
 * End-to-end fee tests that bill the seeded student through the app's own HTTP clients against an
 * in-process copy of the web app, pay or reverse those bills, and then read back what the day
 * book, statements, vouchers, trial balance, cash closing and deposit reports show. Bill and
 * Payment build the requests with the ids of the one seeded student, office and user. Each test
 * first posts its bills, then its receipts, then any reversal, because receipts settle dues
 * already billed and a reversal names the receipt number that an earlier payment produced.
 */
using System.Net.Http.Json;
using System.Text;
using System.Text.RegularExpressions;
using Allevik.Scoms.Shared.Services.Pos;
using CYRODEX.Client.Services.Accounting;
using CYRODEX.Client.Services.General;
using CYRODEX.Client.Services.Students;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.StudentTransaction;
using CYRODEX.Shared.ScomsInventory;
using Microsoft.AspNetCore.Mvc.Testing;
using NepDate;
using NepDate.Extensions;

namespace Allevik.Scoms.Tests;

/// <summary>Sita's fees as the fee screens bill and receive them, through the app's clients, and what the reports and accounts make of them.</summary>
public class ApiFeeTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new class instance for every test, so each test gets its own factory and
    /// starts from the seeded data alone.
    /// </summary>
    private readonly WebApplicationFactory<Program> factory = new();
    /// <summary>
    /// Each read makes a new HttpClient, but every client talks to the same factory's server, so
    /// what one client writes the next one reads back.
    /// </summary>
    private HttpClient Http => factory.CreateClient();
    /// <summary>
    /// MonthStart keeps the first eight characters of today's Nepali date and sets the day to 01;
    /// the trial balance tests use it as the start of their period.
    /// </summary>
    private static readonly string Today = NepaliDate.Now.ToString(), MonthStart = Today[..8] + "01";

    /// <summary>
    /// Disposing the factory shuts down the in-process server and drops whatever the test wrote.
    /// </summary>
    public void Dispose() => factory.Dispose();

    /// <summary>Sita's bill as her profile's Generate Bill sends it: each line's fee head and month by their ids only.</summary>
    private static DtoForTransactionProcessing Bill(string month, params InvoiceDetail[] lines) => new()
        { StudentId = 1, ClassId = 1, YearId = 1, GroupId = 1, ShiftId = 1, OfficeId = 1, UserId = 2, MonthName = month, InvoiceDetails = [.. lines] };

    /// <summary>
    /// TenderAmount always equals the amount of the single PaymentAccounts line, so a payment never
    /// tenders more than it posts. A null remarks value is passed through as is.
    /// </summary>
    private static DtoForTransactionProcessing Payment(int account, decimal amount, string? remarks = null) => new()
        { StudentId = 1, ClassId = 1, OfficeId = 1, YearId = 1, UserId = 2, Remarks = remarks!, TenderAmount = amount, DateTime = Today, PaymentAccounts = [new() { AccountId = account, Amount = amount }] };

    /// <summary>
    /// The student is billed 2500 + 800 = 3300 and pays 3000, so the one day book row is expected
    /// to show a balance of 300 and to carry the payment's remarks.
    /// </summary>
    [Fact]
    public async Task TheDayBookAndBilledMonthsNameTheStudentAndTheFeeCollectionItsFiscalYearAndPrintedTime()
    {
        await new BillingClient(Http).GenerateIndividualBillAsync(Bill("Baishakh", new() { Id = 1, MonthId = 1, Amount = 2500 }, new() { Id = 2, MonthId = 1, Amount = 800 }));
        await new FeePaymentClient(Http).FeePaymentProcessAsync(Payment(1, 3000, "Baishakh fees"));

        var receipt = Assert.Single(await new TransactionClient(Http).DayBookAsync(Today, Today, 1));
        Assert.Equal(("Sita Parent", "One", "A", "1", "C", 300m, "Baishakh fees"), (receipt.StudentName, receipt.ClassName, receipt.SectionName, receipt.RollNo, receipt.Status, receipt.Balance, receipt.Remarks));
        // The `is var` pattern unpacks the single last billed month row into a tuple, and default
        // is only a fallback so the expression compiles.
        Assert.Equal(("Sita Parent", "1"), Assert.Single((await new BillingClient(Http).GetStudentsLastBilledMonthAsync(1, 1, 1))!) is var last ? (last.StudentName, last.RollNo) : default);
        // The fee collection row must be stamped with the current fiscal year's start year and
        // with a printed time from the last five minutes, which the next two asserts check.
        var bill = Assert.Single(await new TransactionClient(Http).GetMaterializedViewsAsync(1, Today, Today));
        Assert.Equal(NepaliDate.Now.FiscalYearStartDate().Year, bill.FiscalYear);
        Assert.InRange(bill.PrintedTime, DateTime.Now.AddMinutes(-5), DateTime.Now);
    }

    [Fact]
    public async Task AnAdvanceInvoiceOfABillSentWithIdsIsNamedByItsMonthAndFeeHead()
    {
        // Month 12 is billed with only ids for fee head and month, so the name "Chaitra" and
        // "Tuition Fee" expected on the advance invoice must come from those ids.
        await new BillingClient(Http).GenerateIndividualBillAsync(Bill("Chaitra", new InvoiceDetail { Id = 1, MonthId = 12, Amount = 2500 }));

        Assert.Equal(("Chaitra", "Tuition Fee"), (await new TransactionClient(Http).GetAdvanceGeneratedInvoicesAsync(2)).Select(a => (a.MonthName, a.AccountName)).Single());
    }

    [Fact]
    public async Task AFiscalYearAddedWithoutItsADYearsTakesThoseItsBSYearsFallIn()
    {
        var years = new FiscalYearClient(Http);
        // The AD years are left empty, and the test expects the saved fiscal year to come back
        // with AD years derived from its BS years.
        await years.SubmitFiscalYear(new DtoForFiscalYear { FBsYear = "2084/2085", FAdYear = "" });

        Assert.Equal("2027/2028", (await years.FiscalYearsAsync()).Single(y => y.FBsYear == "2084/2085").FAdYear);
    }

    [Fact]
    public async Task ABilledMonthResetMovesTheClasssLastBilledMonthWhichItsBillsGoOnFrom()
    {
        var billing = new BillingClient(Http);
        // Tuition is billed for months 1 to 3, which makes month 3 the class's last billed month.
        // The misc bill that follows has no MonthId, so it must not move that month.
        await billing.GenerateIndividualBillAsync(Bill("Baishakh to Asar", [.. Enumerable.Range(1, 3).Select(m => new InvoiceDetail { Id = 1, MonthId = (short)m, Amount = 2500 })]));
        // A misc bill of the class bills no month.
        await billing.MiscInvoiceAsync([new DtoForTransactionProcessing { StudentId = 1, ClassId = 1, GroupId = 1, YearId = 1, OfficeId = 1, InvoiceDetails = [new() { Id = 2, Amount = 100 }] }]);
        Assert.Equal("Asar", Assert.Single((await billing.GetClassesBilledMonthAsync(1))!).MonthName);

        // Resetting the billed month to 1 is expected to make the class list show month 1, with
        // month 2 next in the upcoming months. That holds whether or not the fifth filter argument
        // is given.
        Assert.True((await billing.UpdateBilledMonthAsync(new DtoForBilledMonth { TenantId = "", Id = 1, OfficeId = 1, ClassId = 1, GroupId = 1, ShiftId = 1, MonthId = 1 }))!.IsSuccess);
        Assert.Equal(("One", "Morning", "Baishakh"), Assert.Single((await billing.GetClassesBilledMonthAsync(1))!) is var row ? (row.ClassName, row.ShiftName, row.MonthName) : default);
        Assert.Equal("Jestha", (await billing.GetUpCommingBilledMonthsAsync(1, 1, 1, 1, 1))![0].MonthName);
        Assert.Equal("Jestha", (await billing.GetUpCommingBilledMonthsAsync(1, 1, 1, 1))![0].MonthName);

        // Once month 2 is billed after the reset, the student's last billed month becomes month 2.
        await billing.GenerateIndividualBillAsync(Bill("Jestha", new InvoiceDetail { Id = 1, MonthId = 2, Amount = 2500 }));
        Assert.Equal("Jestha", Assert.Single((await billing.GetStudentsLastBilledMonthAsync(1, 1, 1))!).MonthName);
    }

    [Fact]
    public async Task BulkAccountSelectionKeepsTheStudentsDiscountWhichBulkInvoiceAppliesBillingAnAnnualFeeOnce()
    {
        var billing = new BillingClient(Http);
        // The tuition head's setup stores a 10 % discount, which is 250 of the 2500 rate, together
        // with a remark.
        await billing.SubmitAccountSetupAsync([new() { StudentId = 1, IncomeTypeId = 1, AyearId = 1, OfficeId = 1, Applicable = true, DiscountPercent = 10, Discount = 250, Remarks = "Scholar" }]);
        await billing.GenerateIndividualBillAsync(Bill("Baishakh", new() { Id = 1, MonthId = 1, Amount = 2500, Discount = 250 }, new() { Id = 2, MonthId = 1, Amount = 800 }));
        // The bulk setup is read for the class and sent straight back. The check that follows
        // confirms that this round trip keeps the student's discount, percent and remark.
        var sita = Assert.Single((await billing.GetBulkStudentAccountSetupAsync(1, 1, 1, 1, 1, 1))!.Students);
        await billing.SubmitBulkStudentAccountSetupAsync(new BatchRequestForStudentsAccountSetup { StudentBulkAccountSetups = [sita] });
        Assert.Equal((250m, 10m, "Scholar"), (await billing.AccountSetupAsync(1, 1, 1, 1, 1, 1))!.First() is var tuition ? (tuition.Discount, tuition.DiscountPercent, tuition.Remarks) : default);

        // Jestha's tuition and the exam fee, at the class's rates, as the Bulk Invoice screen sends them.
        await billing.BulkInvoiceAsync(Bill("Jestha", new() { Id = 1, MonthId = 2, Amount = 2500 }, new() { Id = 2, MonthId = 2, Amount = 800 }), "");
        var jestha = (await new TransactionClient(Http).TransactionsAsync(1, 1)).Transactions.Last();
        Assert.Equal(("Tuition Fee", 2500m, 250m), (jestha.AccountName, jestha.DrAmount, jestha.Discount));
    }

    [Fact]
    public async Task AFeePaymentAndASalePostTheirVouchersAndCashClosingCountsOnlyCash()
    {
        await new BillingClient(Http).GenerateIndividualBillAsync(Bill("Baishakh", new() { Id = 1, MonthId = 1, Amount = 2500 }, new() { Id = 2, MonthId = 1, Amount = 800 }));
        // Seeded sub ledgers: 1 Cash in Hand, 2 Nabil Bank; the fee heads' income ledgers Fee Income and Exam Fee Income.
        await new FeePaymentClient(Http).FeePaymentProcessAsync(Payment(1, 2000));
        await new FeePaymentClient(Http).FeePaymentProcessAsync(Payment(2, 1000));
        await new ItemClient(Http).SubmitItemAsync(new DtoForItems { ItemsName = "Chalk", CategoryId = 1 });
        // Three items at a rate of 50 make the sale's NetAmount of 150, paid in cash.
        var sale = await new SalesClient(Http).SubmitSalesAsync(new DtoForSalesMaster { SaveDate = Today, SalesType = PurchaseType.Cash, NetAmount = 150, CreatedBy = 2, FYearId = 2, VOfficeId = 1,
            SalesDetails = [new() { ItemsId = 1, Quantity = 3, Rate = 50 }] });

        var vouchers = await new VoucherClient(Http).GetVouchersListAsync(Today, Today, 1);
        Assert.Equal([VoucherTypes.Receipt, VoucherTypes.Receipt, VoucherTypes.Sales], vouchers.Select(v => v.VType));
        // Ordering by DrAmount puts the stock credit first (Dr 0) and the cash debit of 150
        // second.
        Assert.Equal([("Stationery Stock", 0m, 150m), ("Cash in Hand", 150m, 0m)], (await new VoucherClient(Http).GetVoucherByIdAsync(sale.Values!.VoucherId, 1)).Ledgers
            .Select(l => (l.SubLedger, l.DrAmount, l.CrAmount)).OrderBy(l => l.DrAmount));
        var trial = await new ReportClient(Http).GetTrialBalanceReportsAsync(MonthStart, Today, 1, false);
        Assert.Equal([("Cash in Hand", 2150m, 0m), ("Nabil Bank", 1000m, 0m), ("Fee Income", 0m, 2500m), ("Exam Fee Income", 0m, 500m), ("Stationery Stock", 0m, 150m)],
            trial.Select(r => (r.SubLedger, r.DrAmount, r.CrAmount)));
        var day = await new ReportClient(Http).GetUserTransactionAsync(Today, 0, 1);
        // Only cash appears in the cash closing: the 2000 fee receipt and the 150 sale voucher.
        // The 1000 bank receipt is left out, so the Total row is 2150.
        Assert.Equal([(CashClosingReferenceType.InvoiceAndReceipt, 2000m), (CashClosingReferenceType.Voucher, 150m)],
            day.Where(r => r.CashClosingReferenceType is CashClosingReferenceType.InvoiceAndReceipt or CashClosingReferenceType.Voucher).Select(r => (r.CashClosingReferenceType, r.DrAmount)));
        Assert.Equal(2150m, day.Single(r => r.CashClosingReferenceType == CashClosingReferenceType.Total).DrAmount);
    }

    [Fact]
    public async Task AFeePaymentAnswersItsReceiptAPdfOfWhatItSettled()
    {
        await new BillingClient(Http).GenerateIndividualBillAsync(Bill("Baishakh", new() { Id = 1, MonthId = 1, Amount = 2500 }, new() { Id = 2, MonthId = 1, Amount = 800 }));
        await new FeePaymentClient(Http).FeePaymentProcessAsync(Payment(1, 2000));
        // The second payment of 1000 settles the last 500 of tuition and 500 of the exam fee.
        // These are the lines the receipt PDF is expected to print.
        var receipt = (await new FeePaymentClient(Http).FeePaymentProcessAsync(Payment(2, 1000))).DepositData;

        Assert.StartsWith("data:application/pdf;base64,", receipt);
        // receipt[28..] skips the 28 characters of the "data:application/pdf;base64," prefix. The
        // regex collects the strings drawn with the PDF `'` text operator, which only works while
        // the PDF content stream is uncompressed ASCII.
        Assert.Equal(["Fee Receipt No. P-2", $"Date: {Today}", "Student: Sita Parent", "Class: One A", "", "Tuition Fee Baishakh: 500.00", "Exam Fee Baishakh: 500.00", "",
            "Discount: 0.00", "Amount: 1000.00", "Account: Nabil Bank"], Regex.Matches(Encoding.ASCII.GetString(Convert.FromBase64String(receipt[28..])), @"\((.*?)\) '").Select(m => m.Groups[1].Value));
    }

    [Fact]
    public async Task AReversedReceiptPostsTheVoucherUndoingItsReceiptVoucher()
    {
        await new BillingClient(Http).GenerateIndividualBillAsync(Bill("Baishakh", new InvoiceDetail { Id = 1, MonthId = 1, Amount = 2500 }));
        await new FeePaymentClient(Http).FeePaymentProcessAsync(Payment(1, 2000));
        // Of the 2500 tuition, 2000 is paid in cash and the last 500 through the bank, which
        // becomes receipt P-2.
        await new FeePaymentClient(Http).FeePaymentProcessAsync(Payment(2, 500));

        // As the ledger's reverse panel sends it for the receipt P-2.
        Assert.True((await new TransactionClient(Http).ReverseTransactionAsync(new DtoForInvoiceReverse { MasterId = 2, UserId = 2, OfficeId = 1, IntimationType = IntimationType.MonthlyInvoice, Remarks = "Cheque bounced" })).IsSuccess);
        var undo = (await new VoucherClient(Http).GetVouchersListAsync(Today, Today, 1)).Last();
        // The undoing voucher is taken as the last voucher of the day. It credits the bank with
        // 500 and debits fee income with 500, the mirror of P-2's receipt voucher.
        Assert.Equal([("Nabil Bank", 0m, 500m), ("Fee Income", 500m, 0m)], (await new VoucherClient(Http).GetVoucherByIdAsync(undo.MasterId, 1)).Ledgers.Select(l => (l.SubLedger, l.DrAmount, l.CrAmount)));
        // After the reversal the bank closes at 0, cash at 2000, and fee income at -2000, since
        // credits show as negative closings.
        Assert.Equal([("Cash in Hand", 2000m), ("Nabil Bank", 0m), ("Fee Income", -2000m)], (await new ReportClient(Http).GetTrialBalanceReportsAsync(MonthStart, Today, 1, false)).Select(r => (r.SubLedger, r.Closing)));
    }

    /// <summary>Sita's Baishakh and Jestha bills with her tuition discount, receipts into Cash in Hand (2000) and Nabil Bank (1000), P-2 reversed.</summary>
    private async Task BillReceiveAndReverseAsync()
    {
        // The shared setup bills 2500 − 250 + 800 for Baishakh and 2500 − 250 for Jestha, receives
        // 2000 in cash and 1000 through the bank, then reverses P-2. The reversal's result is not
        // checked here.
        await new BillingClient(Http).GenerateIndividualBillAsync(Bill("Baishakh", new() { Id = 1, MonthId = 1, Amount = 2500, Discount = 250 }, new() { Id = 2, MonthId = 1, Amount = 800 }));
        await new BillingClient(Http).GenerateIndividualBillAsync(Bill("Jestha", new InvoiceDetail { Id = 1, MonthId = 2, Amount = 2500, Discount = 250 }));
        await new FeePaymentClient(Http).FeePaymentProcessAsync(Payment(1, 2000));
        await new FeePaymentClient(Http).FeePaymentProcessAsync(Payment(2, 1000));
        await new TransactionClient(Http).ReverseTransactionAsync(new DtoForInvoiceReverse { MasterId = 2, UserId = 2, OfficeId = 1, IntimationType = IntimationType.MonthlyInvoice, Remarks = "Cheque bounced" });
    }

    [Fact]
    public async Task TheStatementListsEachBillsFeeHeadsEachReceiptsAccountAndTheReversalWithABalanceEndingAtTheLedgers()
    {
        await BillReceiveAndReverseAsync();

        var statement = await new TransactionClient(Http).GetStatementAsync(1);
        // Bill rows carry their billed month id, while receipt rows and the reversal carry 0; the
        // reversal shows up as a 1000 debit to the bank. The running balance is 5300 − 2000 − 1000
        // + 1000 = 3300, and it must end at the ledger's balance.
        Assert.Equal([("Tuition Fee", 2500d, 0d, 250d, 1), ("Exam Fee", 800d, 0d, 0d, 1), ("Tuition Fee", 2500d, 0d, 250d, 2), ("Cash in Hand", 0d, 2000d, 0d, 0), ("Nabil Bank", 0d, 1000d, 0d, 0), ("Nabil Bank", 1000d, 0d, 0d, 0)],
            statement.Select(s => (s.AccountName, s.DrAmount, s.CrAmount, s.Discount, s.BilledMonthId)));
        Assert.Equal((double)(await new TransactionClient(Http).TransactionsAsync(1, 1)).Balance, statement[^1].Balance);
    }

    [Fact]
    public async Task TheDiscountReportListsEachBillAndReceiptWithADiscount()
    {
        await BillReceiveAndReverseAsync();
        var payment = Payment(1, 500);
        // The third receipt, P-3, carries a discount of 100 on its account line. Receipts have no
        // month, so the report's month is null.
        payment.PaymentAccounts[0].DiscountAmount = 100;
        await new FeePaymentClient(Http).FeePaymentProcessAsync(payment);

        Assert.Equal([("Bill", "B-1", "Baishakh", 250m), ("Bill", "B-2", "Jestha", 250m), ("Receipt", "P-3", null, 100m)],
            (await new TransactionClient(Http).GetStudentDiscountReportAsync(1)).Select(d => (d.Ref, d.RefNo, d.MonthName, d.Discount)));
    }

    [Fact]
    public async Task AReversedReceiptIsInTheFeeCollectionsReverseRows()
    {
        await BillReceiveAndReverseAsync();

        // Both receipts appear as RealTime rows, and reversing receipt 2 adds an Rr row for the
        // same number and amount.
        Assert.Equal([("RealTime", 1, 2000m), ("RealTime", 2, 1000m), ("Rr", 2, 1000m)], (await new TransactionClient(Http).GetMaterializedViewsAsync(1, Today, Today)).Select(v => (v.Ref, v.RefNo, v.Amount)));
    }

    [Fact]
    public async Task AnAdvancePaidBeyondTheDuesIsTheStudentsDepositCountedOnceInTheDepositReport()
    {
        await new BillingClient(Http).GenerateIndividualBillAsync(Bill("Baishakh", new InvoiceDetail { Id = 1, MonthId = 1, Amount = 2500 }));
        // Paying 3400 against a 2500 bill leaves 900. It must appear as one deposit credit dated
        // today and as a deposit balance of 900 in the summary.
        await new FeePaymentClient(Http).FeePaymentProcessAsync(Payment(1, 3400));

        Assert.Equal((900m, 0m, Today), Assert.Single(await new StudentDepositClient(Http).GetTransactionsAsync(1)) is var d ? (d.CrAmount, d.DrAmount, d.TransactionDate.ToNepaliDate().ToString()) : default);
        Assert.Equal(("Sita Parent", 900m), Assert.Single(await new StudentDepositClient(Http).GetDepositSummaryAsync()) is var r ? (r.StudentName, r.Balance) : default);
    }
}
