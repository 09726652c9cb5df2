/*
 * Integration tests that start the web app in-process and call it through the app's own typed
 * clients. Each test seeds records, then reads them back to check how the API stores, filters and
 * composes HRM data: leave requests, staff lists, fund and allowance setups, tax slabs and monthly
 * salary runs. Staff such as Tara Teacher, their positions and fiscal year 2's six tax slabs come
 * from the app's own seed data, since no test creates them.
 */
using System.Net.Http.Json;
using CYRODEX.Client.Services.HRM;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM;
using Microsoft.AspNetCore.Mvc.Testing;

namespace Allevik.Scoms.Tests;

/// <summary>What the API stand-in keeps and composes for the HRM screens, through the app's clients.</summary>
public class HrmApiTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance of this class for every test, so each test gets its own host.
    /// </summary>
    private readonly WebApplicationFactory<Program> factory = new();
    /// <summary>
    /// Every read makes a new client, but all of them call the same in-process host, so data
    /// submitted through one client is visible to the next.
    /// </summary>
    private HttpClient Http => factory.CreateClient();

    /// <summary>
    /// Shuts down the host when each test ends.
    /// </summary>
    public void Dispose() => factory.Dispose();

    [Fact]
    public async Task LeaveRequestsOfADateRangeAreThoseRequestedInIt()
    {
        var leaves = new CYRODEX.Client.Services.General.LeaveRequestClient(Http);
        // Requested today, as the leave screens send it, for next week.
        var (today, from, to) = (NepDate.NepaliDate.Now, NepDate.NepaliDate.Now.AddDays(7).ToString(), NepDate.NepaliDate.Now.AddDays(10).ToString());
        // The request is stamped as made now, for leave that starts 7 days from now and ends 10
        // days from now.
        await leaves.SubmitLeaveRequestAsync(new CYRODEX.Shared.HRM.Leave.DtoForLeaveRequest { RequesterId = 1, FromDate = from, ToDate = to, RequestedDate = DateTime.UtcNow });

        // The first day of the current Nepali month. For example, if today is 2083/08/15, this is
        // 2083/08/01.
        var monthStart = new NepDate.NepaliDate(today.Year, today.Month, 1).ToString();
        // The range from the start of the month to today, checked with approver 2, contains the
        // date the leave was requested, so the request is found exactly once.
        Assert.Single(await leaves.GetLeaveRequestsByDateRangeAndApproverAsync(monthStart, today.ToString(), 2), l => l.FromDate == from);
        // A range covering only the leave's own dates does not return the request, which shows the
        // filter uses the request date, not the leave dates.
        Assert.DoesNotContain(await leaves.GetLeaveRequestsByDateRangeAsync(from, to), l => l.FromDate == from);
    }

    [Fact]
    public async Task StaffListsCarryTheirColumnsAndBirthdaysTheDesignation()
    {
        var staff = new EmployeeInfoClient(Http);
        // The date of birth keeps today's month and day but uses the year 2050. For example,
        // "2083/08/15" becomes "2050/08/15", so today's birthday query must match it.
        await staff.SubmitEmployeeInfoAsync(new StaffMainDto { FirstName = "Hari", LastName = "Shah", OfficeId = 1, StatusId = 1, PositionId = 1, JoinDate = "2080/01/01",
            PanNo = "600123", Gender = GenderTypes.Male, EnrollNo = 7, Dob = "2050" + NepDate.NepaliDate.Now.ToString()[4..] });

        // Finds Hari in the list returned for the arguments 1 and 1.
        var hari = (await staff.EmployeeInfoesAsync((short)1, (short)1)).Single(s => s.FirstName == "Hari");
        Assert.Equal(("2080/01/01", "600123", GenderTypes.Male, 7), (hari.JoinDate, hari.PanNo, hari.Gender, hari.EnrollNo));
        var today = NepDate.NepaliDate.Now.ToString();
        // The birthday list fills in the name of position 1, which is "Teacher".
        Assert.Equal("Teacher", (await staff.EmployeesBirthdayAsync(today, today))!.Single(s => s.FirstName == "Hari").PositionName);
    }

    [Fact]
    public async Task FundAllowancesAreKeptByAccountAndListedForEachStaffMember()
    {
        var setup = new SalarySetUpClient(Http);
        await setup.SubmitFundAllowAsync(new FundAllowDto { AccountId = 34, Name = "Dearness Allowance", Type = "A", AllowTypes = FundAllowTypes.Both, IsActive = true });
        await setup.SubmitFundAllowAsync(new FundAllowDto { AccountId = 34, Name = "Dearness Allowance", Type = "A", AllowTypes = FundAllowTypes.Both, IsActive = false });
        // The second submit for account 34 replaces the first instead of adding a row, so only the
        // inactive version is left.
        Assert.False(Assert.Single(await setup.GetFundAllowListAsync()).IsActive);

        var rows = await setup.GetStaffFundAllowByAcIdAsync(34);
        // The allowance list has one row per staff member, in seed order, even before any values
        // are saved.
        Assert.Equal([("Tara Teacher", "Teacher"), ("Asha Admin", "Principal"), ("Dipak Driver", "Driver")], rows.Select(r => (r.StaffName, r.PositionName)));
        (rows[0].AValue, rows[0].IsPc, rows[0].Applicable) = (10, true, true);
        rows.ForEach(r => r.AccountId = 34);
        // Every row is set to account 34 before the batch save.
        Assert.True((await setup.SubmitStaffFundAllowAsync(rows)).IsSuccess);
        Assert.Equal((10d, true, true), (await setup.GetStaffFundAllowByAcIdAsync(34)).Select(r => (r.AValue, r.IsPc, r.Applicable)).First());
        // Account 35 has no saved values, so every staff row comes back with a value of 0.
        Assert.All(await setup.GetStaffFundAllowByAcIdAsync(35), r => Assert.Equal(0, r.AValue));
    }

    [Fact]
    public async Task IncomeTaxSlabsAreListedAndSavedByTheirFiscalYear()
    {
        var configuration = new StaffConfigurationClient(Http);
        // Fiscal year 2 starts with six slabs, and year 1 starts with none.
        Assert.Equal(6, (await configuration.GetIncomeTaxLimitListAsync(2)).Count);
        Assert.Empty(await configuration.GetIncomeTaxLimitListAsync(1));

        // Imported into 2082/2083 as the screen sends them: new rows of that fiscal year, stamped with the academic year.
        await configuration.SubmitIncomeTaxLimitListAsync([new IncomeTaxLimitDto { FYearId = 1, YearId = 1, OfficeId = 1, MaritalStatus = 1, MaxAmount = 500000, Tax = 1 }]);
        Assert.Equal(1, Assert.Single(await configuration.GetIncomeTaxLimitListAsync(1)).FYearId);
        // Saving into year 1 leaves year 2's slabs as they were.
        Assert.Equal(6, (await configuration.GetIncomeTaxLimitListAsync(2)).Count);
    }

    /// <summary>Tara (single, 2 grades) is paid for 2083/08: basic 30000, grade 2 x 1000, 4 hours of overtime at 30000 / 30 days / 8 hours, 3 extra
    /// classes at 500, Dearness Allowance 2000 and 10% of her basic salary to the Provident Fund; tax on 12 x 36000 = 432000 at the 1% slab: 4320 a year.</summary>
    [Fact]
    public async Task AGeneratedMonthsPayIsComposedPerStaffMemberFromWhatTheSchoolSaved()
    {
        // Posts raw JSON to set grade 2 and marital status 1 for staff 1, without going through a
        // client.
        await Http.PostAsJsonAsync("allevikhrm/api/1/EmployeeInfo/submitemployeeinfo", new { staffId = 1, grade = 2, maritalStatus = 1 });
        var compensations = new CompensationsClient(Http);
        // With grade 2 and a grade rate of 1000, the Grade line comes to 2000.
        await compensations.UpdateBaseSalariesAsync([new DtoForStaffBaseSalary { StaffId = 1, OfficeId = 1, YearId = 1, BasicSalary = 30000, GradeRate = 1000 }]);
        var configuration = new StaffConfigurationClient(Http);
        // The hourly rate is 30000 / 30 / 8 = 125, so 4 hours of overtime give 500.
        await configuration.SubmitOverTimeListAsync([new StaffOverTimeDto { StaffId = 1, OfficeId = 1, YearMonth = "2083/08", Hours = 4 }]);
        // 3 extra classes at 500 each give 1500.
        await configuration.SubmitMonthlyExtraClassListAsync([new MonthlyExtraClassDto { StaffId = 1, OfficeId = 1, YearMonth = "2083/08", Rate = 500, Quantity = 3 }]);
        var setup = new SalarySetUpClient(Http);
        await setup.SubmitFundAllowAsync(new FundAllowDto { AccountId = 34, Name = "Dearness Allowance", Type = "A", IsActive = true, IsTaxable = true });
        await setup.SubmitFundAllowAsync(new FundAllowDto { AccountId = 32, Name = "Provident Fund", Type = "F", IsActive = true });
        // The allowance is a fixed 2000. The Provident Fund is 10 percent of the basic salary, so
        // 3000 is deducted.
        await setup.SubmitStaffFundAllowAsync([new FundAllowFormDto { StaffId = 1, AccountId = 34, AValue = 2000, Applicable = true },
            new FundAllowFormDto { StaffId = 1, AccountId = 32, AValue = 10, IsPc = true, Applicable = true }]);

        // The screen names no office (ScomsConfig.VOfficeId, 0): the run is the school's, taxed by its slabs.
        await compensations.GenerateSalaryAsync(new GenerateSalaryDto { YearMonth = "2083/08", WorkingDays = 30, OfficeId = 0, YearId = 1 });
        // Listing office 0 returns the one run that was just generated.
        var run = Assert.Single(await compensations.GetSalaryListAsync(0));

        var payroll = await compensations.GetStaffPayrollAsync(run.SmId);
        var tara = Assert.Single(payroll.SalariesDetails);
        Assert.Equal(["Basic Salary", "Grade", "Overtime", "Extra Class", "Dearness Allowance", "Provident Fund", "Income Tax"], payroll.SalaryHeads.Select(h => h.AccountName));
        // Deductions show as negative amounts. Income tax is 4320 / 12 = 360 for the month.
        Assert.Equal([30000m, 2000m, 500m, 1500m, 2000m, -3000m, -360m], tara.Salaries.Select(s => s.Amount - s.DeductAmount));
        // Gross pay is 30000 + 2000 + 500 + 1500 + 2000 = 36000. Deductions are 3000 + 360 = 3360,
        // leaving 32640 net.
        Assert.Equal(("Tara Teacher", "Teacher", 36000m, 3360m, 32640m), (tara.Name, tara.Designation, tara.TotalSalary, tara.TotalDeduction, tara.NetAmount));
        var slip = (await compensations.GetStaffYtdSalaryAsync(1, run.SmId)).ToList();
        // Debits on the year-to-date slip add up to gross pay, and credits add up to total
        // deductions.
        Assert.Equal((36000m, 3360m), (slip.Sum(l => l.DrAmount), slip.Sum(l => l.CrAmount)));
        // Only one month has been run, so each line's year-to-date total equals that month's
        // amount.
        Assert.All(slip, l => Assert.Equal(l.DrAmount + l.CrAmount, l.TillYear));
    }

    [Fact]
    public async Task CompensationListsTheMonthsInWhichTheStaffMemberWasPaid()
    {
        var compensations = new CompensationsClient(Http);
        await compensations.UpdateBaseSalariesAsync([new DtoForStaffBaseSalary { StaffId = 1, OfficeId = 1, YearId = 1, BasicSalary = 30000 }]);
        // No year is given for this run.
        await compensations.GenerateSalaryAsync(new GenerateSalaryDto { YearMonth = "2083/08", WorkingDays = 30, OfficeId = 1 });

        Assert.Equal("2083/08", Assert.Single(await compensations.GetSalaryMainAsync(1)).YearMonth);
        // A query with 2 returns no months.
        Assert.Empty(await compensations.GetSalaryMainAsync(2));
    }

    [Fact]
    public async Task APostedMonthIsListedPosted()
    {
        var compensations = new CompensationsClient(Http);
        await compensations.GenerateSalaryAsync(new GenerateSalaryDto { YearMonth = "2083/08", WorkingDays = 30, OfficeId = 1 });
        var run = Assert.Single(await compensations.GetSalaryListAsync(1));

        // Posts the run with a save date.
        await compensations.PostSalaryDetailsAsync(new DtoForSalaryPost { SmId = run.SmId, SaveDate = "2083/08/30" });

        Assert.True(Assert.Single(await compensations.GetSalaryListAsync(1)).IsPosted);
    }

    [Fact]
    public async Task AReprocessedMonthIsGeneratedAgainInItsRun()
    {
        var compensations = new CompensationsClient(Http);
        // Generates the same month twice, first as not payable and then as payable.
        foreach (var payable in new[] { false, true })
            await compensations.GenerateSalaryAsync(new GenerateSalaryDto { YearMonth = "2083/08", WorkingDays = 30, OfficeId = 1, IsPayable = payable });

        // The second generation reuses the existing run instead of adding another one, and takes
        // the latest payable flag.
        Assert.True(Assert.Single(await compensations.GetSalaryListAsync(1)).IsPayable);
    }
}
