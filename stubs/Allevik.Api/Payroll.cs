using System.Text.Json.Nodes;

namespace Allevik.Api;

/// <summary>
/// The payroll the real server composes for a generated month (a run kept by generatesalary: its office, year month and
/// working days) from what the school saved, per staff member of the run's office: the basic salary and the grade (the staff
/// member's grades at the grade rate of its basic salary setup), the month's overtime (its hours at the hourly basic pay: the
/// basic salary over the working days of 8 hours) and extra classes (rate times quantity), the allowances and fund deductions
/// applicable to it (Staff Fund Allowance: a value, or a percentage of the basic salary, of an account set up as allowance or
/// fund), and the income tax: the year's taxable income (the month's taxable income twelve times) taxed by the slabs of the
/// month's fiscal year for its marital status, a twelfth each month. Each line is named by its account: the payroll heads'
/// (allevikhrm/compensations/salaryhead) and the allowances' and funds'.
/// </summary>
public partial class Api
{
    private const string SalaryRuns = "allevikhrm/compensations", StaffFunds = "allevikhrm/fundallowances/stafffundallow";

    /// <summary>The lines of a staff member's pay of a run, as the salary details read them (Amount earned, DeductAmount deducted).</summary>
    private List<JsonObject> PayLines(JsonObject run, JsonObject staff)
    {
        var (staffId, yearMonth) = (Store.Text(Field(staff, "staffId")), Store.Text(Field(run, "yearMonth")));
        JsonObject Kept(string key, bool ofMonth = false) => store.Of(key).LastOrDefault(r => Store.Text(Field(r, "staffId")) == staffId
            && (!ofMonth || Store.Text(Field(r, "yearMonth")) == yearMonth)) ?? [];
        var salary = Kept("allevikhrm/compensations/basesalary");
        var (basic, days) = (Num(Field(salary, "basicSalary")), Num(Field(run, "workingDays")));
        var extraClass = Kept("allevikhrm/staffconfiguration/monthlyextraclas", true);
        var lines = new List<JsonObject>();
        void Add(JsonObject? account, decimal amount, bool deduct, bool taxable)
        {
            if (account is null || amount == 0) return;
            lines.Add(new JsonObject
            {
                ["smId"] = Field(run, "smId")?.DeepClone(), ["officeId"] = Field(run, "officeId")?.DeepClone(), ["staffId"] = Field(staff, "staffId")?.DeepClone(),
                ["accountId"] = Field(account, "accountId")?.DeepClone(), ["accountName"] = Store.Text(Field(account, "name")), ["head"] = Store.Text(Field(account, "name")),
                ["amount"] = deduct ? 0 : amount, ["deductAmount"] = deduct ? amount : 0, ["drAmount"] = deduct ? 0 : amount, ["crAmount"] = deduct ? amount : 0, ["isTaxable"] = taxable,
            });
        }
        JsonObject? Head(string head) => store.Of("allevikhrm/compensations/salaryhead").FirstOrDefault(h => Store.Text(Field(h, "head")) == head);
        Add(Head("BasicSalary"), basic, false, true);
        Add(Head("Grade"), Num(Field(salary, "gradeRate")) * Num(Field(staff, "grade")), false, true);
        Add(Head("OverTime"), days > 0 ? Math.Round(Num(Field(Kept("allevikhrm/staffconfiguration/overtime", true), "hours")) * basic / days / 8, 2) : 0, false, true);
        Add(Head("ExtraClass"), Num(Field(extraClass, "rate")) * Num(Field(extraClass, "quantity")), false, true);
        foreach (var account in store.Of("allevikhrm/fundallowances").Where(a => Store.Text(Field(a, "isActive")) != "false"))
        {
            var row = store.Of(StaffFunds).LastOrDefault(r => Store.Text(Field(r, "staffId")) == staffId && Store.Text(Field(r, "accountId")) == Store.Text(Field(account, "accountId")));
            if (row is null || Store.Text(Field(row, "applicable")) != "true") continue;
            var value = Num(Field(row, "aValue"));
            Add(account, Store.Text(Field(row, "isPc")) == "true" ? Math.Round(basic * value / 100, 2) : value, Store.Text(Field(account, "type")) == "F", Store.Text(Field(account, "isTaxable")) == "true");
        }
        var income = 12 * lines.Where(l => l["isTaxable"]!.GetValue<bool>()).Sum(l => l["amount"]!.GetValue<decimal>());
        var fiscalYear = FiscalYearOfMonth(yearMonth);
        var fYearId = Store.Text(Field(store.Of("general/fiscalyears").FirstOrDefault(f => Store.Text(Field(f, "fBsYear")) == $"{fiscalYear}/{fiscalYear + 1}") ?? [], "fYearId"));
        var tax = store.Of("allevikhrm/staffconfiguration/incometaxlimit").Where(s => Store.Text(Field(s, "fYearId")) == fYearId
                && Store.Text(Field(s, "maritalStatus")) == Store.Text(Field(staff, "maritalStatus")) && Store.Text(Field(s, "officeId")) is var office && (Store.IsBlank(office) || Store.IsBlank(Store.Text(Field(run, "officeId"))) || office == Store.Text(Field(run, "officeId"))))
            .Sum(s => Math.Max(0, Math.Min(income, Num(Field(s, "maxAmount"))) - Num(Field(s, "minAmount"))) * Num(Field(s, "tax")) / 100);
        Add(Head("IncomeTax"), Math.Round(tax / 12, 2), true, false);
        return lines;
    }

    /// <summary>The first B.S. year of the fiscal year a month (yyyy/MM) falls in.</summary>
    private static int FiscalYearOfMonth(string? yearMonth) => NepDate.NepaliDate.TryParse($"{yearMonth}/01", out var first) ? first.FiscalYearStartDate().Year : 0;

    private JsonObject? SalaryRun(string? smId) => store.Of(SalaryRuns).FirstOrDefault(r => Store.Text(Field(r, "smId")) == smId);

    /// <summary>A month generated again (Reprocess) is generated anew in its run: the office's run of that year month keeps its id.</summary>
    private JsonNode? KeepSalaryRun(Route route, JsonObject run)
    {
        if (store.Of(SalaryRuns).FirstOrDefault(r => Store.Text(Field(r, "yearMonth")) == Store.Text(Field(run, "yearMonth")) && Store.Text(Field(r, "officeId")) == Store.Text(Field(run, "officeId"))) is { } held)
            run["smId"] = held["smId"]?.DeepClone();
        return Save(route, run, []);
    }

    /// <summary>A run's posting: kept, and the run it names marked posted, as the salary list reads it.</summary>
    private JsonNode? KeepSalaryPost(Route route, JsonObject post)
    {
        if (SalaryRun(Store.Text(Field(post, "smId"))) is { } run) run["isPosted"] = true;
        return Save(route, post, []);
    }

    /// <summary>A run's payroll: each staff member of its office with pay lines, its details and totals, and the heads of all lines.</summary>
    private JsonObject Payroll(Dictionary<string, string> q)
    {
        var run = SalaryRun(q.GetValueOrDefault("smId")) ?? [];
        var details = new JsonArray();
        var heads = new List<JsonObject>();
        foreach (var staff in store.Filter(store.Of(Staff), Staff, new Dictionary<string, string> { ["officeId"] = Store.Text(Field(run, "officeId")) ?? "" }, out _))
        {
            var lines = Field(run, "smId") is null ? [] : PayLines(run, staff);
            if (lines.Count == 0) continue;
            heads.AddRange(lines.Where(l => !heads.Any(h => Store.Text(h["accountId"]) == Store.Text(l["accountId"]))));
            var (earned, deducted) = (lines.Sum(l => l["amount"]!.GetValue<decimal>()), lines.Sum(l => l["deductAmount"]!.GetValue<decimal>()));
            details.Add(new JsonObject
            {
                ["name"] = StaffName(Store.Text(Field(staff, "staffId"))), ["designation"] = StaffPart(staff, "position"), ["bankAc"] = Store.Text(Field(staff, "bankAc")), ["panNo"] = Store.Text(Field(staff, "panNo")),
                ["bankName"] = Store.Text(Field(store.Of("accounting/banks").FirstOrDefault(b => !Store.IsBlank(Store.Text(Field(staff, "bankId"))) && Store.Text(Field(b, "accountId")) == Store.Text(Field(staff, "bankId"))) ?? [], "bankName")),
                ["salaries"] = new JsonArray([.. lines]), ["totalSalary"] = earned, ["totalDeduction"] = deducted, ["advanceAmount"] = 0, ["netAmount"] = earned - deducted,
            });
        }
        return new JsonObject { ["salariesDetails"] = details, ["salaryHeads"] = new JsonArray([.. heads.Select(h => h.DeepClone())]) };
    }

    /// <summary>The runs of the months the staff member was paid: those in whose payroll (of its office) it has pay lines.</summary>
    private JsonArray SalaryMonths(Dictionary<string, string> q)
    {
        var staff = store.Of(Staff).FirstOrDefault(s => Store.Text(Field(s, "staffId")) == q.GetValueOrDefault("staffId"));
        return new([.. store.Of(SalaryRuns).Where(r => staff is not null && store.Filter([staff], Staff, new Dictionary<string, string> { ["officeId"] = Store.Text(Field(r, "officeId")) ?? "" }, out _).Count > 0
            && PayLines(r, staff).Count > 0).Select(r => r.DeepClone())]);
    }

    /// <summary>A staff member's pay slip of a run: its lines with, for each account, the year to date (the runs of the office in the run's fiscal year up to it).</summary>
    private JsonArray PaySlip(Dictionary<string, string> q)
    {
        var run = SalaryRun(q.GetValueOrDefault("smId"));
        var staff = store.Of(Staff).FirstOrDefault(s => Store.Text(Field(s, "staffId")) == q.GetValueOrDefault("staffId"));
        if (run is null || staff is null) return [];
        string? Month(JsonObject r) => Store.Text(Field(r, "yearMonth"));
        int FiscalYear(JsonObject r) => FiscalYearOfMonth(Month(r));
        var yearToDate = store.Of(SalaryRuns).Where(r => Store.Text(Field(r, "officeId")) == Store.Text(Field(run, "officeId")) && FiscalYear(r) == FiscalYear(run)
            && string.CompareOrdinal(Month(r), Month(run)) <= 0).SelectMany(r => PayLines(r, staff)).ToList();
        return new([.. PayLines(run, staff).Select(l => (JsonNode)new JsonObject
        {
            ["smId"] = l["smId"]?.DeepClone(), ["officeId"] = l["officeId"]?.DeepClone(), ["yearMonth"] = Month(run), ["accountName"] = l["accountName"]?.DeepClone(),
            ["drAmount"] = l["drAmount"]?.DeepClone(), ["crAmount"] = l["crAmount"]?.DeepClone(),
            ["tillYear"] = yearToDate.Where(y => Store.Text(y["accountId"]) == Store.Text(l["accountId"])).Sum(y => y["amount"]!.GetValue<decimal>() + y["deductAmount"]!.GetValue<decimal>()),
        })]);
    }

    /// <summary>The income tax slabs of a fiscal year: the screen's year is a fiscal year (sent as yearId), which the slabs keep as fYearId.</summary>
    private JsonArray TaxSlabs(Route route, Dictionary<string, string> q) =>
        new([.. store.Of(route.Key).Where(s => Store.Text(Field(s, "fYearId")) == q.GetValueOrDefault("yearId")).Select(s => s.DeepClone())]);
}
