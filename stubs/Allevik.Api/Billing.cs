using System.Text;
using System.Text.Json.Nodes;

namespace Allevik.Api;

/// <summary>
/// Students' fees as the real server composes them: the class's fee rates and heads give a student's bill settings,
/// the months of the level not yet billed are offered, a bulk invoice bills the class's students, and the reports
/// read the invoices and payments kept for them.
/// </summary>
public partial class Api
{
    private const string Invoices = "scomsbilling/invoice", Payments = "scomsbilling/paymentprocessing", FeeRates = "scomsbilling/rate/classrate",
        FeeHeads = "scomsbilling/incometypes", BillSetups = "scomsbilling/setup", Deposits = "scomsbilling/studentdeposit", BilledMonthResets = "scomsbilling/individualinvoice";

    /// <summary>What a payment settles: the tender (what was handed over less the change), else its accounts' amounts.</summary>
    private static decimal Paid(JsonObject payment) => Num(Field(payment, "tenderAmount")) is > 0 and var tender ? tender
        : (Field(payment, "paymentAccounts") as JsonArray ?? []).OfType<JsonObject>().Sum(a => Num(Field(a, "amount")));

    /// <summary>
    /// A fee payment kept as a save keeps it, with the receipt voucher the real server posts for it, kept as the voucher form's are (numbered
    /// per type and fiscal year, the fiscal year of its day, made by the one who took it) and system generated, its id kept on the payment:
    /// of what it settles, Dr the ledgers it was received into (each account's amount in turn), Cr the income ledgers of the fee heads
    /// (their accounts in the tree) of the student's invoice lines it settles, in the order billed after what her earlier payments
    /// settled, and of what it pays beyond them the first fee head's. It answers the receipt (depositData, which the app shows in its previewer):
    /// its number, day, student, class, the fee heads it settles (and its advance), its discount, amount and accounts.
    /// </summary>
    private JsonNode? KeepFeePayment(Route route, JsonObject body, Dictionary<string, string> q)
    {
        var answer = (JsonObject)Save(route, body, q)!;
        var payment = store.Of(Payments).First(p => Store.Text(p[store.IdName(p, Payments)]) == Store.Text(answer[store.IdName(answer, Payments)]));
        var (student, paid) = (Store.Text(Field(payment, "studentId")), Paid(payment));
        decimal Discount(JsonObject p) => (Field(p, "paymentAccounts") as JsonArray ?? []).OfType<JsonObject>().Sum(a => Num(Field(a, "discountAmount")));
        var settled = store.Of(Payments).TakeWhile(p => p != payment).Where(p => Store.Text(Field(p, "studentId")) == student).Sum(p => Paid(p) + Discount(p));
        JsonObject LedgerOf(string? id) => store.Of(SubLedgers).FirstOrDefault(s => Store.Text(Field(s, "id")) == id) ?? CashAndBank(true).FirstOrDefault() ?? [];
        JsonObject HeadLedger(string? head) => store.Of(FeeHeads).FirstOrDefault(h => Store.Text(Field(h, "incomeTypeId")) == head) is { } fee
            ? store.Of(SubLedgers).FirstOrDefault(s => Store.Text(Field(s, "accountId")) == Store.Text(Field(fee, "accountId"))) ?? new JsonObject { ["id"] = 0, ["subLedger"] = Store.Text(Field(fee, "accountName")) } : [];
        var (debits, credits, left, heads) = (new List<(JsonObject Ledger, decimal Amount)>(), new List<(JsonObject Ledger, decimal Amount)>(), paid, new List<string>());
        foreach (var account in (Field(payment, "paymentAccounts") as JsonArray ?? []).OfType<JsonObject>().Where(a => left > 0))
        {
            debits.Add((LedgerOf(Store.Text(Field(account, "accountId"))), Math.Min(Num(Field(account, "amount")), left)));
            left -= debits[^1].Amount;
        }
        if (left > 0) debits.Add((debits.FirstOrDefault().Ledger ?? LedgerOf(null), left));
        left = paid;
        foreach (var line in store.Of(Invoices).Where(i => Store.Text(Field(i, "studentId")) == student).SelectMany(i => (Field(i, "invoiceDetails") as JsonArray ?? []).OfType<JsonObject>()))
        {
            var net = Num(Field(line, "amount")) - Num(Field(line, "discount"));
            var part = Math.Min(Math.Max(net - settled, 0), left);
            (settled, left) = (Math.Max(settled - net, 0), left - part);
            if (part > 0) credits.Add((HeadLedger(Store.Text(Field(line, "id"))), part));
            if (part > 0) heads.Add($"{Named(FeeHeads, "incomeTypeId", Store.Text(Field(line, "id")), "name")} {Named("general/months", "monthID", Store.Text(Field(line, "monthId")), "monthName")}: {part:0.00}");
        }
        if (left > 0) credits.Add((HeadLedger(Store.Text(Field(store.Of(FeeHeads).FirstOrDefault() ?? [], "incomeTypeId"))), left));
        if (left > 0) heads.Add($"Advance: {left:0.00}");
        var day = Store.Text(Field(payment, "dateTime")) is { Length: > 0 } date ? date : Store.Text(Field(payment, "saveDate")) ?? "";
        var row = StudentOf(student) is { } held ? StudentRow(held) : [];
        answer["depositData"] = TextPdf([$"Fee Receipt No. P-{Store.Text(answer[store.IdName(answer, Payments)])}", $"Date: {day}", $"Student: {StudentName(student)}",
            $"Class: {Store.Text(row["className"])} {Store.Text(row["sectionName"])}", "", .. heads, "", $"Discount: {Discount(payment):0.00}", $"Amount: {paid:0.00}",
            $"Account: {string.Join(", ", debits.Select(d => Store.Text(Field(d.Ledger, "subLedger"))).Distinct())}"]);
        if (paid <= 0) return answer;
        var narration = Store.Text(Field(payment, "remarks")) is { Length: > 0 } remarks ? remarks : $"Fee received from {StudentName(student)}";
        JsonObject Line(JsonObject ledger, decimal drAmount, decimal crAmount) => VoucherLine(ledger, narration, Field(payment, "officeId"), drAmount, crAmount);
        var voucher = new JsonObject
        {
            // VoucherTypes: Receipt 4.
            ["masterId"] = 0, ["vno"] = 0, ["vType"] = 4, ["officeId"] = Field(payment, "officeId")?.DeepClone(), ["saveDate"] = day, ["cUserId"] = Field(payment, "userId")?.DeepClone(),
            ["fYearId"] = FiscalYearOf(day), ["amount"] = paid, ["narration"] = narration, ["isSystemGenerated"] = true, ["paymentId"] = payment[store.IdName(payment, Payments)]?.DeepClone(), ["studentId"] = Field(payment, "studentId")?.DeepClone(),
            ["ledgers"] = new JsonArray([.. debits.GroupBy(d => Store.Text(Field(d.Ledger, "subLedger"))).Select(g => Line(g.First().Ledger, g.Sum(d => d.Amount), 0)),
                .. credits.GroupBy(c => Store.Text(Field(c.Ledger, "subLedger"))).Select(g => Line(g.First().Ledger, 0, g.Sum(c => c.Amount)))]),
        };
        payment[Store.Key(payment, "voucherId") ?? "voucherId"] = PostVoucher(voucher).DeepClone();
        return answer;
    }

    private JsonNode? FiscalYearOf(string day) => Field(store.Of("general/fiscalyears").FirstOrDefault(f => FiscalMonths(Store.Text(Field(f, "fYearId"))).Any(day.StartsWith)) ?? [], "fYearId")?.DeepClone();

    /// <summary>
    /// A reversal of a student's invoice or receipt kept as a save keeps it; reversing a receipt (the screen names it a monthly invoice, 19) posts,
    /// on the reversal's day, the voucher that undoes the receipt voucher its payment posted: its lines with debit and credit swapped.
    /// </summary>
    private JsonNode? KeepReversal(Route route, JsonObject body, Dictionary<string, string> q)
    {
        var answer = Save(route, body, q);
        var payment = Store.Text(Field(body, "intimationType")) == "19" ? store.Held(Payments, Store.Text(Field(body, "masterId"))) : null;
        var voucherId = Store.Text(Field(payment ?? [], "voucherId"));
        if (store.Of(Vouchers).FirstOrDefault(v => !Store.IsBlank(voucherId) && Store.Text(Field(v, "masterId")) == voucherId) is not { } receipt) return answer;
        var (undo, day) = ((JsonObject)receipt.DeepClone(), Store.Text(Field(body, "saveDate")) ?? "");
        var narration = Store.Text(Field(body, "remarks")) is { Length: > 0 } remarks ? remarks : $"Reversal of P-{Store.Text(Field(body, "masterId"))}";
        (undo["masterId"], undo["vno"], undo["saveDate"], undo["fYearId"], undo["narration"], undo["cUserId"]) = (0, 0, day, FiscalYearOf(day), narration, Field(body, "userId")?.DeepClone());
        foreach (var line in (Field(undo, "ledgers") as JsonArray ?? []).OfType<JsonObject>())
            (line["drAmount"], line["crAmount"], line["particulars"]) = (line["crAmount"]?.DeepClone(), line["drAmount"]?.DeepClone(), narration);
        PostVoucher(undo);
        return answer;
    }

    /// <summary>A one-page PDF (A4, Helvetica) of text lines, as a data URL, as the app's own text PDFs are written (wwwroot/js/app.js textPdf).</summary>
    private static string TextPdf(List<string> lines)
    {
        static string Escape(string? text) => new string([.. (text ?? "").Select(c => c is >= ' ' and <= '~' ? c : '?')]).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
        var body = $"BT /F1 11 Tf 16 TL 40 800 Td {string.Join(" ", lines.Select(l => $"({Escape(l)}) '"))} ET";
        string[] objects = ["<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [4 0 R] /Count 1 >>", "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents 5 0 R >>", $"<< /Length {body.Length} >>\nstream\n{body}\nendstream"];
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = objects.Select((o, i) => (At: pdf.Length, pdf.Append($"{i + 1} 0 obj\n{o}\nendobj\n"))).Select(o => $"{o.At:D10} 00000 n \n").ToList();
        var xref = pdf.Length;
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n{string.Concat(offsets)}trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF");
        return $"data:application/pdf;base64,{Convert.ToBase64String(Encoding.ASCII.GetBytes(pdf.ToString()))}";
    }

    private JsonObject? StudentOf(string? studentId) => store.Of(Students).FirstOrDefault(s => Store.Text(Field(s, "studentId")) == studentId);

    private string? StudentName(string? studentId) => StudentOf(studentId) is { } s ? $"{Store.Text(Field(s, "firstName"))} {Store.Text(Field(s, "lastName"))}" : null;

    /// <summary>A student's balance: what the ledger of its invoices and payments leaves owed.</summary>
    private decimal Due(string? studentId) =>
        Num(Ledger(new Route("GET", [], $"{Invoices},{Payments}", "ledger", "O", []), new() { ["studentId"] = studentId ?? "" })?["balance"]);

    /// <summary>
    /// A student as the lists read it: its plain values, its name, the names of its class, section, group and shift,
    /// its house, its status (its details' isActive, C for current), its e-mail and mobile number and its parent's names,
    /// numbers, e-mail and address.
    /// </summary>
    private JsonObject StudentRow(JsonObject student)
    {
        var row = new JsonObject();
        foreach (var (field, value) in student)
            if (value is JsonValue) row[field] = value.DeepClone();
        string? Named(string key, string id, string name) => this.Named(key, id, Store.Text(Field(student, id)), name);
        var name = $"{Store.Text(Field(student, "firstName"))} {Store.Text(Field(student, "lastName"))}";
        (row["studentName"], row["name"]) = (name, name);
        row["className"] ??= Named("general/studentclasses", "classId", "className");
        row["sectionName"] ??= Named("general/studentsections", "sectionId", "sectionName");
        var group = Named("general/groups", "groupId", "groupType");
        (row["groupType"], row["groupName"]) = (group, group);
        row["shiftName"] = Named("general/shifts", "shiftId", "shiftName");
        var detail = (Field(student, "studentDetails") as JsonArray ?? []).OfType<JsonObject>().LastOrDefault();
        row[Store.Key(row, "isActive") ?? "isActive"] = Store.Text(Field(student, "isActive")) ?? Store.Text(Field(detail ?? [], "isActive")) ?? "C";
        var parent = store.Of("scomsinfo/parents").FirstOrDefault(p => Store.Text(Field(p, "parentId")) == Store.Text(Field(student, "parentId"))) ?? Field(student, "parent") as JsonObject ?? [];
        (row["fatherFirstName"], row["fatherLastName"], row["fatherMobileNo"]) = (Store.Text(Field(parent, "pFirstName")), Store.Text(Field(parent, "pLastName")), Store.Text(Field(parent, "mobileNo")));
        (row["motherFirstName"], row["motherLastName"], row["motherMobileNo"]) = (Store.Text(Field(parent, "mFirstName")), Store.Text(Field(parent, "mLastName")), Store.Text(Field(parent, "mMobileNo")));
        var father = $"{Store.Text(Field(parent, "pFirstName"))} {Store.Text(Field(parent, "pLastName"))}".Trim();
        var mobile = Store.Text(Field(parent, "mobileNo"));
        (row["fatherName"], row["parentName"], row["parentPhoneNo"], row["primaryContactNum"]) = (father, father, mobile, mobile);
        row["houseName"] ??= Store.Text(Field(store.Of("general/houses").FirstOrDefault(h => Store.Text(Field(h, "id")) == Store.Text(Field(student, "houseId"))) ?? [], "houseName"));
        (row["studentEmail"], row["studentMobileNo"], row["parentEmail"]) = (Store.Text(Field(student, "email")), Store.Text(Field(student, "phoneNo")), Store.Text(Field(parent, "email")));
        row["address"] ??= Store.Text(Field(parent, "fullAddress"));
        return row;
    }

    /// <summary>The students the values name (their year, office, class, section, group, shift: the fields a student holds).</summary>
    private List<JsonObject> StudentsOf(Dictionary<string, string> q, params string[] fields) =>
        store.Filter(store.Of(Students), Students, fields.Where(q.ContainsKey).ToDictionary(f => f, f => q[f]), out _);

    private static readonly string[] PeriodNames = ["None", "Monthly", "Annual", "Annually"];

    /// <summary>
    /// The bill settings of a class (or of one student in it): a row per fee rate of the class, named by its fee head
    /// and period, applicable unless the student's kept setting of that head says otherwise or it is an annual head
    /// already billed to the student in the year; then the student's kept
    /// settings of heads the class has no rate for.
    /// </summary>
    private JsonArray BillSettings(Dictionary<string, string> q)
    {
        var student = q.GetValueOrDefault("studentId");
        var kept = Store.IsBlank(student) ? [] : store.Filter(store.Of(BillSetups), BillSetups, new Dictionary<string, string> { ["studentId"] = student! }, out _).Where(k => Field(k, "incomeTypeId") is not null).ToList();
        // The heads (the details' ids) billed to the student in the year: an annual head billed once is not applicable again that year.
        var billed = Store.IsBlank(student) ? [] : store.Of(Invoices).Where(i => Store.Text(Field(i, "studentId")) == student && (!q.ContainsKey("yearId") || Store.Text(Field(i, "yearId")) == q["yearId"]))
            .SelectMany(i => (Field(i, "invoiceDetails") as JsonArray ?? []).OfType<JsonObject>()).Select(d => Store.Text(Field(d, "id"))).ToHashSet();
        var rates = store.Filter(store.Of(FeeRates), FeeRates, new[] { "classId", "groupId", "shiftId", "officeId" }.Where(q.ContainsKey).ToDictionary(f => f, f => q[f]), out _);
        var rows = new JsonArray();
        foreach (var rate in rates)
        {
            var head = store.Of(FeeHeads).FirstOrDefault(h => Store.Text(Field(h, "incomeTypeId")) == Store.Text(Field(rate, "incomeTypeId"))) ?? [];
            var period = (int)Num(Field(head, "period"));
            var row = new JsonObject
            {
                ["id"] = 0, ["studentId"] = int.TryParse(student, out var s) ? s : 0, ["incomeTypeId"] = Field(rate, "incomeTypeId")?.DeepClone(),
                ["ayearId"] = Field(rate, "ayearId")?.DeepClone(), ["officeId"] = Field(rate, "officeId")?.DeepClone(),
                ["accountName"] = Store.Text(Field(head, "name")) ?? Store.Text(Field(rate, "heading")), ["period"] = PeriodNames[period is >= 0 and < 4 ? period : 0],
                ["rate"] = Num(Field(rate, "rate")), ["applicable"] = true, ["discount"] = 0, ["discountPercent"] = 0,
            };
            foreach (var (name, value) in kept.LastOrDefault(k => Store.Text(Field(k, "incomeTypeId")) == Store.Text(row["incomeTypeId"])) ?? [])
                if (value is JsonValue && !Store.IsBlank(Store.Text(value)) || name.Equals("applicable", StringComparison.OrdinalIgnoreCase)) row[Store.Key(row, name) ?? name] = value?.DeepClone();
            if (period is 2 or 3 && billed.Contains(Store.Text(row["incomeTypeId"]))) row["applicable"] = false;
            rows.Add(row);
        }
        foreach (var k in kept.Where(k => !rates.Any(r => Store.Text(Field(r, "incomeTypeId")) == Store.Text(Field(k, "incomeTypeId")))))
            rows.Add(k.DeepClone());
        return rows;
    }

    /// <summary>
    /// The months billed to the students named: those of their invoices' details (where their class's billed month was reset,
    /// the latest reset's month and those before it, and of their invoices those kept after it) and, where a last billed month
    /// was set for them (maxMonth), those up to it.
    /// </summary>
    private HashSet<string?> BilledMonths(Func<JsonObject, bool> whose)
    {
        var reset = store.Of(BilledMonthResets).LastOrDefault(whose) ?? [];
        var last = Math.Max(store.Of(BillSetups).Where(whose).Select(k => Num(Field(k, "maxMonth"))).DefaultIfEmpty(0).Max(), Num(Field(reset, "monthId")));
        return [.. store.Of(Invoices).Where(i => whose(i) && Num(i[store.IdName(i, Invoices)]) > Num(Field(reset, "lastInvoiceId")))
                .SelectMany(i => (Field(i, "invoiceDetails") as JsonArray ?? []).OfType<JsonObject>()).Select(d => Store.Text(Field(d, "monthId"))),
            .. Enumerable.Range(1, (int)last).Select(m => $"{m}")];
    }

    /// <summary>Whether a kept row is the student's: one of hers, or one of no student (a class's billed month reset) of her class, group and shift.</summary>
    private Func<JsonObject, bool> OfStudent(string? studentId)
    {
        var student = StudentOf(studentId) ?? [];
        return r => Field(r, "studentId") is { } id ? Store.Text(id) == studentId
            : new[] { "classId", "groupId", "shiftId" }.All(f => Store.Text(Field(r, f)) == Store.Text(Field(student, f)));
    }

    /// <summary>
    /// A class's billed month reset (of its group and shift) kept as a new reset, marked with the last invoice kept before it: the
    /// class's last billed month is the month it names, and of the class's invoices only those kept after it bill months again.
    /// </summary>
    private JsonNode? ResetBilledMonth(Route route, JsonObject reset)
    {
        reset[store.IdName(reset, BilledMonthResets)] = 0;
        reset["lastInvoiceId"] = store.Of(Invoices).Select(i => Num(i[store.IdName(i, Invoices)])).DefaultIfEmpty(0).Max();
        return Save(route, reset, []);
    }

    /// <summary>The months of the level not yet billed (to the student, or to the class's students), in their order, each with the year's name.</summary>
    private JsonArray UpcomingMonths(Dictionary<string, string> q)
    {
        var student = q.GetValueOrDefault("studentId");
        var billed = !Store.IsBlank(student) ? BilledMonths(OfStudent(student))
            : BilledMonths(i => Store.Text(Field(i, "classId")) == q.GetValueOrDefault("classId"));
        var year = Store.Text(Field(store.Of("general/years").FirstOrDefault(y => Store.Text(Field(y, "ayearId")) == q.GetValueOrDefault("yearId")) ?? store.Of("general/years").LastOrDefault() ?? [], "sYear"));
        var months = store.Filter(store.Of("general/months"), "general/months", new Dictionary<string, string> { ["levelId"] = q.GetValueOrDefault("levelId") ?? "" }, out _)
            .Where(m => !billed.Contains(Store.Text(Field(m, "monthID")))).OrderBy(m => Num(Field(m, "monthID")));
        return new JsonArray([.. months.Select(m => new JsonObject
        {
            ["monthId"] = Field(m, "monthID")?.DeepClone(), ["monthName"] = Store.Text(Field(m, "monthName")), ["name"] = Store.Text(Field(m, "monthName")), ["year"] = year,
        })]);
    }

    /// <summary>
    /// A bulk invoice: an invoice for each student of the class (of its year, group and shift), holding the request's
    /// details of the fee heads applicable to the student by her bill settings (an annual head billed to her in the year is
    /// not), each named by its head and month, with her discount of the head where she has one; the invoices carry the
    /// request's number, time and status, by which the requests are listed.
    /// </summary>
    private JsonNode BulkInvoice(JsonObject request)
    {
        var values = request.Where(p => p.Value is JsonValue).ToDictionary(p => p.Key, p => Store.Text(p.Value) ?? "", StringComparer.OrdinalIgnoreCase);
        var students = StudentsOf(values, "classId", "yearId", "groupId", "shiftId", "officeId");
        var requestId = store.Of(Invoices).Select(i => (int)Num(Field(i, "requestId"))).DefaultIfEmpty(0).Max() + 1;
        foreach (var student in students)
        {
            var id = Store.Text(Field(student, "studentId"));
            var settings = BillSettings(new(values, StringComparer.OrdinalIgnoreCase) { ["studentId"] = id ?? "" }).OfType<JsonObject>().ToList();
            JsonObject? Setting(JsonObject d) => settings.LastOrDefault(r => Store.Text(Field(r, "incomeTypeId")) == Store.Text(Field(d, "id")));
            var invoice = (JsonObject)request.DeepClone();
            var details = (Field(request, "invoiceDetails") as JsonArray ?? []).OfType<JsonObject>().Where(d => Store.Text(Field(Setting(d) ?? [], "applicable")) != "false").Select(d =>
            {
                var detail = (JsonObject)d.DeepClone();
                if (Num(Field(Setting(d) ?? [], "discount")) > 0) detail[Store.Key(detail, "discount") ?? "discount"] = Num(Field(Setting(d)!, "discount"));
                var head = store.Of(FeeHeads).FirstOrDefault(h => Store.Text(Field(h, "incomeTypeId")) == Store.Text(Field(d, "id"))) ?? [];
                (detail["title"], detail["accountHead"], detail["incomeTypeId"]) = (Store.Text(Field(head, "name")), Store.Text(Field(head, "name")), Field(d, "id")?.DeepClone());
                detail["monthName"] = Named("general/months", "monthID", Store.Text(Field(d, "monthId")), "monthName");
                return (JsonNode)detail;
            }).ToList();
            invoice[Store.Key(invoice, "invoiceDetails") ?? "invoiceDetails"] = new JsonArray([.. details]);
            invoice[Store.Key(invoice, "studentId") ?? "studentId"] = Field(student, "studentId")?.DeepClone();
            invoice[Store.Key(invoice, "sectionId") ?? "sectionId"] = Field(student, "sectionId")?.DeepClone();
            (invoice["requestId"], invoice["requestedDateTime"], invoice["saveDate"]) = (requestId, DateTime.Now.ToString("s"), NepDate.NepaliDate.Now.ToString());
            (invoice["invoiceStatus"], invoice["rate"]) = (3, $"{details.Sum(d => Num(Field((JsonObject)d, "amount")) - Num(Field((JsonObject)d, "discount")))}");
            // The request's details list the student as the bulk invoice screen reads it (the roll number as text).
            (invoice["firstName"], invoice["lastName"], invoice["className"], invoice["rollNo"]) =
                (Store.Text(Field(student, "firstName")), Store.Text(Field(student, "lastName")), Store.Text(Field(student, "className")), Store.Text(Field(student, "rollNo")));
            invoice.Remove(Store.Key(invoice, "masterId") ?? "");
            var kept = store.Put(Invoices, invoice);
            kept["masterId"] = kept[store.IdName(kept, Invoices)]?.DeepClone();
        }
        return Result(students.Count > 0, students.Count > 0 ? $"{students.Count} invoices generated" : "No student in this class");
    }

    /// <summary>The bulk invoice requests of the office: the invoices grouped by their request, each complete, with its month, year, group and shift.</summary>
    private JsonArray BulkInvoiceRequests(Dictionary<string, string> q) =>
        new([.. store.Filter(store.Of(Invoices), Invoices, new Dictionary<string, string> { ["officeId"] = q.GetValueOrDefault("officeId") ?? "" }, out _)
            .Where(i => Num(Field(i, "requestId")) > 0).GroupBy(i => Store.Text(Field(i, "requestId"))).Select(g => new JsonObject
            {
                ["requestId"] = Field(g.First(), "requestId")?.DeepClone(), ["requestedDateTime"] = Store.Text(Field(g.First(), "requestedDateTime")),
                ["classId"] = Field(g.First(), "classId")?.DeepClone(), ["shiftId"] = Field(g.First(), "shiftId")?.DeepClone(),
                ["className"] = Store.Text(Field(store.Of("general/studentclasses").FirstOrDefault(c => Store.Text(Field(c, "classId")) == Store.Text(Field(g.First(), "classId"))) ?? [], "className")),
                ["applicable"] = Store.Text(Field(g.First(), "monthName")), ["status"] = 3, ["invoiceStatus"] = 3, ["completionPercentage"] = 100,
                ["month"] = Store.Text(Field(g.First(), "monthName")),
                ["year"] = Store.Text(Field(store.Of("general/years").FirstOrDefault(y => Store.Text(Field(y, "ayearId")) == Store.Text(Field(g.First(), "yearId"))) ?? [], "sYear")),
                ["group"] = Store.Text(Field(store.Of("general/groups").FirstOrDefault(r => Store.Text(Field(r, "groupId")) == Store.Text(Field(g.First(), "groupId"))) ?? [], "groupType")),
                ["shift"] = Store.Text(Field(store.Of("general/shifts").FirstOrDefault(r => Store.Text(Field(r, "shiftId")) == Store.Text(Field(g.First(), "shiftId"))) ?? [], "shiftName")),
            })]);

    /// <summary>Each student of the class (and section) with her name, roll number, status (C current, D dropped) and the last month billed to her this year.</summary>
    private JsonArray LastBilledMonths(Dictionary<string, string> q) =>
        new([.. StudentsOf(q, "yearId", "classId", "sectionId").Select(s =>
        {
            var id = Store.Text(Field(s, "studentId"));
            var billed = BilledMonths(OfStudent(id));
            var last = store.Of("general/months").Where(m => billed.Contains(Store.Text(Field(m, "monthID"))))
                .OrderBy(m => Num(Field(m, "monthID"))).LastOrDefault();
            return (JsonNode)new JsonObject
            {
                ["studentId"] = Field(s, "studentId")?.DeepClone(), ["classId"] = Field(s, "classId")?.DeepClone(), ["sectionID"] = Field(s, "sectionId")?.DeepClone(),
                ["levelId"] = Field(s, "levelId")?.DeepClone(), ["heading"] = StudentName(id), ["status"] = Store.Text(Field(StudentRow(s), "isActive")),
                ["studentName"] = StudentName(id), ["rollNo"] = Store.Text(Field(s, "rollNo")),
                ["monthID"] = Field(last ?? [], "monthID")?.DeepClone() ?? 0, ["monthName"] = Store.Text(Field(last ?? [], "monthName")),
            };
        })]);

    /// <summary>
    /// Each class of the level with each group and shift of its invoices of months or its billed month resets, and the last month
    /// billed to them (of the months they billed).
    /// </summary>
    private JsonArray ClassesBilledMonths(Dictionary<string, string> q)
    {
        var level = q.GetValueOrDefault("levelId") ?? "";
        var classes = store.Filter(store.Of("general/studentclasses"), "general/studentclasses", new Dictionary<string, string> { ["levelId"] = level }, out _);
        string? Named(string key, string id, JsonObject of, string name) => this.Named(key, id, Store.Text(Field(of, id)), name);
        (string?, string?, string?) Of(JsonObject i) => (Store.Text(Field(i, "classId")), Store.Text(Field(i, "groupId")), Store.Text(Field(i, "shiftId")));
        return new([.. store.Of(Invoices).Where(i => (Field(i, "invoiceDetails") as JsonArray ?? []).OfType<JsonObject>().Any(d => Num(Field(d, "monthId")) > 0)).Concat(store.Of(BilledMonthResets))
            .Where(i => classes.Any(c => Store.Text(Field(c, "classId")) == Store.Text(Field(i, "classId")))).GroupBy(Of).Select((g, n) =>
            {
                var month = BilledMonths(i => Of(i) == g.Key).Select(m => decimal.TryParse(m, out var id) ? id : 0).DefaultIfEmpty(0).Max();
                var months = store.Of("general/months").Where(m => Num(Field(m, "monthID")) == month).ToList();
                return (JsonNode)new JsonObject
                {
                    ["id"] = n + 1, ["classId"] = (int)Num(Field(g.First(), "classId")), ["groupId"] = (int)Num(Field(g.First(), "groupId")), ["shiftId"] = (int)Num(Field(g.First(), "shiftId")),
                    ["className"] = Named("general/studentclasses", "classId", g.First(), "className"), ["groupType"] = Named("general/groups", "groupId", g.First(), "groupType"),
                    ["shiftName"] = Named("general/shifts", "shiftId", g.First(), "shiftName"),
                    ["monthName"] = Store.Text(Field(months.FirstOrDefault(m => Store.Text(Field(m, "levelID")) == level) ?? months.FirstOrDefault() ?? [], "monthName")),
                };
            })]);
    }

    /// <summary>The fee heads of the class's rates and its students (of the section), each with its kept settings per head.</summary>
    private JsonObject BulkBillSettings(Dictionary<string, string> q)
    {
        var heads = BillSettings(q).OfType<JsonObject>().Select(r => new JsonObject { ["incomeTypeId"] = r["incomeTypeId"]?.DeepClone(), ["accountName"] = r["accountName"]?.DeepClone() }).ToList();
        var students = StudentsOf(q, "yearId", "classId", "sectionId", "groupId", "shiftId").Select(s =>
        {
            var row = StudentRow(s);
            var id = Store.Text(Field(s, "studentId"));
            row["feeSettings"] = new JsonArray([.. heads.Select(h => store.Of(BillSetups).LastOrDefault(k => Store.Text(Field(k, "studentId")) == id && Store.Text(Field(k, "incomeTypeId")) == Store.Text(h["incomeTypeId"]))?.DeepClone()
                ?? new JsonObject { ["id"] = 0, ["incomeTypeId"] = h["incomeTypeId"]?.DeepClone(), ["applicable"] = true, ["studentId"] = Field(s, "studentId")?.DeepClone() })]);
            return (JsonNode)row;
        });
        return new JsonObject { ["accountHeads"] = new JsonArray([.. heads]), ["students"] = new JsonArray([.. students]) };
    }

    /// <summary>
    /// The students' settings of a bulk account selection, kept as a setting per student and head: whether the head is applicable,
    /// the rest of a kept setting of that head (its discount, remarks) kept with it.
    /// </summary>
    private JsonNode KeepBulkBillSettings(JsonObject batch)
    {
        var settings = (Field(batch, "studentBulkAccountSetups") as JsonArray ?? []).OfType<JsonObject>().SelectMany(s => (Field(s, "feeSettings") as JsonArray ?? []).OfType<JsonObject>()
            .Select(f => new JsonObject { ["id"] = 0, ["studentId"] = Field(s, "studentId")?.DeepClone(), ["incomeTypeId"] = Field(f, "incomeTypeId")?.DeepClone(), ["applicable"] = Field(f, "applicable")?.DeepClone() })).ToList();
        foreach (var setting in settings)
        {
            var held = store.Of(BillSetups).LastOrDefault(k => Store.Text(Field(k, "studentId")) == Store.Text(setting["studentId"]) && Store.Text(Field(k, "incomeTypeId")) == Store.Text(setting["incomeTypeId"]));
            if (held is null) store.Put(BillSetups, setting);
            else held[Store.Key(held, "applicable") ?? "applicable"] = setting["applicable"]?.DeepClone();
        }
        return Result(settings.Count > 0, settings.Count > 0 ? "Saved successfully" : "Nothing to save");
    }

    /// <summary>The students (of the year, office, class, section and group) with what they owe and whether they owe it.</summary>
    private JsonArray DuesList(Dictionary<string, string> q) =>
        new([.. StudentsOf(q, "yearId", "officeId", "classId", "sectionId", "groupId").Select(s =>
        {
            var row = StudentRow(s);
            var due = Due(Store.Text(Field(s, "studentId")));
            row["balance"] = due;
            row["status"] = due > 0 ? "Dues" : due < 0 ? "Advance" : store.Of(Invoices).Any(i => Store.Text(Field(i, "studentId")) == Store.Text(Field(s, "studentId"))) ? "Nil" : "UnPaid";
            return (JsonNode)row;
        })]);

    /// <summary>
    /// The day book of a date range: each payment kept in it (CashReceipt: what it settled, its discount, the account
    /// received into) or, for the intimations, each invoice (OtherIntimation: its amount and discount), with who entered it,
    /// its remarks and its student (name, class, section, roll number, status and her balance after it in her ledger).
    /// </summary>
    private JsonArray DayBook(Dictionary<string, string> q, bool intimations)
    {
        var (from, to) = (q.GetValueOrDefault("fromDate") ?? "", q.GetValueOrDefault("toDate") ?? "");
        var key = intimations ? Invoices : Payments;
        decimal Sum(JsonObject row, string list, string field) => (Field(row, list) as JsonArray ?? []).OfType<JsonObject>().Sum(d => Num(Field(d, field)));
        var ledgers = new Dictionary<string, List<JsonObject>>();
        List<JsonObject> LedgerOf(string studentId) => ledgers.TryGetValue(studentId, out var held) ? held : ledgers[studentId] =
            (Ledger(new Route("GET", [], $"{Invoices},{Payments}", "ledger", "O", []), new() { ["studentId"] = studentId })?["transactions"] as JsonArray ?? []).OfType<JsonObject>().ToList();
        return new([.. store.Of(key).Where(r => Within(Store.Text(Field(r, "saveDate")), from, to)).Select(r =>
        {
            var amount = intimations ? Sum(r, "invoiceDetails", "amount") : Paid(r);
            var discount = intimations ? Sum(r, "invoiceDetails", "discount") : Sum(r, "paymentAccounts", "discountAmount");
            var account = (Field(r, "paymentAccounts") as JsonArray ?? []).OfType<JsonObject>().Select(a => Store.Text(Field(a, "accountId"))).FirstOrDefault();
            var id = r[store.IdName(r, key)]?.DeepClone();
            var student = StudentOf(Store.Text(Field(r, "studentId"))) is { } held ? StudentRow(held) : [];
            var entry = LedgerOf(Store.Text(Field(r, "studentId")) ?? "").LastOrDefault(t => Store.Text(t["refNo"]) == $"{(intimations ? "B" : "P")}-{Store.Text(id)}");
            return (JsonNode)new JsonObject
            {
                ["saveDate"] = Store.Text(Field(r, "saveDate")), ["ref"] = intimations ? "OtherIntimation" : "CashReceipt", ["refNo"] = $"{(intimations ? "B" : "P")}-{Store.Text(id)}",
                ["masterId"] = id, ["studentId"] = Field(r, "studentId")?.DeepClone(), ["classId"] = Field(r, "classId")?.DeepClone(), ["officeId"] = Field(r, "officeId")?.DeepClone(),
                ["heading"] = StudentName(Store.Text(Field(r, "studentId"))), ["key"] = Store.Text(Field(r, "remarks")),
                ["drAmount"] = intimations ? amount : 0, ["crAmount"] = intimations ? 0 : amount, ["discount"] = discount, ["total"] = amount - discount,
                ["userId"] = Field(r, "userId")?.DeepClone() ?? 0, ["userName"] = StaffName(Store.Text(Field(r, "userId"))),
                ["ledger"] = intimations ? "Fees" : Store.Text(Field(store.Of(SubLedgers).FirstOrDefault(s => Store.Text(Field(s, "id")) == account) ?? [], "subLedger")) ?? "Cash",
                ["studentName"] = StudentName(Store.Text(Field(r, "studentId"))), ["className"] = student["className"]?.DeepClone(), ["sectionName"] = student["sectionName"]?.DeepClone(),
                ["rollNo"] = Store.Text(student["rollNo"]), ["status"] = Store.Text(Field(student, "isActive")), ["balance"] = Num(entry?["balance"]), ["remarks"] = Store.Text(Field(r, "remarks")),
            };
        })]);
    }

    /// <summary>
    /// The fee collection of a date range: each payment as a real-time bill of the student, with its amount and discount, its fiscal
    /// year (of its day, named by its first B.S. year) and the time its receipt was printed (as the payment was taken); and each receipt
    /// reversed in the range as its reverse (Rr) on the reversal's day, with the receipt's amount.
    /// </summary>
    private JsonArray FeeCollection(Dictionary<string, string> q)
    {
        var (from, to) = (q.GetValueOrDefault("fromDate"), q.GetValueOrDefault("toDate"));
        var reversals = store.Of(Reversals).Where(r => Store.Text(Field(r, "intimationType")) == "19" && Within(Store.Text(Field(r, "saveDate")), from, to)).ToList();
        return new([.. DayBook(new() { ["fromDate"] = "", ["toDate"] = "~" }, false).OfType<JsonObject>().SelectMany(d =>
            (Within(Store.Text(d["saveDate"]), from, to) ? [("RealTime", Store.Text(d["saveDate"]))] : Array.Empty<(string, string?)>())
            .Concat(reversals.Where(r => Store.Text(Field(r, "masterId")) == Store.Text(d["masterId"])).Select(r => ("Rr", Store.Text(Field(r, "saveDate")))))
            .Select(row => (JsonNode)new JsonObject
        {
            ["fiscalYear"] = NepDate.NepaliDate.TryParse(row.Item2, out var saved) ? saved.FiscalYearStartDate().Year : 0,
            ["printedTime"] = Store.Text(Field(store.Held(Payments, Store.Text(d["masterId"])) ?? [], "printedTime")) ?? default(DateTime).ToString("s"),
            ["ref"] = row.Item1, ["isRealTime"] = true, ["isBillActive"] = true, ["officeId"] = d["officeId"]?.DeepClone() ?? 0,
            ["billDate"] = NepDate.NepaliDate.TryParse(row.Item2, out var day) ? day.EnglishDate.ToString("s") : null,
            ["refNo"] = d["masterId"]?.DeepClone(), ["transactionId"] = d["masterId"]?.DeepClone(), ["customerName"] = d["heading"]?.DeepClone(),
            ["amount"] = d["crAmount"]?.DeepClone(), ["discount"] = d["discount"]?.DeepClone(), ["nonTaxableAmount"] = d["total"]?.DeepClone(),
            ["totalAmount"] = d["total"]?.DeepClone(), ["enteredBy"] = d["userName"]?.DeepClone(), ["paymentType"] = d["ledger"]?.DeepClone(),
        }))]);
    }

    /// <summary>
    /// The students with deposits: what was deposited (Cr, with the advance: what their payments left beyond their balance),
    /// returned (Dr) and is left.
    /// </summary>
    private JsonArray DepositSummary() =>
        new([.. store.Of(Deposits).Concat(store.Of(Payments)).GroupBy(d => Store.Text(Field(d, "studentId"))).Select(g =>
        {
            var (deposits, advance) = (g.Where(store.Of(Deposits).Contains).ToList(), Math.Max(0, -Due(g.Key)));
            if (deposits.Count == 0 && advance == 0) return null;
            var row = StudentOf(g.Key) is { } s ? StudentRow(s) : new JsonObject();
            var (cr, dr) = (deposits.Sum(d => Num(Field(d, "crAmount"))) + advance, deposits.Sum(d => Num(Field(d, "drAmount"))));
            return (JsonNode)new JsonObject
            {
                ["studentName"] = row["studentName"]?.DeepClone(), ["parentName"] = row["parentName"]?.DeepClone(), ["parentMobileNo"] = row["parentPhoneNo"]?.DeepClone(),
                ["depositAmount"] = cr, ["withdrawAmount"] = dr, ["balance"] = cr - dr,
            };
        }).OfType<JsonNode>()]);

    /// <summary>
    /// A student's deposits: those kept for her and, as her deposit (Cr), the advance her payments left beyond her balance, which the Deposit
    /// Report counts with them, on the day of her last payment.
    /// </summary>
    private JsonArray StudentDeposits(Dictionary<string, string> q)
    {
        var student = q.GetValueOrDefault("studentId") ?? "";
        var deposits = store.Filter(store.Of(Deposits), Deposits, new Dictionary<string, string> { ["studentId"] = student }, out _).Select(d => (JsonNode)d.DeepClone()).ToList();
        if (Math.Max(0, -Due(student)) is > 0 and var advance && store.Of(Payments).LastOrDefault(p => Store.Text(Field(p, "studentId")) == student) is { } last)
            deposits.Add(new JsonObject
            {
                ["id"] = 0, ["studentId"] = (int)Num(student), ["crAmount"] = advance, ["drAmount"] = 0, ["notes"] = $"Advance of P-{Store.Text(last[store.IdName(last, Payments)])}",
                ["transactionDate"] = NepDate.NepaliDate.TryParse(Store.Text(Field(last, "dateTime")) ?? Store.Text(Field(last, "saveDate")), out var day) ? day.EnglishDate.ToString("s") : null,
            });
        return new([.. deposits]);
    }

    /// <summary>A student's ledger (the Transactions view): her bills, receipts and their reversals in their order, with the running balance.</summary>
    private List<JsonObject> LedgerEntries(string? studentId) =>
        (Ledger(new Route("GET", [], $"{Invoices},{Payments}", "ledger", "O", []), new() { ["studentId"] = studentId ?? "" })?["transactions"] as JsonArray ?? []).OfType<JsonObject>().ToList();

    /// <summary>
    /// A student's statement of account, from her ledger in its order: a line per fee head and billed month of a bill (Invoice: Dr its amount, its
    /// discount), per account a receipt was received into (Receipt: Cr its amount, the last what is left of what the receipt settled; its discount)
    /// and per reversal (the lines of the bill or receipt it reverses), with the running balance, which ends at the ledger's.
    /// </summary>
    private JsonArray Statement(Dictionary<string, string> q)
    {
        var (lines, balance) = (new JsonArray(), 0m);
        foreach (var entry in LedgerEntries(q.GetValueOrDefault("studentId")))
        {
            var (reference, id) = (Store.Text(entry["ref"]), Store.Text(entry["masterId"]));
            void Add(string? account, decimal dr, decimal cr, decimal discount, JsonNode? month = null) => lines.Add(new JsonObject
            {
                ["detailId"] = lines.Count + 1, ["masterId"] = entry["masterId"]?.DeepClone(), ["studentId"] = (int)Num(q.GetValueOrDefault("studentId")),
                ["ref"] = reference == "B" ? "Invoice" : reference == "P" ? "Receipt" : reference, ["saveDate"] = entry["saveDate"]?.DeepClone(), ["remarks"] = entry["remarks"]?.DeepClone(),
                ["accountName"] = account, ["drAmount"] = dr, ["crAmount"] = cr, ["discount"] = discount, ["balance"] = balance += dr - cr - discount, ["billedMonthId"] = (int)Num(month),
            });
            // A reversal (Ir, Rr) undoes its bill's or receipt's lines: their amounts on the other side, their discounts taken back.
            var (undo, amount) = (reference is "Ir" or "Rr", Num(entry["crAmount"]) + Num(entry["drAmount"]));
            var bill = reference is "B" or "Ir" ? store.Held(Invoices, id) : null;
            var payment = reference is "P" or "Rr" ? store.Of(Payments).FirstOrDefault(p => Store.Text(p[store.IdName(p, Payments)]) == id && Paid(p) == amount) : null;
            var (accounts, left) = ((Field(payment ?? [], "paymentAccounts") as JsonArray ?? []).OfType<JsonObject>().ToList(), amount);
            foreach (var line in (Field(bill ?? [], "invoiceDetails") as JsonArray ?? []).OfType<JsonObject>())
                Add(Store.Text(Field(line, "title")) ?? Named(FeeHeads, "incomeTypeId", Store.Text(Field(line, "id")), "name"), undo ? 0 : Num(Field(line, "amount")), undo ? Num(Field(line, "amount")) : 0, (undo ? -1 : 1) * Num(Field(line, "discount")), Field(line, "monthId"));
            foreach (var account in accounts)
            {
                var part = account == accounts[^1] ? left : Math.Min(Num(Field(account, "amount")), left);
                Add(Named(SubLedgers, "id", Store.Text(Field(account, "accountId")), "subLedger"), undo ? part : 0, undo ? 0 : part, (undo ? -1 : 1) * Num(Field(account, "discountAmount")));
                left -= part;
            }
            if (bill is null && accounts.Count == 0) Add(Store.Text(entry["accountName"]), Num(entry["drAmount"]), Num(entry["crAmount"]), Num(entry["discount"]));
        }
        return lines;
    }

    /// <summary>A student's discounts: a row per bill (Bill) and receipt (Receipt) of her ledger with a discount, with its month, remarks and day.</summary>
    private JsonArray DiscountReport(Dictionary<string, string> q) =>
        new([.. LedgerEntries(q.GetValueOrDefault("studentId")).Where(e => Store.Text(e["ref"]) is "B" or "P" && Num(e["discount"]) != 0).Select(e => (JsonNode)new JsonObject
        {
            ["masterId"] = e["masterId"]?.DeepClone(), ["ref"] = Store.Text(e["ref"]) == "B" ? "Bill" : "Receipt", ["refNo"] = e["refNo"]?.DeepClone(), ["studentId"] = (int)Num(q.GetValueOrDefault("studentId")),
            ["discount"] = e["discount"]?.DeepClone(), ["monthName"] = e["monthName"]?.DeepClone(), ["remarks"] = e["remarks"]?.DeepClone(), ["saveDate"] = e["saveDate"]?.DeepClone(), ["classId"] = e["classId"]?.DeepClone(),
        })]);

    /// <summary>
    /// The invoice lines of the fiscal year billed for a month still to come (after today's month), one row each, named by
    /// their month and fee head (by their ids where the line came without their names, as the profile's bills do).
    /// </summary>
    private JsonArray AdvanceInvoices(Dictionary<string, string> q)
    {
        var months = FiscalMonths(q.GetValueOrDefault("fiscalYearId"));
        var now = NepDate.NepaliDate.Now.Month;
        return new([.. store.Of(Invoices).Where(i => months.Any(m => Store.Text(Field(i, "saveDate"))?.StartsWith(m) == true))
            .SelectMany(i => (Field(i, "invoiceDetails") as JsonArray ?? []).OfType<JsonObject>().Where(d => Num(Field(d, "monthId")) > now).Select(d => (JsonNode)new JsonObject
            {
                ["saveDate"] = Store.Text(Field(i, "saveDate")), ["studentName"] = StudentName(Store.Text(Field(i, "studentId"))),
                ["className"] = Store.Text(Field(StudentOf(Store.Text(Field(i, "studentId"))) ?? [], "className")),
                ["monthName"] = Store.Text(Field(d, "monthName")) ?? Store.Text(Field(store.Of("general/months").FirstOrDefault(m => Store.Text(Field(m, "monthID")) == Store.Text(Field(d, "monthId"))) ?? [], "monthName")),
                ["accountName"] = Store.Text(Field(d, "title")) ?? Store.Text(Field(d, "accountHead"))
                    ?? Store.Text(Field(store.Of(FeeHeads).FirstOrDefault(h => Store.Text(Field(h, "incomeTypeId")) == Store.Text(Field(d, "id"))) ?? [], "name")),
                ["drAmount"] = Num(Field(d, "amount")), ["crAmount"] = 0, ["discount"] = Num(Field(d, "discount")), ["fine"] = 0,
            }))]);
    }

    /// <summary>The fees billed (invoices) and received (payments) in each month of the academic year named.</summary>
    private JsonArray FeesByMonth(Dictionary<string, string> q)
    {
        var year = q.GetValueOrDefault("year");
        decimal Sum(string key, string month, Func<JsonObject, decimal> amount) => store.Of(key).Where(r => Store.Text(Field(r, "saveDate"))?.StartsWith(month) == true).Sum(amount);
        return new([.. Enumerable.Range(1, 12).Select(m => (JsonNode)new JsonObject
        {
            ["month"] = MonthNames[m - 1],
            ["invoice"] = Sum(Invoices, $"{year}/{m:00}/", i => (Field(i, "invoiceDetails") as JsonArray ?? []).OfType<JsonObject>().Sum(d => Num(Field(d, "amount")) - Num(Field(d, "discount")))),
            ["receipt"] = Sum(Payments, $"{year}/{m:00}/", Paid),
        })]);
    }

    /// <summary>The students of the search's year and office with the status, scholar type and bus stop it names.</summary>
    private JsonArray StudentDashboard(Dictionary<string, string> q) =>
        new([.. StudentsOf(q, "yearId", "officeId", "dsBr", "busStopId").Select(StudentRow)
            .Where(r => Store.IsBlank(q.GetValueOrDefault("status")) || Store.Text(Field(r, "isActive")) == q["status"])
            .Where(r => Store.IsBlank(q.GetValueOrDefault("busStop")) || Store.Text(Field(r, "busStopId")) == q["busStop"])]);

    /// <summary>The students of the query's year, office, class, section and group, as the lists read them.</summary>
    private JsonArray StudentRows(Dictionary<string, string> q) =>
        new([.. StudentsOf(q, "yearId", "officeId", "classId", "sectionId", "groupId").Select(StudentRow)]);

    /// <summary>
    /// A student upgrade (one request or a list): each student named takes the target's office, level, class, section,
    /// shift, group and year with the names of its class and section; her details and academic history begin with that
    /// enrolment (the app reads the first), current (C).
    /// </summary>
    private JsonNode Upgrade(JsonNode? body)
    {
        var upgraded = 0;
        foreach (var request in body is JsonArray list ? list.OfType<JsonObject>() : body is JsonObject one ? [one] : [])
        {
            if (StudentOf(Store.Text(Field(request, "studentId"))) is not { } student || Field(request, "toStudentClass") is not JsonObject target) continue;
            var details = Field(student, "studentDetails") as JsonArray ?? [];
            var detail = details.OfType<JsonObject>().FirstOrDefault()?.DeepClone() as JsonObject ?? new JsonObject { ["studentId"] = Field(student, "studentId")?.DeepClone() };
            foreach (var name in new[] { "officeId", "levelId", "classId", "sectionId", "shiftId", "groupId", "yearId" }.Where(n => Num(Field(target, n)) > 0))
                (student[Store.Key(student, name) ?? name], detail[Store.Key(detail, name) ?? name]) = (Field(target, name)!.DeepClone(), Field(target, name)!.DeepClone());
            string? Named(string key, string id, string name) => this.Named(key, id, Store.Text(Field(student, id)), name);
            (student["className"], student["sectionName"]) = (Named("general/studentclasses", "classId", "className"), Named("general/studentsections", "sectionId", "sectionName"));
            (detail["className"], detail["sectionName"], detail["aYearId"], detail["isActive"]) = (student["className"]?.DeepClone(), student["sectionName"]?.DeepClone(), Field(student, "yearId")?.DeepClone(), "C");
            detail["detailId"] = details.OfType<JsonObject>().Select(d => (int)Num(Field(d, "detailId"))).DefaultIfEmpty(0).Max() + 1;
            details.Insert(0, detail);
            student[Store.Key(student, "studentDetails") ?? "studentDetails"] = details;
            var histories = Field(student, "academicHistories") as JsonArray ?? [];
            histories.Insert(0, new JsonObject
            {
                ["studentID"] = Field(student, "studentId")?.DeepClone(), ["aYearId"] = Field(student, "yearId")?.DeepClone(), ["classID"] = Field(student, "classId")?.DeepClone(),
                ["officeId"] = Field(student, "officeId")?.DeepClone(), ["className"] = student["className"]?.DeepClone(), ["sectionName"] = student["sectionName"]?.DeepClone(), ["isActive"] = "C",
            });
            student[Store.Key(student, "academicHistories") ?? "academicHistories"] = histories;
            upgraded++;
        }
        return Result(upgraded > 0, upgraded > 0 ? $"{upgraded} students upgraded" : "No student to upgrade");
    }

    /// <summary>The year's counts: its students (current, dropped out, present today), the staff (present today), what was billed and collected.</summary>
    private JsonObject StudentsMatrix(Dictionary<string, string> q)
    {
        var students = StudentsOf(q, "yearId", "officeId").Select(StudentRow).ToList();
        var today = NepDate.NepaliDate.Now.ToString();
        var present = store.Of("scomsinfo/attendance").Where(a => Store.Text(Field(a, "bsDate")) == today && !Store.IsBlank(Store.Text(Field(a, "inTime")))).Select(a => Store.Text(Field(a, "studentId"))).ToHashSet();
        var staff = store.Filter(store.Of("allevikhrm/employeeinfo/employeeinfo"), "staff", new Dictionary<string, string> { ["officeId"] = q.GetValueOrDefault("officeId") ?? "" }, out _);
        var punched = store.Of("allevikhrm/staffattendance").Where(a => Store.Text(Field(a, "attendDate")) == today).Select(a => Store.Text(Field(a, "staffId"))).ToHashSet();
        var ids = students.Select(s => Store.Text(Field(s, "studentId"))).ToHashSet();
        return new JsonObject
        {
            ["totalStudents"] = students.Count, ["totalActiveStudents"] = students.Count(s => Store.Text(Field(s, "isActive")) == "C"),
            ["totalDropOutStudents"] = students.Count(s => Store.Text(Field(s, "isActive")) != "C"),
            ["totalPresentStudents"] = ids.Count(present.Contains), ["totalAbsentStudents"] = ids.Count(i => !present.Contains(i)),
            ["totalStaff"] = staff.Count, ["totalPresentStaff"] = staff.Count(s => punched.Contains(Store.Text(Field(s, "staffId")))),
            ["totalAbsentStaff"] = staff.Count(s => !punched.Contains(Store.Text(Field(s, "staffId")))),
            ["totalBillAmount"] = store.Of(Invoices).Where(i => ids.Contains(Store.Text(Field(i, "studentId")))).Sum(i => (Field(i, "invoiceDetails") as JsonArray ?? []).OfType<JsonObject>().Sum(d => Num(Field(d, "amount")))),
            ["totalCollection"] = store.Of(Payments).Where(p => ids.Contains(Store.Text(Field(p, "studentId")))).Sum(Paid),
        };
    }
}
