using System.Globalization;
using System.Text.Json.Nodes;

namespace Allevik.Api;

/// <summary>
/// The accounting reports the real server composes from the saved vouchers: each line posts its amount to the sub
/// ledger whose id it names (the voucher form sends the sub ledger's id as the line's account). Codes tell the kind
/// of a ledger by their first digit: 1 assets, 2 liabilities, 3 income, 4 expenses.
/// </summary>
public partial class Api
{
    private const string Vouchers = "accounting/vouchers/master", SubLedgers = "accounting/vouchers/subledger", MainLedgers = "accounting/vouchers/mainledger";

    private static decimal Num(JsonNode? node) => decimal.TryParse(Store.Text(node), NumberStyles.Any, CultureInfo.InvariantCulture, out var n) ? n : 0;

    private static bool IsIncomeOrExpense(string? code) => code is ['3', ..] or ['4', ..];

    /// <summary>The lines of the office's vouchers (all offices for none), each with its voucher's date.</summary>
    private List<(string Date, JsonObject Voucher, JsonObject Line)> VoucherLines(string? officeId) =>
        [.. store.Of(Vouchers).Where(v => Store.Text(Field(v, "isDeleted")) != "true"
                && (Store.IsBlank(officeId) || Store.IsBlank(Store.Text(Field(v, "officeId"))) || Store.Text(Field(v, "officeId")) == officeId))
            .SelectMany(v => (Field(v, "ledgers") as JsonArray ?? []).OfType<JsonObject>().Select(l => (Store.Text(Field(v, "saveDate")) ?? "", v, l)))];

    /// <summary>The sub ledger's lines: Dr - Cr before the day (its opening), and the lines of the range.</summary>
    private static decimal Balance(IEnumerable<(string Date, JsonObject Voucher, JsonObject Line)> lines) =>
        lines.Sum(l => Num(Field(l.Line, "drAmount")) - Num(Field(l.Line, "crAmount")));

    /// <summary>
    /// One row per sub ledger chosen (those without opening or movement left out unless all are asked for): its code,
    /// main ledger and name, the opening (Dr - Cr before fromDate when isOpening), the range's Dr and Cr and the closing.
    /// </summary>
    private JsonArray LedgerRows(Dictionary<string, string> q, Func<JsonObject, bool> chosen, bool all = false)
    {
        var (from, to) = (q.GetValueOrDefault("fromDate") ?? "", q.GetValueOrDefault("toDate") ?? "");
        var withOpening = string.Equals(q.GetValueOrDefault("isOpening"), "true", StringComparison.OrdinalIgnoreCase);
        var lines = VoucherLines(q.GetValueOrDefault("officeId"));
        var rows = new JsonArray();
        foreach (var ledger in store.Of(SubLedgers).Where(chosen))
        {
            var id = Store.Text(Field(ledger, "id"));
            var mine = lines.Where(l => Store.Text(Field(l.Line, "accountId")) == id).ToList();
            var opening = withOpening ? Balance(mine.Where(l => string.CompareOrdinal(l.Date, from) < 0)) : 0;
            var within = mine.Where(l => Within(l.Date, from, to)).ToList();
            var (dr, cr) = (within.Sum(l => Num(Field(l.Line, "drAmount"))), within.Sum(l => Num(Field(l.Line, "crAmount"))));
            if (!all && opening == 0 && within.Count == 0) continue;
            var main = store.Of(MainLedgers).FirstOrDefault(m => Store.Text(Field(m, "id")) == Store.Text(Field(ledger, "mainLedgerId")));
            rows.Add(new JsonObject
            {
                ["id"] = Field(ledger, "id")?.DeepClone(), ["accountId"] = Field(ledger, "id")?.DeepClone(), ["code"] = Store.Text(Field(ledger, "code")),
                ["mainLedger"] = Store.Text(Field(main ?? [], "mainLedger")), ["subLedger"] = Store.Text(Field(ledger, "subLedger")),
                ["opening"] = opening, ["drAmount"] = dr, ["crAmount"] = cr, ["closing"] = opening + dr - cr,
            });
        }
        return rows;
    }

    /// <summary>
    /// A sub ledger's statement: its opening (when isOpening), each line of the range with its voucher, and the
    /// balance last (voucher 0, Dr when the ledger owes, else Cr), which the voucher form shows as the current balance.
    /// </summary>
    private JsonArray SubLedgerStatement(Dictionary<string, string> q)
    {
        var (from, to) = (q.GetValueOrDefault("fromDate") ?? "", q.GetValueOrDefault("toDate") ?? "");
        var mine = VoucherLines(q.GetValueOrDefault("officeId")).Where(l => Store.Text(Field(l.Line, "accountId")) == q.GetValueOrDefault("accountId")).ToList();
        JsonObject Total(string heading, decimal balance) => new()
        {
            ["masterId"] = 0, ["heading"] = heading, ["particulars"] = heading,
            ["drAmount"] = Math.Max(balance, 0), ["crAmount"] = Math.Max(-balance, 0), ["saveDate"] = heading == "Opening Balance" ? from : to,
        };
        var rows = new JsonArray();
        var opening = string.Equals(q.GetValueOrDefault("isOpening"), "true", StringComparison.OrdinalIgnoreCase) ? Balance(mine.Where(l => string.CompareOrdinal(l.Date, from) < 0)) : 0;
        if (opening != 0) rows.Add(Total("Opening Balance", opening));
        var within = mine.Where(l => Within(l.Date, from, to)).OrderBy(l => l.Date, StringComparer.Ordinal).ToList();
        foreach (var (date, voucher, line) in within)
            rows.Add(new JsonObject
            {
                ["masterId"] = Field(voucher, "masterId")?.DeepClone(), ["heading"] = Store.Text(Field(voucher, "narration")) ?? Store.Text(Field(line, "particulars")),
                ["particulars"] = Store.Text(Field(line, "particulars")), ["saveDate"] = date,
                ["drAmount"] = Num(Field(line, "drAmount")), ["crAmount"] = Num(Field(line, "crAmount")),
            });
        rows.Add(Total("Closing Balance", opening + Balance(within)));
        return rows;
    }

    /// <summary>The sub ledgers of the cash and bank main ledger (the one named for cash); cash are those named so.</summary>
    private List<JsonObject> CashAndBank(bool cashOnly)
    {
        var main = store.Of(MainLedgers).Where(m => Store.Text(Field(m, "mainLedger"))?.StartsWith("Cash", StringComparison.OrdinalIgnoreCase) == true).Select(m => Store.Text(Field(m, "id"))).ToList();
        return [.. store.Of(SubLedgers).Where(s => main.Contains(Store.Text(Field(s, "mainLedgerId")))
            && (!cashOnly || Store.Text(Field(s, "subLedger"))?.StartsWith("Cash", StringComparison.OrdinalIgnoreCase) == true))];
    }

    /// <summary>
    /// A bank saved; a new one is kept as a sub ledger of the cash and bank main ledger (with the next code of its ledgers) under the
    /// next account id above the account tree's and the sub ledgers', which is the bank's account id, so that vouchers post to it.
    /// With the word managehead, a customer or supplier, kept so under the main ledger of its manage head (the tree's account its typeId names).
    /// </summary>
    private JsonNode? KeepBank(Route route, JsonObject bank)
    {
        if (Store.IsBlank(Store.Text(Field(bank, "accountId"))))
        {
            var id = store.Of("accounting/acctree").Select(a => Num(Field(a, "accountId")))
                .Concat(store.Of(SubLedgers).SelectMany(s => new[] { Num(Field(s, "id")), Num(Field(s, "accountId")) })).DefaultIfEmpty(0).Max() + 1;
            var head = Store.Text(Field(store.Of("accounting/acctree").FirstOrDefault(a => Store.Text(Field(a, "accountId")) == Store.Text(Field(bank, "typeId"))) ?? [], "manageHead"));
            var main = store.Of(MainLedgers).FirstOrDefault(m => route.Words.Contains("managehead") ? Store.Text(Field(m, "mainLedger")) == head
                : Store.Text(Field(m, "mainLedger"))?.StartsWith("Cash", StringComparison.OrdinalIgnoreCase) == true) ?? [];
            var code = store.Of(SubLedgers).Where(s => Store.Text(Field(s, "mainLedgerId")) == Store.Text(Field(main, "id"))).Select(s => Num(Field(s, "code"))).DefaultIfEmpty(Num(Field(main, "code")) * 100).Max() + 1;
            store.Put(SubLedgers, new JsonObject
            {
                ["id"] = id, ["mainLedgerId"] = Field(main, "id")?.DeepClone(), ["accountId"] = id, ["code"] = $"{code}", ["subLedger"] = Store.Text(Field(bank, "bankName")) ?? Store.Text(Field(bank, "name")),
            });
            bank[Store.Key(bank, "accountId") ?? "accountId"] = id;
        }
        return Save(route, bank, []);
    }

    /// <summary>The accounts a fee is received into: the cash and bank ledgers with their balances.</summary>
    private JsonArray FeeAccounts(Dictionary<string, string> q)
    {
        var lines = VoucherLines(q.GetValueOrDefault("officeId"));
        return new JsonArray([.. CashAndBank(false).Select(s => new JsonObject
        {
            ["id"] = Field(s, "id")?.DeepClone(), ["accountId"] = Field(s, "id")?.DeepClone(), ["name"] = Store.Text(Field(s, "subLedger")),
            ["balance"] = Balance(lines.Where(l => Store.Text(Field(l.Line, "accountId")) == Store.Text(Field(s, "id")))),
        })]);
    }

    /// <summary>
    /// A day's cash of a user (all users for 0): the cash before the day (OpeningCashClosing), the day's voucher lines
    /// on cash ledgers (Voucher; InvoiceAndReceipt, those of the vouchers fee payments post: fees received in cash), for all
    /// users each user's cash still to be closed (CashClosing, until a closing of the day is kept), and the total (Total).
    /// </summary>
    private JsonArray CashOfDay(Dictionary<string, string> q)
    {
        var (day, user) = (q.GetValueOrDefault("saveDate") ?? "", q.GetValueOrDefault("userId"));
        var cash = CashAndBank(true).Select(s => Store.Text(Field(s, "id"))).ToHashSet();
        var lines = VoucherLines(q.GetValueOrDefault("officeId")).Where(l => cash.Contains(Store.Text(Field(l.Line, "accountId")))).ToList();
        JsonObject Row(int type, string reference, string? ledger, decimal dr, decimal cr, string? by) => new()
        {
            ["cashClosingReferenceType"] = type, ["reference"] = reference, ["ledger"] = ledger, ["drAmount"] = dr, ["crAmount"] = cr, ["userId"] = by,
        };
        var opening = Balance(lines.Where(l => string.CompareOrdinal(l.Date, day) < 0));
        var rows = new List<JsonObject> { Row(5, "Opening Cash", null, Math.Max(opening, 0), Math.Max(-opening, 0), null) };
        foreach (var (_, voucher, line) in lines.Where(l => l.Date == day))
            rows.Add(Field(voucher, "paymentId") is { } payment
                ? Row(2, $"P-{Store.Text(payment)}", StudentName(Store.Text(Field(voucher, "studentId"))), Num(Field(line, "drAmount")), Num(Field(line, "crAmount")), Store.Text(Field(voucher, "cUserId")))
                : Row(1, $"V-{Store.Text(Field(voucher, "vno")) ?? Store.Text(Field(voucher, "masterId"))}", Store.Text(Field(line, "subLedger")) ?? Store.Text(Field(voucher, "narration")),
                    Num(Field(line, "drAmount")), Num(Field(line, "crAmount")), Store.Text(Field(voucher, "cUserId"))));
        rows = [.. rows.Where(r => Store.IsBlank(user) || r["cashClosingReferenceType"]!.GetValue<int>() == 5 || Store.Text(r["userId"]) == user)];
        var closed = store.Of("accounting/vouchers/usertransactions").Any(c => Store.Text(Field(c, "saveDate")) == day);
        if (Store.IsBlank(user) && !closed)
            foreach (var group in rows.Where(r => r["cashClosingReferenceType"]!.GetValue<int>() is 1 or 2).GroupBy(r => Store.Text(r["userId"])).ToList())
                rows.Add(Row(4, "Cash Closing", StaffName(group.Key), group.Sum(r => r["drAmount"]!.GetValue<decimal>()), group.Sum(r => r["crAmount"]!.GetValue<decimal>()), group.Key));
        var day_ = rows.Where(r => r["cashClosingReferenceType"]!.GetValue<int>() is 1 or 2).ToList();
        var total = opening + day_.Sum(r => r["drAmount"]!.GetValue<decimal>() - r["crAmount"]!.GetValue<decimal>());
        rows.Add(Row(6, "Total", null, Math.Max(total, 0), Math.Max(-total, 0), null));
        return new JsonArray([.. rows]);
    }

    private string? StaffName(string? staffId) => store.Of("allevikhrm/employeeinfo/employeeinfo").FirstOrDefault(s => Store.Text(Field(s, "staffId")) == staffId) is { } staff
        ? $"{Store.Text(Field(staff, "firstName"))} {Store.Text(Field(staff, "lastName"))}" : null;

    /// <summary>A fiscal year saved; one sent without its A.D. years takes the years its B.S. years fall in (2083/2084: 2026/2027).</summary>
    private JsonNode? KeepFiscalYear(Route route, JsonObject year)
    {
        if (Store.IsBlank(Store.Text(Field(year, "fAdYear"))) && int.TryParse(Store.Text(Field(year, "fBsYear"))?.Split('/')[0], out var first) && first is >= 2000 and < 2100)
            year[Store.Key(year, "fAdYear") ?? "fAdYear"] = $"{NepDate.NepaliDate.GetFiscalYearStartDate(first).EnglishDate.Year}/{NepDate.NepaliDate.GetFiscalYearEndDate(first).EnglishDate.Year}";
        return Save(route, year, []);
    }

    /// <summary>The months of a fiscal year (Shrawan of its first year to Asar of the next) as "yyyy/MM/".</summary>
    private List<string> FiscalMonths(string? fiscalYearId)
    {
        var first = int.TryParse(Store.Text(Field(store.Of("general/fiscalyears").FirstOrDefault(f => Store.Text(Field(f, "fYearId")) == fiscalYearId) ?? [], "fBsYear"))?[..4], out var y) ? y : NepDate.NepaliDate.Now.Year;
        return [.. Enumerable.Range(0, 12).Select(i => $"{first + (i + 3) / 12}/{(i + 3) % 12 + 1:00}/")];
    }

    /// <summary>For each month of the fiscal year, the cash and bank balances at its end.</summary>
    private JsonArray CashAndBankByMonth(Dictionary<string, string> q)
    {
        var lines = VoucherLines(q.GetValueOrDefault("officeId"));
        var cash = CashAndBank(true).Select(s => Store.Text(Field(s, "id"))).ToHashSet();
        var bank = CashAndBank(false).Select(s => Store.Text(Field(s, "id"))).Where(id => !cash.Contains(id)).ToHashSet();
        decimal Upto(string month, HashSet<string?> ids) => Balance(lines.Where(l => ids.Contains(Store.Text(Field(l.Line, "accountId"))) && string.CompareOrdinal(l.Date, month + "32") <= 0));
        return new JsonArray([.. FiscalMonths(q.GetValueOrDefault("fiscalYearId")).Select(m => new JsonObject
        {
            ["month"] = MonthNames[int.Parse(m[5..7]) - 1], ["cash"] = Upto(m, cash), ["bank"] = Upto(m, bank),
        })]);
    }

    /// <summary>For each month of the fiscal year, its income and expenses, and the assets and liabilities at its end.</summary>
    private JsonArray ProfitLossAndBalanceByMonth(Dictionary<string, string> q)
    {
        var lines = VoucherLines(q.GetValueOrDefault("officeId"));
        string? Code(JsonObject line) => Store.Text(Field(store.Of(SubLedgers).FirstOrDefault(s => Store.Text(Field(s, "id")) == Store.Text(Field(line, "accountId"))) ?? [], "code"));
        decimal Of(char kind, Func<string, bool> when) => Balance(lines.Where(l => Code(l.Line) is [var c, ..] && c == kind && when(l.Date)));
        return new JsonArray([.. FiscalMonths(q.GetValueOrDefault("fiscalYearId")).Select(m => new JsonObject
        {
            ["month"] = MonthNames[int.Parse(m[5..7]) - 1],
            ["income"] = -Of('3', d => d.StartsWith(m)), ["expenses"] = Of('4', d => d.StartsWith(m)),
            ["assets"] = Of('1', d => string.CompareOrdinal(d, m + "32") <= 0), ["liabilities"] = -Of('2', d => string.CompareOrdinal(d, m + "32") <= 0),
        })]);
    }
}
